/*
 * Tests a KNmHncmo proxy against a server started in-process, checking that each call's return
 * value and its out and ref arguments come back as the server produces them. Connect logs in as
 * ana and assigns company EMP01, and that company shows up in later results such as AS_GetParams
 * and EjecutarSQL. Server faults are expected to reach the caller as COMException. One test runs
 * its own server with a one-second idle limit to see which methods recover from an expired session
 * and which do not.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KNmHncmoBD;
using KNmHncmoWCF;
using Xunit;

namespace Tests
{
    public class KNmHncmoTests
    {
        const string Address = "127.0.0.1:18523";
        /// <summary>
        /// Started when the class is first used and shared by every test here; the ten-minute idle
        /// limit keeps sessions alive for the length of a test.
        /// </summary>
        static readonly ServiceHost host = Server.Start(Address, TimeSpan.FromMinutes(10));
        /// <summary>
        /// Two rows of id and name, used both as the delta sent and as the data expected back.
        /// </summary>
        static readonly object[] Rows = { new object[] { 1, "ana" }, new object[] { 2, "luis" } };

        /// <summary>
        /// Asserts that login returns 0 and echoes the user, so a test that fails here failed at
        /// connecting rather than at the call it checks.
        /// </summary>
        static KNmHncmo Connect(string address = Address)
        {
            KNmHncmo proxy = new KNmHncmo();
            proxy.Set_Appserver(address, "KNmHncmoWCF");
            object dataOut;
            string error;
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            proxy.AsignaEmpresa(new object[] { "EMP01" });
            return proxy;
        }

        [Fact]
        public void LoginRefusesAnEmptyUserWithTheServersText()
        {
            using (KNmHncmo proxy = Connect())
            {
                object dataOut;
                string error;
                // An empty user is refused with result 1, and the server's own text arrives in
                // error.
                Assert.Equal(1, proxy.ProgramLogin(new object[] { "" }, out dataOut, out error));
                Assert.Equal("Se requiere un usuario", error);
            }
        }

        [Fact]
        public void RecordsWrittenAreReadBack()
        {
            using (KNmHncmo proxy = Connect())
            {
                object ownerData = null;
                object param = 5;
                int count;
                // The server returns null from AS_ApplyUpdates; through the proxy the result is
                // expected as DBNull.Value.
                Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("Registros", Rows, 0, out count, ref ownerData));
                Assert.Equal(Rows, proxy.AS_GetRecords("Registros", -1, out count, 0, null, ref param, ref ownerData));
                Assert.Equal(2, count);
                // The ref parameter sent as 5 is expected back as an empty string, while count
                // holds the two rows read.
                Assert.Equal("", param);
            }
        }

        [Fact]
        public void ProviderRequestsReachTheServer()
        {
            using (KNmHncmo proxy = Connect())
            {
                object ownerData = null;
                int count;
                proxy.AS_ApplyUpdates("Nombres", Rows, 0, out count, ref ownerData);
                Assert.Contains("Nombres", ((string)proxy.AS_GetProviderNames()).Split(','));
                Assert.Equal(new object[] { "Nombres", "EMP01" }, proxy.AS_GetParams("Nombres", ref ownerData));
                Assert.Equal(Rows, proxy.AS_RowRequest("Nombres", Rows, 0, ref ownerData));
                // DBNull.Value as Data is expected back as { "" }, while a plain int is rejected
                // with InvalidCastException instead of a COMException.
                Assert.Equal(new object[] { "" }, proxy.AS_DataRequest("Nombres", DBNull.Value));
                Assert.Throws<InvalidCastException>(() => proxy.AS_DataRequest("Nombres", 5));
                object param = null;
                proxy.AS_Execute("Nombres", "UPDATE X", ref param, ref ownerData);
                Assert.Equal("UPDATE X", param);
            }
        }

        [Fact]
        public void PublicMethodsReachTheServer()
        {
            using (KNmHncmo proxy = Connect())
            {
                object dataOut;
                string error;
                // Generic is sent DBNull.Value and is expected to report one element, holding an
                // empty string.
                Assert.Equal(1, proxy.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, dataOut);
                Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                proxy.ActualizarSalidas("NM001");
                proxy.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "/p", "U", "ana", out dataOut);
                // Each program code comes back as the server's base directory joined with code +
                // ".exe", followed by the parameters, so the second entry ends in NM002.exe /p.
                Assert.EndsWith("NM002.exe /p", (string)((object[])dataOut)[1]);
                COMException ex = Assert.Throws<COMException>(() => proxy.BuscarPathProgramaArreglo("NM001", "", "", "", out dataOut));
                // A string where an array is expected fails on the server, and the message starts
                // with the exception's type name followed by two spaces.
                Assert.StartsWith("System.InvalidCastException  ", ex.Message);
                Assert.Equal(3, proxy.GenerarRMT(new object[] { 1, 2, 3 }));
                Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "EMP01", "SELECT 1" }, dataOut);
            }
        }

        [Fact]
        public void ServerErrorsBecomeCOMExceptions()
        {
            using (KNmHncmo proxy = Connect())
            {
                object dataOut;
                string error;
                // The server's fault text for an empty statement becomes the COMException message
                // unchanged.
                Assert.Equal("La sentencia SQL está vacía", Assert.Throws<COMException>(() => proxy.EjecutarSQL(new object[] { "" }, out dataOut, out error)).Message);
            }
            // No login on this proxy, so the server refuses the call.
            using (KNmHncmo proxy = new KNmHncmo())
            {
                proxy.Set_Appserver(Address, "KNmHncmoWCF");
                Assert.Throws<COMException>(() => proxy.GenerarRMT(new object[0]));
            }
        }

        [Fact]
        public void LostSessionReconnectsOnlyWhereTheMethodDoes()
        {
            // Each 1.5-second sleep below exceeds this server's one-second idle limit, so the next
            // call finds its session aborted.
            using (Server.Start("127.0.0.1:18524", TimeSpan.FromSeconds(1)))
            using (KNmHncmo proxy = Connect("127.0.0.1:18524"))
            {
                object ownerData = null;
                object param = "";
                int count;
                proxy.AS_ApplyUpdates("Sesion", Rows, 0, out count, ref ownerData);
                Thread.Sleep(1500);
                // After expiry AS_GetRecords still returns the rows, which means the proxy logged
                // in again; the rows survive because the server keeps providers in a static
                // dictionary, not per session.
                Assert.Equal(Rows, proxy.AS_GetRecords("Sesion", -1, out count, 0, "", ref param, ref ownerData));
                Thread.Sleep(1500);
                object dataOut;
                // Generic, AS_ApplyUpdates and EjecutarSQL do not recover: each fails with a
                // message asking the user to log in again.
                Assert.EndsWith("por favor ingrese nuevamente", Assert.Throws<COMException>(() => proxy.Generic(new object[] { 1 }, out dataOut)).Message);
                string error;
                Thread.Sleep(1500);
                Assert.EndsWith("por favor ingrese nuevamente", Assert.Throws<COMException>(() => proxy.AS_ApplyUpdates("Sesion", new object[0], 0, out count, ref ownerData)).Message);
                Thread.Sleep(1500);
                Assert.EndsWith("por favor ingrese nuevamente", Assert.Throws<COMException>(() => proxy.EjecutarSQL(new object[] { "DELETE X" }, out dataOut, out error)).Message);
                // Called without a sleep before it, AS_GetRecords is expected to succeed once
                // more.
                Assert.Equal(Rows, proxy.AS_GetRecords("Sesion", -1, out count, 0, "", ref param, ref ownerData));
            }
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            KNmHncmo proxy = Connect();
            // Once disposed, the proxy fails further calls with COMException.
            proxy.Dispose();
            object dataOut;
            Assert.Throws<COMException>(() => proxy.Generic(new object[] { 1 }, out dataOut));
        }
    }
}
