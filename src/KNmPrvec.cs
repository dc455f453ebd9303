/*
 * Exposes to COM callers a set of operations that each forward one call to a remote service over a
 * session-mode channel. Each method turns COM variants into object arrays and turns service
 * failures into COMException. Set_Appserver must run first to create the channel; until then com
 * is null and every call ends in an exception. ProgramLogin is then called, and its input is kept
 * so that InicializaServer can rebuild the channel and log in again. On a CommunicationException,
 * some methods reconnect this way and repeat the call once, while others only report the failure.
 * Dispose releases the current channel.
 */
using System;
using System.Runtime.InteropServices;
using KNmPrvecBD.ServiceReference;
using KactusDiscovery;


namespace KNmPrvecBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("CAB3E444-3A1D-4B1C-947D-C4E2E27E4272")]
    [ProgId("KNmPrvecBD.KNmPrvec")]
    public class KNmPrvec : IKNmPrvec, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Session-mode channel created by Set_Appserver and replaced on every reconnect.
        /// Set_Appserver aborts the old one.
        /// </summary>
        private IRemoteService com;

        /// <summary>
        /// This fixed Spanish text asks the user to log in again after inactivity. It is appended
        /// to the exception type name when a call fails by timeout or, in several methods, by a
        /// lost connection.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// These hold the login state used by InicializaServer. g_data_in holds the last input
        /// given to ProgramLogin, and g_data_out and g_Txterror receive the output and error text
        /// of the replayed login.
        /// </summary>
        object g_data_in = null;
        object g_data_out = null;
        string g_Txterror;
        /// <summary>
        /// These hold the address from the last Set_Appserver call, which InicializaServer reuses
        /// to build a new channel to the same server.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// Returns DBNull.Value instead of null so COM callers always receive a variant they can
        /// test. On a dropped connection it reconnects and retries once; on a timeout it reconnects
        /// and reports the timeout.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (obj == null)
                {
                    return DBNull.Value;
                }

                return obj;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause has to come
                // before that one; a base-type clause placed first would not compile. Keeping this
                // order also means a fault reply from the service is passed on without a
                // reconnect.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                this.InicializaServer();
                // The repeat runs on the new channel and login made by InicializaServer. An
                // exception thrown here is not caught by the clauses below, so it reaches the
                // caller unwrapped.
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (obj == null)
                {
                    return DBNull.Value;
                }

                return obj;
            }
            catch (System.TimeoutException exc)
            {
                // The server may have applied Delta before the timeout, so it is not sent again.
                this.InicializaServer();
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The COM arguments are normalised first: a null CommandText becomes "", and Params is
        /// wrapped into an object array unless it already is one, because the service takes
        /// object[]. On each successful path Params is then set to "", so the array sent is not
        /// handed back. This is the only method here where a timeout reconnects and also repeats
        /// the call.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            // For example, a Params of DBNull.Value becomes "" here and is then wrapped below into
            // the one-element array [""].
            if (Params == DBNull.Value)
            {
                Params = "";
            }

            Object[] objaux;

            // A scalar such as 5 is sent as the array [5], while an existing object array is
            // passed through as it is.
            if ((Params is Object[]) && !(Params is DBNull))
            {
                objaux = (Object[])Params;
            }
            else
            {
                objaux = new Object[1];
                objaux[0] = Params;
            }

            try
            {
                Object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objaux, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                this.InicializaServer();
                Object obj =com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objaux, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (System.TimeoutException exc)
            {
                this.InicializaServer();
                Object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objaux, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Any Data other than DBNull must be an object array or null, because this cast runs
        /// outside the try and another value throws InvalidCastException to the caller instead of a
        /// COMException. A DBNull value is sent as [""] instead.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] objaux;

            if (!(Data is System.DBNull))
            {
                objaux = (Object[])Data;
            }
            else
            {
                objaux = new Object[1];
                objaux[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, objaux);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, objaux);
            }
            catch (System.TimeoutException exc)
            {
                // A timeout here is only reported. The channel is not rebuilt, so the next call
                // goes over the same one.
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This method takes no input, so after a lost connection it reconnects and simply asks
        /// again.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference straight to the service, so any value the service
        /// returns in it reaches the COM caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is forwarded unchanged, with no conversion to an object array, while OwnerData flows
        /// both ways as it does in AS_GetParams.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This is the only AS_ call that does not reconnect after a lost connection. The
        /// CommunicationException is reported with its own message, and the channel is left in
        /// place.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The constructor creates no channel, so Set_Appserver must be called before any other
        /// method.
        /// </summary>
        public KNmPrvec()
        {
           
        }

        /// <summary>
        /// Reconnects using the state saved by Set_Appserver and ProgramLogin. It builds a new
        /// channel to g_host and g_port, then replays the last login input, because the new channel
        /// starts a new session. A login result of 1 throws a COMException with the error text.
        /// ProgramLogin also returns 1 on connection and timeout failures, so an unreachable server
        /// ends here as well. If no login was made before, g_data_in is null and null is sent.
        /// </summary>
        void InicializaServer()
        {
            this.Set_Appserver(g_host, g_port);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Host and port are stored before the channel is replaced, so InicializaServer can reach
        /// the same server later.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // The previous channel is aborted, since after a dropped session Close would throw.
            if (com != null)
            {
                ((System.ServiceModel.IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<IRemoteService>(host, port).Channel;
        }

        /// <summary>
        /// Saves p_data_in before the call so a later reconnect can replay it, even if this login
        /// fails. Connection and timeout failures return 1, like a refused login, with the message
        /// in p_txtError and p_data_out set to null.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try {
                g_data_in = p_data_in;
                // p_data_in must be an object array or null. Any other value fails this cast and
                // ends in the last catch as a COMException, after g_data_in has already been
                // replaced.
                object[] objaux = (Object[])p_data_in;
                object[] objout;
                int intaux = com.ProgramLogin(objaux, out objout, out p_txtError);
                p_data_out = objout;
                return intaux;
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex) {
                p_data_out = null;
                p_txtError = ex.Message;
                // Returning 1 here lets InicializaServer treat a failed reconnect the same way as
                // a refused login.
                return 1;
            }
            catch (System.TimeoutException exc) {
                p_data_out = null;
                p_txtError = exc.Message;
                return 1;
            }
            catch (Exception ex) {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as [""], and any other input must be an object array; that cast
        /// runs outside the try. A lost connection is not retried. Both a lost connection and a
        /// timeout become a COMException built from the exception type name followed by Message.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            
            Object[] objaux;

            if (pDataIN is System.DBNull)
            {
                objaux = new Object[1];
                objaux[0] = "";
            }
            else
            {
                objaux = (Object[])pDataIN;
            }

            try
            {
                Object[] objout;
                int intaux = com.Generic(objaux, out objout);
                pDataOUT = objout;
                return intaux;
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException exc) {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This method and the ones after it up to AsignaEmpresa never reconnect. They format
        /// errors with two spaces between the type name and the text, for example
        /// "System.TimeoutException  " followed by Message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// No result is returned, so success shows only as the absence of an exception.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " +  ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object array or null. The service's output array is handed back
        /// through pDataOUT typed as object, so the COM caller receives it as a variant.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] objaux = (Object[])pArrPrograma;
                object[] objout;
                com.BuscarPathProgramaArreglo(objaux, pStParams, pStTipUsua, pStCodUsua, out objout);
                pDataOUT = objout;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " +  ex.Message);
            }
        }

        /// <summary>
        /// The service's integer result is returned unchanged. A non-array input fails the cast
        /// inside the try and comes back as a COMException.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                Object[] objaux = (Object[])pDataIN;
                return com.GenerarRMT(objaux);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " +  ex.Message);
            }
        }

        /// <summary>
        /// The array is sent and nothing is returned. The cast runs inside the try, so bad input
        /// surfaces as a COMException.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                Object[] objaux = (Object[])pDataIN;
                com.AsignaEmpresa(objaux);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The status code, output array and error text are passed through unchanged. After a lost
        /// connection, the method reconnects and logs in again through InicializaServer, then sends
        /// the same input once more. A second failure leaves the catch as its raw exception.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] objaux = (Object[])pDataIN;
                Object[] objout;
                int intaux = com.EjecutarSQL(objaux, out objout, out pStError);
                pDataOUT = objout;
                return intaux;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                this.InicializaServer();
                // The cast is repeated because objaux, declared in the try block, is out of scope
                // in this catch.
                Object[] objaux = (Object[])pDataIN;
                Object[] objout;
                int intaux = com.EjecutarSQL(objaux, out objout, out pStError);
                pDataOUT = objout;
                return intaux;
            }
            catch (System.TimeoutException exc)
            {
                // The server may have run the statement before the timeout, so it is not sent again.
                this.InicializaServer();
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// A faulted channel must be aborted, because Close on a faulted channel throws. Channels
        /// replaced earlier by a reconnect were already aborted by Set_Appserver.
        /// </summary>
        public void Dispose()
        {
            // If Set_Appserver was never called there is no channel, so there is nothing to
            // release.
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }
    }
}
