/*
 * Runs KNmPrvec against an in-process RemoteService host and checks each call's answers, including
 * reshaped values and how server faults and lost sessions reach the caller. xUnit builds a new
 * instance per test, so each test opens its own host on a freshly found port. RestartServer drops
 * the session but keeps stored packets: reads are expected to reconnect and replay the login,
 * while AS_ApplyUpdates and EjecutarSQL are expected to raise a COMException.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmPrvecBD;
using Xunit;

namespace Tests
{
    /// <summary>
    /// KNmPrvec as the client joins it: Set_Appserver through ServiceWrapper to the stand-in
    /// application server, opened in-process on a free loopback port for each test.
    /// </summary>
    public class KNmPrvecTests : IDisposable
    {
        /// <summary>
        /// Kept so RestartServer can reopen the host on the address the KNmPrvec already uses.
        /// </summary>
        readonly int port;
        ServiceHost host;
        readonly KNmPrvec prvec = new KNmPrvec();

        public KNmPrvecTests()
        {
            // Port 0 lets the system pick a free loopback port; stopping the listener releases it
            // for the host to bind.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = RemoteService.Open(port);
            prvec.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            host.Abort();
        }

        int Login(string user)
        {
            object dataOut;
            string error;
            return prvec.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        void ApplyUpdates(string provider, byte[] delta)
        {
            object ownerData = null;
            int errorCount;
            ((Midas.IAppServer)prvec).AS_ApplyUpdates(provider, delta, 0, out errorCount, ref ownerData);
        }

        object GetRecords(string provider)
        {
            int recsOut;
            object parameters = DBNull.Value;
            object ownerData = null;
            return ((Midas.IAppServer)prvec).AS_GetRecords(provider, -1, out recsOut, 0, null, ref parameters, ref ownerData);
        }

        /// <summary>
        /// The new host serves each session with a fresh RemoteService, so the login and company
        /// are gone, while the static provider packets remain.
        /// </summary>
        void RestartServer()
        {
            host.Abort();
            host = RemoteService.Open(port);
        }

        [Fact]
        public void SetAppserverConnectsAndDisposeClosesTheChannel()
        {
            Assert.Equal(0, Login("ana"));
            prvec.Dispose();
            Assert.Throws<COMException>(() => Login("ana"));
        }

        [Fact]
        public void ProgramLoginAnswersTheServersCodeDataAndText()
        {
            object dataOut;
            string error;
            Assert.Equal(0, prvec.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal(1, prvec.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario no indicado", error);
            // With the host gone and no restart, the login is expected to answer 1 and null out
            // data rather than throw.
            host.Abort();
            Assert.Equal(1, prvec.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Null(dataOut);
        }

        [Fact]
        public void ProviderReadsShapeTheirInput()
        {
            Midas.IAppServer appServer = prvec;
            Login("ana");
            ApplyUpdates("Reads", new byte[] { 1, 2, 3 });
            object ownerData = "owner";
            int recsOut;
            object parameters = DBNull.Value;
            // The stored bytes {1,2,3} come back unchanged, and recsOut is their length, 3; DBNull
            // parameters are expected back as an empty string.
            Assert.Equal(new byte[] { 1, 2, 3 }, appServer.AS_GetRecords("Reads", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(3, recsOut);
            Assert.Equal("", parameters);
            Assert.Equal("Reads:owner", appServer.AS_GetParams("Reads", ref ownerData));
            Assert.Equal("Reads:row:2", appServer.AS_RowRequest("Reads", "row", 2, ref ownerData));
            // DBNull data reaches the server as nothing to join, so only the provider name and
            // colon remain.
            Assert.Equal("Reads:", appServer.AS_DataRequest("Reads", DBNull.Value));
            Assert.Contains("Reads", ((string)appServer.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void ProviderWritesAnswerDBNullAndTheirParams()
        {
            Midas.IAppServer appServer = prvec;
            Login("ana");
            object ownerData = null;
            int errorCount;
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("Writes", new byte[] { 4 }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            object parameters = null;
            appServer.AS_Execute("Writes", "DELETE", ref parameters, ref ownerData);
            Assert.Equal("Writes:DELETE", parameters);
            // After the restart the session has no login, and writes are expected to fail with the
            // timed-out text rather than reconnect.
            RestartServer();
            COMException timedOut = Assert.Throws<COMException>(() => appServer.AS_ApplyUpdates("Writes", new byte[] { 4 }, 0, out errorCount, ref ownerData));
            Assert.EndsWith("ingrese nuevamente", timedOut.Message);
        }

        [Fact]
        public void GenericForwardsItsDataAndShapesDBNull()
        {
            Login("ana");
            object dataOut;
            Assert.Equal(2, prvec.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "a", "b" }, dataOut);
            // DBNull is expected to arrive as the one-element array {""}, so the echoed count is
            // 1.
            Assert.Equal(1, prvec.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidorAnswersTheServersClock()
        {
            Assert.InRange(prvec.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void BuscarPathProgramaArregloAnswersAPathPerProgramAndActualizarSalidasRuns()
        {
            Login("ana");
            object paths;
            prvec.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "", "U", "ana", out paths);
            // No company has been assigned in this session, so each path is "" + "/" + code.
            Assert.Equal(new object[] { "/P1", "/P2" }, paths);
            prvec.ActualizarSalidas("P1");
        }

        [Fact]
        public void GenerarRMTAnswersTheServersCount()
        {
            Login("ana");
            Assert.Equal(3, prvec.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresaSetsTheSessionsCompany()
        {
            Login("ana");
            prvec.AsignaEmpresa(new object[] { "E1" });
            object paths;
            prvec.BuscarPathProgramaArreglo(new object[] { "P1" }, "", "U", "ana", out paths);
            Assert.Equal(new object[] { "E1/P1" }, paths);
        }

        [Fact]
        public void EjecutarSQLAnswersTheServersCodeDataAndText()
        {
            Login("ana");
            object dataOut;
            string error;
            Assert.Equal(0, prvec.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            Assert.Equal(1, prvec.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia SQL vacía", error);
            RestartServer();
            // As with AS_ApplyUpdates, EjecutarSQL after a lost session is expected to fail
            // instead of reconnecting.
            COMException timedOut = Assert.Throws<COMException>(() => prvec.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.EndsWith("ingrese nuevamente", timedOut.Message);
        }

        [Fact]
        public void ServerFaultsComeBackAsCOMExceptionWithTheirText()
        {
            Login("ana");
            COMException fault = Assert.Throws<COMException>(() => prvec.ActualizarSalidas(""));
            // The FaultException text must arrive unchanged as the COMException message.
            Assert.Equal("Código de programa vacío", fault.Message);
        }

        [Fact]
        public void ReconnectReplaysTheLoginAndRetriesOnce()
        {
            Login("ana");
            ApplyUpdates("Reconnect", new byte[] { 7, 8 });
            RestartServer();
            // The read succeeds only if KNmPrvec logged in again on the new session, since
            // AS_GetRecords checks the login; the bytes survive in the static table.
            Assert.Equal(new byte[] { 7, 8 }, GetRecords("Reconnect"));
        }

        [Fact]
        public void ReconnectWithARefusedLoginRaisesTheServersText()
        {
            Assert.Equal(1, Login(""));
            RestartServer();
            // Replaying the refused login on reconnect is expected to raise the server's refusal
            // text, not the unknown-provider fault.
            COMException refused = Assert.Throws<COMException>(() => GetRecords("Reconnect"));
            Assert.Equal("Usuario no indicado", refused.Message);
        }
    }
}
