/*
 * Exposes a COM object that Visual Basic 6 clients use to reach a session-based WCF service. Each
 * member forwards its call to the service channel in com and turns WCF errors into COMException.
 * Set_Appserver must run first because it builds that channel, and ProgramLogin stores its input
 * so that a later reconnect can replay the login. In AS_ApplyUpdates, AS_GetRecords,
 * AS_DataRequest, AS_GetProviderNames, AS_GetParams, AS_RowRequest and EjecutarSQL, a
 * CommunicationException calls InicializaServer to rebuild the channel and log in again, and most
 * of them then resend the request once. Dispose closes the channel, or aborts it if it has
 * faulted.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;

namespace KSlCalifBD
{
    // Interfaz que permite publicar en COM para VIsual Basic6
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual), ProgId("KSlCalifBD.KSlCalif"), Guid("B821C6D4-032A-4C89-8C8D-2B44A6A7CBB3")]
    public class KSlCalif : IKSlCalif, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Stays null until Set_Appserver runs, and every forwarding method dereferences it. A call
        /// made before that ends in a NullReferenceException, which the general catch turns into a
        /// COMException whose text starts with System.NullReferenceException.
        /// </summary>
        private ServiceReference.IKSlCalifWCF com;       
       
        /// <summary>
        /// Login input saved by ProgramLogin so that InicializaServer can replay the same login on
        /// a new channel. g_data_out and g_Txterror only receive the outputs of that replayed
        /// login.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint values from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Appended right after the exception's type name for timeouts and most communication
        /// failures. Some methods put two spaces between them and others put none, so
        /// AS_DataRequest yields the type name joined directly to this text.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        #region IAppServer Members

        /// <summary>
        /// A null result becomes DBNull.Value, so the COM caller gets a Null variant. The
        /// FaultException catch must stay ahead of CommunicationException because FaultException
        /// derives from it. TimeoutException is not a CommunicationException and has its own
        /// branch.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var r = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (r == null)
                    return System.DBNull.Value;

                return r;

            }
            catch (FaultException ex)
            {
                // A service-side fault passes on the service's message without the type name.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel, logs in again and resends the delta once. An exception
                // from this second call is thrown from inside the catch block, so the sibling
                // handlers do not wrap it.
                this.InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return System.DBNull.Value;

                return result;
            }
            catch (TimeoutException ex)
            {
                // El servidor pudo aplicar el delta: no se reenvía
                this.InicializaServer();
                // The channel has already been rebuilt here, so the caller's next call goes out on
                // a new session.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The service expects Params as an object array. DBNull becomes "" and then the
        /// one-element array [""]. Any other non-array value, such as 5, becomes [5], and an array
        /// passes unchanged. A null CommandText is sent as an empty string.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            if (Params is System.DBNull)
                Params = "";

            Object[] objectArray;

            if ((Params is Object[]) && !(Params is System.DBNull))
            {
                objectArray =  (Object[])Params;
            }
            else
            {
                objectArray = new Object[1];
                objectArray[0] =  Params;
            }

            try
            {
                var r = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText,ref objectArray, ref OwnerData);
                // Params is reset to "" after the call, so the caller never sees what the service
                // wrote back into objectArray.
                Params = "";
                return r;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objectArray, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates and EjecutarSQL, a timeout here reconnects and resends
                // the same request once.
                this.InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objectArray, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// DBNull Data is sent as the one-element array [""]. Any other value is cast to an object
        /// array before the try, so a non-array value raises InvalidCastException, which reaches
        /// the caller unwrapped.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {


            object[] objectArray;


            if (!(Data is System.DBNull))
            {
                objectArray = (Object[])Data;
            }
            else
            {
                objectArray = new Object[1];
                objectArray[0] = "";
            }           

            try
            {
                return com.AS_DataRequest(ProviderName, objectArray);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, objectArray);
            }
            catch (TimeoutException ex)
            {

                // A timeout throws without rebuilding the channel, unlike the communication branch
                // just above.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }            
        }

        /// <summary>
        /// Same error mapping as AS_DataRequest: a communication failure reconnects, logs in again
        /// and asks once more, while a timeout is reported without reconnecting.
        /// </summary>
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
                this.InicializaServer();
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

        /// <summary>
        /// Forwards OwnerData by reference, so the service's changes to it reach the caller. Errors
        /// are mapped as in AS_GetProviderNames.
        /// </summary>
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
                this.InicializaServer();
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

        /// <summary>
        /// Row is passed through without conversion. Errors are mapped as in AS_GetProviderNames.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {   
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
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

        /// <summary>
        /// Unlike the other IAppServer calls, no error path here reconnects or resends. A
        /// communication failure surfaces only its message, and Params and OwnerData come back as
        /// the service set them.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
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

        #region IKSlCalif Members

        // Login de programa
        public Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast so that InicializaServer can replay this login later. It
                // stays saved even if the cast or the call then fails.
                g_data_in = p_data_in;
                Object[] objectArray = (Object[])p_data_in;
                Object[] data_out;
                var r = com.ProgramLogin(objectArray, out data_out, out p_txtError);
                p_data_out = data_out;
                return r;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures and timeouts do not throw here. The caller gets 0, a
                // boxed 0 in p_data_out and the exception text in p_txtError, so these errors show
                // only through the out values.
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


        /// <summary>
        /// Input arriving as DBNull is sent as [""]. Any other input is cast before the try, so a
        /// non-array value raises InvalidCastException unwrapped. Service errors all become
        /// COMException, and nothing is retried.
        /// </summary>
        public Int32 Generic(Object pDataIN, out Object pDataOUT)
        {

            Object[] dataIN;
            if (pDataIN is System.DBNull)
            {
                dataIN = new Object[1] { "" };
            }
            else
            {
                dataIN = (Object[])pDataIN;
            }
            try
            {
                Object[] dataOUT;
                var r = com.Generic(dataIN, out dataOUT);
                pDataOUT = dataOUT;
                return r;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {                
                throw new COMException(ex.GetType().FullName +Message);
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

        /// <summary>
        /// Forwards the call without any reconnect. Communication failures and timeouts both report
        /// the type name, two spaces and Message, while other errors keep their own text.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {                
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



        /// <summary>
        /// Error mapping matches BuscarFechaServidor; nothing is retried.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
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
                // The cast sits inside the try, so a non-array argument becomes a COMException
                // that starts with System.InvalidCastException.
                Object[] arrPrograma = (Object[])pArrPrograma;
                object[] dataOut;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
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

        /// <summary>
        /// Casts and forwards like BuscarPathProgramaArreglo, returning the service's integer
        /// unchanged.
        /// </summary>
        public Int32 GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] dataIN = (Object[])pDataIN;
                return com.GenerarRMT(dataIN);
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

        /// <summary>
        /// Casts and forwards like BuscarPathProgramaArreglo; there is no result.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            
            try
            {
                Object[] dataIN = (Object[])pDataIN;
                com.AsignaEmpresa(dataIN);                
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

        /// <summary>
        /// Follows AS_ApplyUpdates: a communication failure reconnects, logs in again and runs the
        /// statement once more, while a timeout reconnects and reports the error without resending.
        /// </summary>
        public Int32 EjecutarSQL(object pDataIN, out Object pDataOUT, out string pStError)
        {
            
            try
            {
                Object[] dataIN = (Object[])pDataIN;             
                Object[] dataOUT;
                var r = com.EjecutarSQL(dataIN, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return r;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {                
                this.InicializaServer();
                // The input is cast again because dataIN from the try block is out of scope in
                // this catch.
                Object[] dataIN = (Object[])pDataIN;                
                Object[] dataOUT;
                var r = com.EjecutarSQL(dataIN, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return r;
            }
            catch (TimeoutException ex)
            {
                // El servidor pudo ejecutar el SQL: no se reenvía
                this.InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion



        /// <summary>
        /// Saves both values for later reconnects, then replaces com with the Channel of a new
        /// ServiceWrapper built from them. Every other member depends on this having run.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            com = new ServiceWrapper<ServiceReference.IKSlCalifWCF>(valueA, valueB).Channel;                        
        }


        /// <summary>
        /// Reconnects with the saved endpoint values and replays the saved login. Only a login
        /// result of 1 counts as failure and is thrown with the service's error text. A 0 from
        /// ProgramLogin's communication or timeout branches does not throw here. Assumes
        /// Set_Appserver and ProgramLogin have both run before.
        /// </summary>
        private void InicializaServer()
        {      
            this.Set_Appserver(g_valueA, g_valueB);

            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// A faulted WCF channel is aborted because Close throws on a faulted channel; otherwise
        /// Close ends the session. The casts rely on com being a WCF client channel proxy.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

    }


    // Interface para COM para VisualBasic
    [ComVisible(true),
     GuidAttribute("E62E379D-FB6B-4096-8764-D58B24496EB2")]
    public interface IKSlCalif
    {
        /// <summary>
        /// The COM client must call this first, since every other member uses the channel it
        /// creates.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        Int32 Generic(Object pDataIN, out Object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        Int32 GenerarRMT(object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        Int32 EjecutarSQL(object pDataIN, out Object pDataOUT, out string pStError);
    }





}
