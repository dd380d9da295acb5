/*
 * Supplies the server shared by SSOClientTests and CSMClientTests. ServerCollection binds this
 * fixture to the "Server" collection, so xUnit builds one ServerFixture for those classes and
 * passes it to constructors that ask for it. Login authenticates a client with the fixed
 * credentials.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Dalnerix.SSO.Client.Communication.Responses.SSO;
using Dalnerix.SSO.Server;
using Xunit;

namespace Dalnerix.SSO.Client.Tests
{
    /// <summary>
    /// Starts the stand-in server on a free loopback port and points DALNERIX_SSO_URL at it,
    /// before any client is made.
    /// </summary>
    public class ServerFixture
    {
        public const string Email = "jan.kowalski@example.com";
        public const string Password = "Haslo123";

        public ServerFixture()
        {
            string url = "http://127.0.0.1:" + FreePort() + "/";
            Server = new SSOServer(url, Path.Combine("Data", "users.txt"));
            Server.Start();
            Environment.SetEnvironmentVariable("DALNERIX_SSO_URL", url);
        }

        public SSOServer Server { get; private set; }

        /// <summary>
        /// Binding port 0 lets the system pick a free port, and the listener is stopped at once so
        /// that the caller can bind that port itself.
        /// </summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Logs in with the fixture's Email and Password and returns the session and autologon
        /// token.
        /// </summary>
        public static IAuthResult Login(SSOClient client)
        {
            return client.Authenticate(Email, Password.ToCharArray());
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
