// Stand-in for the application server behind IKNmHncmoWCF: it computes every answer from what it is sent and runs no SQL.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using KNmHncmoBD.ServiceReference;
using KactusDiscovery;

namespace KNmHncmoWCF
{
    public class Server : ServiceHost
    {
        public TimeSpan Idle { get; private set; }

        Server(TimeSpan idle) : base(typeof(Service))
        {
            this.Idle = idle;
        }

        public static ServiceHost Start(string address, TimeSpan idle)
        {
            Server host = new Server(idle);
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmHncmoWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + address + "/KNmHncmoWCF");
            KnownTypesBehavior.Apply(endpoint.Contract);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "127.0.0.1:8523";
            ServiceHost host = Start(address, TimeSpan.FromSeconds(args.Length > 1 ? double.Parse(args[1]) : 600));
            Console.WriteLine("Escuchando en net.tcp://" + address + "/KNmHncmoWCF");
            Console.ReadLine();
            host.Close();
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Service : IKNmHncmoWCF
    {
        static readonly ConcurrentDictionary<string, object> providers = new ConcurrentDictionary<string, object>();
        string user;
        object company;
        DateTime last = DateTime.Now;

        /// <summary>
        /// An expired session is aborted so that no answer goes out; a session without login is refused.
        /// </summary>
        void Touch()
        {
            if (DateTime.Now - this.last > ((Server)OperationContext.Current.Host).Idle)
            {
                OperationContext.Current.Channel.Abort();
                throw new FaultException("La sesión ha expirado");
            }
            if (this.user == null)
                throw new FaultException("No ha iniciado sesión");
            this.last = DateTime.Now;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string login = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (login == "")
            {
                pDataOUT = new object[0];
                pStError = "Se requiere un usuario";
                return 1;
            }
            this.user = login;
            this.last = DateTime.Now;
            pDataOUT = new object[] { login };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Touch();
            this.company = pDataIN[0];
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Touch();
            providers[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Touch();
            object data;
            providers.TryGetValue(ProviderName, out data);
            object[] rows = data as object[];
            RecsOut = rows != null ? rows.Length : 0;
            return data;
        }

        public object AS_GetProviderNames()
        {
            Touch();
            return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Touch();
            return new object[] { ProviderName, this.company };
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Touch();
            return Row;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Touch();
            return Data;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Touch();
            Params = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Touch();
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataOUT.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Touch();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Touch();
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Touch();
            pDataOUT = pArrPrograma.Select(p => (object)(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, p + ".exe") + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Touch();
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Touch();
            string statement = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (statement == "")
                throw new FaultException("La sentencia SQL está vacía");
            pDataOUT = new object[] { this.company, statement };
            pStError = "";
            return 0;
        }
    }
}
