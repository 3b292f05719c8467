/*
 * Exposes a COM-visible object that forwards each call to a sessionful WCF service through the
 * channel held in com, turning COM variants such as DBNull or untyped arrays into the object[]
 * parameters the contract expects. Set_Appserver must run first to build the channel, and
 * ProgramLogin then saves the login data. InicializaServer reuses both to rebuild the channel and
 * log in again. AS_ApplyUpdates, AS_GetRecords and EjecutarSQL reconnect and retry once on
 * communication or timeout errors, while AS_DataRequest, AS_GetProviderNames, AS_GetParams and
 * AS_RowRequest retry only on communication errors. Other failures become COMException, and
 * Dispose closes or aborts the channel according to its state.
 */
using System;
using KNmDesdoBD.ServiceReference;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KNmDesdoBD
{

    /// <summary>
    /// Early-bound COM contract with a fixed GUID, so COM clients keep binding to the same
    /// interface identity; the class below implements it together with the AS_ members of
    /// Midas.IAppServer.
    /// </summary>
    [Guid("D0A27D74-560D-43B0-A61F-0622DB698A42")]
    [ComVisible(true)]
    public interface IKNmDesdo
    {
        /// <summary>
        /// Builds the service channel and remembers the server and port for later reconnects.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);
        /// <summary>
        /// Returns 1 with p_txtError set when the service cannot be reached, rather than throwing.
        /// </summary>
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
    /// AutoDual exposes the class's public members through a dual class interface, so COM clients
    /// can call them early-bound or through IDispatch by the ProgId.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmDesdoBD.KNmDesdo")]
    [Guid("15BD37EC-2242-4FEE-BCEE-1E31C1982496")]
    public class KNmDesdo : IKNmDesdo, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// WCF proxy for every call; it is null until Set_Appserver runs and is replaced on each
        /// reconnect.
        /// </summary>
        private IKNmDesdoWCF com;
        /// <summary>
        /// Fixed Spanish text saying the inactivity time was exceeded and asking the user to log in
        /// again; it replaces the exception text for several communication and timeout errors.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The last ProgramLogin input, replayed by InicializaServer; g_data_out and g_Txterror
        /// only receive that replay's outputs.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused when the channel is rebuilt.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        /// <summary>
        /// Rebuilds the channel and logs in again with the saved input, so it depends on earlier
        /// Set_Appserver and ProgramLogin calls. A login result of 1 throws a COMException holding
        /// the error text, which aborts the retry in the calling method.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }

        }

        /// <summary>
        /// Service faults rethrow as COMException; communication and timeout errors trigger one
        /// reconnect and retry.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result goes back as DBNull.Value, which COM interop marshals as a Null
                // variant rather than Empty.
                if (data == null)
                    return DBNull.Value;
                return data;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The retry runs inside the catch block, so if it fails too, that exception leaves
                // the method unwrapped instead of reaching the later catch clauses.
                InicializaServer();
                var data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null)
                    return DBNull.Value;
                return data;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null)
                    return DBNull.Value;
                return data;
            }

                       catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            
                }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Null CommandText becomes an empty string before it reaches the service.
            if(CommandText == null)
            {CommandText = "";}
            // A DBNull Params becomes an empty string, which the next step wraps, so the service
            // receives the array {""}.
            if((Params) is DBNull)
            {Params = "";}
            object[] pDataIN;
        
            // The contract takes object[], so an array passes as is and any other value is
            // wrapped, e.g. Params = 5 becomes {5}.
            if (Params is object[])
            {
                pDataIN = (object[])Params;
            }
            else
            {
                pDataIN = new object[1];
                pDataIN[0] = Params;
            }

            try
            {
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pDataIN, ref OwnerData);
                // The caller's Params always comes back as an empty string; values the service
                // writes into pDataIN are not returned to the caller.
                Params = "";
                return data;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch(CommunicationException)
            {
                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pDataIN, ref OwnerData);
                Params = "";
                return data;
            }
            catch(TimeoutException)
            {
                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pDataIN, ref OwnerData);
                Params = "";
                return data;
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object array; the cast runs before the try block, so other
        /// values raise InvalidCastException rather than COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] _Data;
            if (!(Data is DBNull))
            {
                _Data = (object[])Data;
            }
            else {
                // DBNull is replaced by the single-element array {""}.
                _Data = new object[1];
                _Data[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, _Data);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only communication errors reconnect and retry here; a timeout is reported with
                // the inactivity message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, _Data);
                
            }
            catch (TimeoutException ex)
            {
                // The type name is joined directly to the message, e.g. "System.TimeoutException"
                // followed at once by the Spanish text.
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest: fault to COMException, one retry after a communication
        /// error, inactivity message on timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {

            try
            {
                    return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                    InicializaServer();
                    return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData passes by reference to the service and back, so the retry also sees any value
        /// the first attempt set.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
                
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row and RequestType are forwarded untouched; errors follow the AS_DataRequest pattern.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
                
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Nothing is retried here; a communication error reports only its own message, without the
        /// type name.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {

            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // Every later call goes through this wrapper's Channel, so this method must run before
            // any other member.
            ServiceWrapper<IKNmDesdoWCF> wrapper = new ServiceWrapper<IKNmDesdoWCF>(pStServidor,pStPuerto);
            com = wrapper.Channel;
         }
        
        public int ProgramLogin(
            object p_data_in,
            out object p_data_out,
            out string p_txtError)
        {
            
            try
            {
                // The input is saved before the cast, so even a failed login leaves it ready for
                // InicializaServer to replay.
                g_data_in = p_data_in;
                // p_data_in must be an object array; other values end in the general catch and
                // become COMException.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                var result = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;

            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes {""}; any other value must be an object array, and that cast runs
        /// outside the try block.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data;
            if (pDataIN is DBNull) {
                data = new object[1];data[0] = "";
            } else {
                 data = (object[])pDataIN;
            }

            try
            {
                object[] pDataOUTArr;
                var result = com.Generic(data, out pDataOUTArr);
                pDataOUT = pDataOUTArr;
                return result;
                
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time; from here on, failures use two spaces between the
        /// type name and the message, and nothing is retried.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the code to the service and returns nothing; errors follow the
        /// BuscarFechaServidor pattern.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);

            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The program array is cast inside the try block, so a non-array input becomes a
        /// COMException with the cast exception's type name.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;
                object[] dataOUT ;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOUT);
                pDataOUT = dataOUT;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);

            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Passes the array through and returns the service's integer result unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] data = (object[])pDataIN;
                return com.GenerarRMT(data);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);

            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the array to the service with no result; errors follow the same two-space format.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] data = (object[])pDataIN;
                com.AsignaEmpresa(data);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
                
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pStError is filled by the service; a FaultException or any other error rethrows instead
        /// of setting it.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] data = (object[])pDataIN;
                object[] dataOUT;
                var result = com.EjecutarSQL(data, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // After reconnecting, the input is cast again because the variables from the try
                // block are out of scope here; a second failure escapes without wrapping.
                InicializaServer();
                object[] data = (object[])pDataIN;
                object[] dataOUT;
                var result = com.EjecutarSQL(data, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] data = (object[])pDataIN;
                object[] dataOUT;
                var result = com.EjecutarSQL(data, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return result;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        private void OnChannelFaulted(object sender, EventArgs e)
        { 
        }

        /// <summary>
        /// A faulted WCF channel cannot be closed cleanly, so it is aborted; any other state gets
        /// an orderly Close.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // The proxy from the wrapper's Channel is cast to IClientChannel to read its state
                // and close it.
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }

    }

}
