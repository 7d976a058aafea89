/*
 * Exposes a session-based WCF service to COM clients through KNmFapar, which forwards each service
 * operation to the channel held in com and rethrows failures as COMException. Set_Appserver must
 * be called first to build that channel and store the server and port. ProgramLogin stores its
 * input so InicializaServer can later rebuild the channel and replay the same login. The AS_ calls
 * other than AS_Execute, and EjecutarSQL, answer a CommunicationException by reconnecting this way
 * and repeating the call once; AS_GetRecords also does so on a TimeoutException. The remaining
 * operations report connection problems directly, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices; 
using System.ServiceModel;
using System.ServiceModel.Channels;
using KactusDiscovery;

namespace KNmFaparBD
{
    /// <summary>
    /// COM registration: AutoDual generates a dual class interface so both late-bound and
    /// early-bound COM clients can call the public members, and the ProgId lets scripts create the
    /// object by name.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [ClassInterfaceAttribute(ClassInterfaceType.AutoDual)]
    [GuidAttribute("8E08B367-66F8-4B65-820D-460BEE590E4C")]
    [ProgId("KNmFaparBD.KNmFapar")]
    public class KNmFapar : IKNmFapar,Midas.IAppServer,IDisposable
    {
        /// <summary>
        /// Text appended after the exception type name in COMException messages for timeouts and,
        /// in the later methods, for communication failures.
        /// </summary>
        private string g_MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// WCF channel to the service. It is null until Set_Appserver runs, so any service call
        /// before that fails with a NullReferenceException, which the general handler wraps as
        /// COMException.
        /// </summary>
        ServiceReference.IKNmFaparWCF com;
        /// <summary>
        /// Last login input and output; g_data_in is replayed by InicializaServer, and g_data_out
        /// is overwritten by each replayed login.
        /// </summary>
        Object g_data_in, g_data_out;
        /// <summary>
        /// Error text from the most recent replayed login, used as the COMException message when
        /// that login reports status 1.
        /// </summary>
        string g_Txterror;

        /// <summary>
        /// Server and port remembered by Set_Appserver so InicializaServer can rebuild the channel
        /// with the same endpoint values.
        /// </summary>
        string g_stServidor;
        string g_stPuerto;

        /// <summary>
        /// Public parameterless constructor needed for COM activation; the object cannot reach the
        /// service until Set_Appserver is called.
        /// </summary>
        public KNmFapar() { }

        /// <summary>
        /// Reconnects after a lost connection: it builds a new channel from the stored server and
        /// port, then repeats ProgramLogin with the stored input. It needs an earlier ProgramLogin
        /// call to have stored g_data_in.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_stServidor, g_stPuerto);
            // Only a status of 1 aborts the reconnect. ProgramLogin returns 0 on its own
            // communication or timeout failure, so that case falls through and the caller still
            // retries on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        /// <summary>
        /// Sends a change packet to the named provider; MaxErrors, ErrorCount and OwnerData pass
        /// straight through to the service.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                Object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply is turned into DBNull.Value so the COM caller receives a Null
                // variant instead of an empty one.
                if (data == null) return System.DBNull.Value;
                return data;
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel, logs in again and repeats the call once. Exceptions raised
                // inside this catch block are not handled by the sibling catch clauses, so they
                // reach the caller as they are.
                InicializaServer();
                Object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null) return System.DBNull.Value;
                return data;
            }
            catch (TimeoutException error)
            {
                // Type name and message are joined with no separator, e.g.
                // "System.TimeoutException" directly followed by the inactivity text.
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + error.Message);
            }
        }
        /// <summary>
        /// Fetches records from the named provider. Params is normalized to an object array because
        /// the service contract takes object[], while COM callers may pass a single value, an array
        /// or Null.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            // A Null parameter becomes an empty string, which the next step wraps as the
            // one-element array [""].
            if (Params is System.DBNull) Params = "";

            Object[] parametros;
            // An array is passed as is; any other value, such as 5 or "", is wrapped, giving [5]
            // or [""].
            if ((Params is Object[]) && (!(Params is System.DBNull)))
                parametros = (Object[])Params;
            else
            {
                parametros = new Object[1];
                parametros[0] = Params;
            }

            try
            {
                Object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData); 
                // After a successful call Params is reset to an empty string, so the caller does
                // not see values the service may have written back into parametros.
                Params = "";
                return data;
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                Object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return data;
            }
            catch (TimeoutException)
            {
                // Unlike the other operations, a timeout here is handled like a lost connection:
                // reconnect, log in again and retry once.
                InicializaServer();
                Object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return data;
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + error.Message);
            }
        }
        
        /// <summary>
        /// Forwards a request to the named provider. A Null argument becomes [""]; anything else
        /// must already be an object array, and because that cast runs before the try block, a
        /// non-array reaches the caller as InvalidCastException rather than COMException.
        /// </summary>
        public object AS_DataRequest(String ProviderName, Object Data)
        {            
            Object[] data;
            if (!(Data is System.DBNull))
                data = (Object[])Data;
            else
            {
                data = new Object[1];
                data[0] = "";
            }
            
            try
            {
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (TimeoutException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + error.Message);
            }
        }

        /// <summary>
        /// Returns the provider names the service exposes, retrying once after reconnecting on a
        /// communication failure.
        /// </summary>
        public object AS_GetProviderNames()
        {            
            try
            {
                 return com.AS_GetProviderNames(); 
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + error.Message);
            }
        }
        /// <summary>
        /// Gets the parameters of the named provider; OwnerData is passed by reference so changes
        /// made by the service come back to the caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {            
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + error.Message);
            }
        }

        /// <summary>
        /// Row-level request; Row and RequestType go to the service unchanged, with the same
        /// reconnect-and-retry on a lost connection.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {            
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + error.Message);
            }
        }

        /// <summary>
        /// Runs a command on the named provider without any reconnect: a communication failure is
        /// reported with its own message, not the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                 com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (TimeoutException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + error.Message);
            }
        }

        /// <summary>
        /// Stores the endpoint for later reconnects and replaces com with the Channel of a new
        /// ServiceWrapper built from the same server and port. It must precede every other call.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_stServidor = pStServidor;
            g_stPuerto = pStPuerto;
            com = new ServiceWrapper<KNmFaparBD.ServiceReference.IKNmFaparWCF>(pStServidor, pStPuerto).Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Logs in on the current channel and records the input for InicializaServer. The input
        /// must be an object array; the cast is inside the try block, so a wrong type surfaces as
        /// COMException carrying only the cast message.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored first, even if the cast or the call then fails, so a later reconnect
                // replays exactly this input.
                g_data_in = p_data_in;
                Object[] parametros = (Object[])p_data_in;
        
                // The same local array serves as input and receives the returned data, which then
                // becomes p_data_out.
                int estado = com.ProgramLogin(parametros, out parametros, out p_txtError);            
                p_data_out = parametros;
                return estado;
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException error)
            {
                // Connection and timeout failures are not thrown: they return status 0 with the
                // boxed number 0 as output and the exception text as the error, so callers must
                // check these values.
                p_data_out = 0;
                p_txtError = error.Message;
                return 0;
            }
            catch (TimeoutException error)
            {
                p_data_out = 0;
                p_txtError = error.Message;
                return 0;
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.Message);
            }
        }

        /// <summary>
        /// General-purpose call: Null input becomes [""], other input must be an object array (cast
        /// outside the try block), and the service's status and output array are handed back.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] datoIn;
            if (pDataIN is System.DBNull)
            {
                datoIn = new Object[1];
                datoIn[0] = "";
            }
            else
                datoIn = (Object[])pDataIN;
                        
            try
            {
                Object[] parametros;
                int estado = com.Generic(datoIn, out parametros);            
                pDataOUT = parametros;
                return estado;
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException error)
            {
                // No reconnect here; a lost connection is reported with the inactivity text, like
                // a timeout.
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + g_MensajeInactividad);
            }
            catch (TimeoutException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + error.Message);
            }
        }

        /// <summary>
        /// Reads the server's date and time. From this method on, messages join the type name and
        /// the text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {               
                return com.BuscarFechaServidor();
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        /// <summary>
        /// Passes the program code to the service; there is no result and no reconnect.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        /// <summary>
        /// Casts the program array inside the try block, so a wrong type becomes COMException, and
        /// returns the service's output array through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua , out Object pDataOUT)
        {
            try
            {
                Object[] parametros = (Object[])pArrPrograma;
                Object[] dataOut;

                com.BuscarPathProgramaArreglo(parametros, pStParams, pStTipUsua, pStCodUsua, out dataOut);

                pDataOUT = dataOut;
                return;
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        /// <summary>
        /// Sends the object array and returns the service's integer status; a non-array input is
        /// caught by the general handler and reported as COMException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {

            try
            {
                return com.GenerarRMT((Object[])pDataIN);
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + error.Message);
            }
        }


        /// <summary>
        /// Sends the object array to the service with no result; failures are wrapped the same way
        /// as in GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((Object[])pDataIN);
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        /// <summary>
        /// Sends a request as an object array and returns the service's status, output array and
        /// error text. On a communication failure it reconnects, then repeats both the cast and the
        /// call once.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] datoIn = (Object[])pDataIN;
                Object[] datoSalida;

                int acceso = com.EjecutarSQL(datoIn,out datoSalida, out pStError);

                pDataOUT = datoSalida;

                return acceso;
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                Object[] datoIn = (Object[])pDataIN;
                Object[] datoSalida;

                int acceso = com.EjecutarSQL(datoIn, out datoSalida, out pStError);

                pDataOUT = datoSalida;

                return acceso;
            }
            catch (TimeoutException error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception error)
            {
                throw new System.Runtime.InteropServices.COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        /// <summary>
        /// Closes the channel normally unless it is faulted, in which case it aborts it, because
        /// Close on a faulted WCF channel throws.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
    }
}
