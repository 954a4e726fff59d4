/*
 * Exposes a WCF session service to COM clients: each public method converts COM variants into the
 * object arrays the service contract expects, forwards the call over one shared channel, and
 * reports failures as COMExceptions. Set_Appserver must be called first to build the channel.
 * ProgramLogin then records its input so that InicializaServer can later rebuild the channel and
 * log in again with the same endpoint values and login data. Some methods react to a dropped
 * connection with that reconnect and one retry, while others only report an inactivity message.
 * Dispose closes or aborts the channel depending on its state.
 */
using System;
using System.Runtime.InteropServices;
using KNmHncmoBD.ServiceReference;
using KactusDiscovery;
using Midas;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace KNmHncmoBD
{
    /// <summary>
    /// COM-visible contract for the login, SQL and utility calls. The fixed Guid keeps the
    /// interface identity the same across registrations.
    /// </summary>
    [Guid("6C0CDDD7-6757-459B-AB35-679A81BC8C24")]
    [ComVisible(true)]
    public interface IAppServerProxy
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual generates a dual class interface with every public method, so the AS_ members that
    /// are not on IAppServerProxy are callable from COM too. The ProgId lets late-bound clients
    /// create the object by name.
    /// </summary>
    [Guid("7C51AC15-2405-4DF1-B13B-42AC2A02E556")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmHncmoBD.KNmHncmo")]
    public class KNmHncmo : IAppServerProxy, IDisposable, IAppServer
    {
        #region "Atributos"
        /// <summary>
        /// The single shared service channel. It stays null until Set_Appserver runs and is
        /// replaced on every reconnect. Calls made before Set_Appserver hit a
        /// NullReferenceException inside their try blocks, which the final catch turns into a
        /// COMException.
        /// </summary>
        IKNmHncmoWCF com;
        /// <summary>
        /// Last login input given to ProgramLogin, replayed by InicializaServer. g_data_out and
        /// g_Txterror receive that replay's outputs.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        string g_valueA;
        string g_valueB;        
        /// <summary>
        /// Appended to the exception type name for timeouts and some communication failures. The
        /// AS_ methods attach it directly, giving "System.TimeoutExceptionEl tiempo...", while the
        /// other methods put two spaces between.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #endregion

        #region "Constructor"
        /// <summary>
        /// COM creates the object through this parameterless constructor; no channel exists until
        /// Set_Appserver is called.
        /// </summary>
        public KNmHncmo()
        {
        }
        #endregion

        #region "Métodos de Inicialización de Server"
        /// <summary>
        /// Reconnects by rebuilding the channel from the stored endpoint values and replaying the
        /// last login. Only a result of 1 raises a COMException with the server's error text. If
        /// the login call itself hits a communication failure or timeout, ProgramLogin returns 0,
        /// so nothing is thrown here and the caller's retry runs on the new channel.
        /// </summary>
        void InicializaServer()
        {
            this.Set_Appserver(this.g_valueA, this.g_valueB);
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
                throw new COMException(this.g_Txterror);           
        }

        /// <summary>
        /// The endpoint values are stored before the channel is built so that InicializaServer can
        /// rebuild the same connection later. Each call aborts the current channel, if any, and
        /// makes a new wrapper.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            this.g_valueA = valueA;
            this.g_valueB = valueB;
            // Abort drops the old session at once instead of negotiating a close on a channel that
            // may already be faulted.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The resulting channel is later cast to IClientChannel for Abort, Close and State, so
            // it must implement that interface.
            com = new ServiceWrapper<IKNmHncmoWCF>(valueA, valueB).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion

        #region "IAppServer"
        /// <summary>
        /// The first attempt sits inside the try. A failed communication triggers one reconnect and
        /// one retry, but the retry runs inside the catch block, so any exception it throws reaches
        /// the caller unwrapped rather than as a COMException. A timeout triggers the reconnect but
        /// no retry, as the server may already have applied the delta: the caller gets the
        /// inactivity message.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object vResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so COM receives a Null variant
                // instead of an empty one.
                if (vResult == null)
                    return DBNull.Value;
                else
                    return vResult;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // above it; server faults pass their message through without a reconnect.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                object vResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (vResult == null)
                    return DBNull.Value;
                else
                    return vResult;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service receives an empty string in place of a null command text.
            if (CommandText == null)
                CommandText = "";

            // The next step wraps this "", so DBNull parameters reach the service as a one-element
            // array holding an empty string.
            if (Params is DBNull)
                Params = "";

            object[] vParams;
            // The contract takes object[]: an array passes as is, while a single value such as 5
            // is sent as new object[] { 5 }.
            if (Params is object[])
                vParams = (object[])Params;
            else
            {
                vParams = new object[1];
                vParams[0] = Params;
            }
            try
            {
                object vRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);
                // After every successful call the caller's Params becomes an empty string, so the
                // array the service returned through ref vParams is not passed back.
                Params = "";
                return vRecords;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object vRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);
                Params = "";
                return vRecords;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here also reconnects and retries once. As in
                // the communication case, an exception from the retry is not handled by this
                // method's catches.
                InicializaServer();
                object vRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);
                Params = "";
                return vRecords;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] vData;
            // Anything other than DBNull is cast to an object array. The cast runs before the try,
            // so a non-array value raises an InvalidCastException that reaches the caller without
            // COMException wrapping.
            if (!(Data is DBNull))
                vData = (object[])Data;
            else
            {
                vData = new object[1];
                vData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, vData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect and a single retry; the timeout case below only reports the inactivity
                // message and keeps the existing channel.
                InicializaServer();                
                return com.AS_DataRequest(ProviderName, vData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Same reconnect-and-retry rule as AS_DataRequest; an error from the retry
                // propagates unchanged.
                InicializaServer();                
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();                
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is passed exactly as received, without the DBNull or array conversion that
                // AS_DataRequest applies.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();                
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // No reconnect or retry here. A communication failure is reported with its own
                // message instead of the inactivity text, and the channel is left as it is.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region Métodos Públicos
        /// <summary>
        /// Logs in over the current channel and returns the service's result code; InicializaServer
        /// treats a result of 1 as a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, so InicializaServer replays this input even if this
                // attempt fails.
                this.g_data_in = p_data_in;
                object[] vDataOUT;
                // p_data_in must be an object array or null; any other type throws
                // InvalidCastException, which the last catch converts.
                int result = com.ProgramLogin((object[])p_data_in, out vDataOUT, out p_txtError);
                p_data_out = vDataOUT;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures and timeouts are not thrown. The caller gets a return of
                // 0, a boxed integer 0 as output data and the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] vDataIN;
            // DBNull input is sent as a one-element array holding an empty string. Any other value
            // is cast inside the try, so a non-array value ends as a COMException.
            if (pDataIN is DBNull)
            {
                vDataIN = new object[1];
                vDataIN[0] = "";
            }
            else
                vDataIN = (object[])pDataIN;

            try
            {
                object[] vDataOUT;
                int result = com.Generic(vDataIN, out vDataOUT);
                pDataOUT = vDataOUT;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic does not reconnect: both communication failures and timeouts report the
                // type name followed by the inactivity message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the date and time from the service. Every failure becomes a COMException
                // and none triggers a reconnect.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Like the methods that follow up to EjecutarSQL, this call never reconnects and
                // reports communication failures and timeouts with the inactivity message.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] vDataOUT;
                // pArrPrograma is cast inside the try, so a non-array value surfaces as a
                // COMException carrying the InvalidCastException type name.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out vDataOUT);
                // pDataOUT is assigned only on success; every other path throws.
                pDataOUT = vDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// A reconnect is attempted on both communication failure and timeout. Only a communication
        /// failure is followed by one retry, as after a timeout the server may already have run the
        /// statement: the caller gets the inactivity message. The cast is repeated in the retry, so
        /// a non-array pDataIN fails the same way on both attempts. The retry itself is not guarded.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            int result;
            object[] vDataOUT;
            try
            {
                result = com.EjecutarSQL((object[])pDataIN, out vDataOUT, out pStError);
                pDataOUT = vDataOUT;
                return result;                
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                result = com.EjecutarSQL((object[])pDataIN, out vDataOUT, out pStError);
                pDataOUT = vDataOUT;
                return result;                
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void Dispose()
        {
            // Nothing to release when Set_Appserver was never called.
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                // A faulted WCF channel throws if closed, so it is aborted instead; a channel in
                // any other state is closed normally.
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                    return;
                }
                channel.Close();
            }
        }

    }
}
