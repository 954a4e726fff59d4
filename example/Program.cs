// Does the COM client's part: creates a KNmHncmo and makes each call once against a running server.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using KNmHncmoBD;

namespace Example
{
    static class Program
    {
        /// <summary>
        /// Formats a result for printing by recursing into object arrays and wrapping each in
        /// braces, so object[] { 1, object[] { 2, "ana" } } prints as {1, {2, ana}}; any other
        /// value goes through Convert.ToString, which turns null into an empty string.
        /// </summary>
        static string Show(object value)
        {
            object[] items = value as object[];
            return items == null ? Convert.ToString(value) : "{" + string.Join(", ", items.Select(Show)) + "}";
        }

        /// <summary>
        /// A COMException is printed in place of the result so the remaining calls in Main still
        /// run; any other exception type is not caught and ends the program.
        /// </summary>
        static void Call(string name, Func<object> call)
        {
            try
            {
                Console.WriteLine(name + ": " + Show(call()));
            }
            catch (COMException ex)
            {
                Console.WriteLine(name + ": " + ex.Message);
            }
        }

        static void Main(string[] args)
        {
            // The four arguments are the server as host:port, the service name, the user and the
            // company.
            if (args.Length < 4)
            {
                Console.WriteLine("Uso: mono Example.exe host:puerto servicio usuario empresa");
                return;
            }
            using (KNmHncmo server = new KNmHncmo())
            {
                // The proxy is pointed at the server before the first call, and the login follows
                // because the shown server refuses other calls in a session without one.
                server.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                // A result of 1 means the login was refused, with the reason in error; nothing
                // else is tried then.
                if (server.ProgramLogin(new object[] { args[2] }, out dataOut, out error) == 1)
                {
                    Console.WriteLine("ProgramLogin: " + error);
                    return;
                }
                Console.WriteLine("ProgramLogin: " + Show(dataOut));

                object ownerData = null;
                // DBNull.Value is what the ref parameter of AS_GetRecords starts with.
                object param = DBNull.Value;
                int count = 0;
                // Calls to void methods return "ok" so that Call has a value to print.
                Call("AsignaEmpresa", () => { server.AsignaEmpresa(new object[] { args[3] }); return "ok"; });
                // The delta is an array of rows, each an array of values; count receives
                // ErrorCount here and is reused for RecsOut in the next call.
                Call("AS_ApplyUpdates", () => server.AS_ApplyUpdates("Empleados", new object[] { new object[] { 1, args[2] }, new object[] { 2, args[3] } }, 0, out count, ref ownerData) + " ErrorCount " + count);
                Call("AS_GetRecords", () => Show(server.AS_GetRecords("Empleados", -1, out count, 0, null, ref param, ref ownerData)) + " RecsOut " + count);
                Call("AS_GetProviderNames", () => server.AS_GetProviderNames());
                Call("Generic", () => server.Generic(new object[] { args[2], args[3] }, out dataOut) + " " + Show(dataOut));
                Call("BuscarFechaServidor", () => server.BuscarFechaServidor());
                Call("ActualizarSalidas", () => { server.ActualizarSalidas("NM001"); return "ok"; });
                Call("BuscarPathProgramaArreglo", () => { server.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "/empresa " + args[3], "U", args[2], out dataOut); return dataOut; });
                Call("GenerarRMT", () => server.GenerarRMT(new object[] { args[3] }));
                Call("EjecutarSQL", () => server.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out dataOut, out error) + " " + Show(dataOut));
            }
        }
    }
}
