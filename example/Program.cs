/*
 * Runs one client session against KNmPrvec: it points the component at the application server,
 * logs in, sends a data packet to the "Clients" provider and reads records back, then prints the
 * server date and one SQL answer. Main returns 1 on a refused login and 0 otherwise.
 */
using System;
using System.Text;
using KNmPrvecBD;

namespace Example
{
    /// <summary>
    /// Does the desktop client's part: creates KNmPrvec and calls it through its COM interfaces.
    /// Usage: Example.exe HOST PORT USER
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            using (KNmPrvec server = new KNmPrvec())
            {
                // Both interface variables refer to the same object.
                IKNmPrvec prvec = server;
                Midas.IAppServer appServer = server;
                // With fewer than three arguments, this line or the login throws
                // IndexOutOfRangeException.
                prvec.Set_Appserver(args[0], args[1]);

                object loginOut;
                string loginError;
                // A code of 1 means the login was refused, with the reason in loginError.
                if (prvec.ProgramLogin(new object[] { args[2] }, out loginOut, out loginError) == 1)
                {
                    Console.WriteLine("Login refused: " + loginError);
                    return 1;
                }
                Console.WriteLine("Logged in as " + ((object[])loginOut)[0]);

                byte[] packet = Encoding.UTF8.GetBytes("Data packet of " + args[2]);
                int errorCount;
                object ownerData = null;
                appServer.AS_ApplyUpdates("Clients", packet, 0, out errorCount, ref ownerData);
                Console.WriteLine("Sent: " + Encoding.UTF8.GetString(packet) + " (" + errorCount + " errors)");

                int recsOut;
                object parameters = DBNull.Value;
                // The cast assumes records arrive as a byte array, like the packet sent above.
                byte[] records = (byte[])appServer.AS_GetRecords("Clients", -1, out recsOut, 0, null, ref parameters, ref ownerData);
                Console.WriteLine("Received: " + Encoding.UTF8.GetString(records));

                Console.WriteLine("Server date: " + prvec.BuscarFechaServidor());

                object sqlOut;
                string sqlError;
                int sqlCode = prvec.EjecutarSQL(new object[] { "SELECT COUNT(*) FROM CLIENTS" }, out sqlOut, out sqlError);
                Console.WriteLine("EjecutarSQL: " + sqlCode + " " + string.Join(" ", (object[])sqlOut) + sqlError);
            }
            return 0;
        }
    }
}
