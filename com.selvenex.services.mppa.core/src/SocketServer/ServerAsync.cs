/*
 * Runs a TLS-over-TCP server that accepts clients on a configured port and passes each
 * authenticated stream to a subclass. Port must be set before Start, which opens the listener and
 * begins the accept loop without awaiting it. Each accepted client gets its handshake on a
 * separate task, and only clients that complete it reach ListeningForMessagesSSL. Stop clears the
 * running flag and stops the listener, which ends the loop after the pending accept fails.
 */
using com.selvenex.services.mppa.core.Assets;
using com.selvenex.services.mppa.core.SocketServer.Helpers;
using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace com.selvenex.services.mppa.core.SocketServer
{
    public abstract class ServerAsync
    {
        /// <summary>
        /// -1 means no port has been set, and Start refuses to run while it holds that value.
        /// </summary>
        private int _port = -1;
        private bool _serverRunning = false;
        private TcpListener _listener = null;
        private Thread _serverThread;

        public int Port
        {
            get { return _port; }
            set
            {
                // The else branches pair with the inner if first, so only values from 1 to 65535
                // are stored; for example, 0 or 65536 throws "Incorrect port defined."
                if (!_serverRunning)
                    if (value > 0 & value < 65536) _port = value;
                    else
                        throw new Exception("Incorrect port defined.");
                else
                    throw new Exception("Unable to change port while tcp server is running.");
            }
        }

        public bool IsRunning => _serverRunning;

        public void Start()
        {
            if (Port != -1)
            {
                _listener = new TcpListener(IPAddress.Any, _port);
                _listener.Start();
                _serverRunning = true;
                // The returned task is not awaited, so Start returns once the first accept is
                // pending.
                ListenForClients();
            }
            else
                throw new Exception("Port not defined.");
        }

        public void Stop()
        {
            _serverRunning = false;
            _listener.Stop();
        }

        private static Boolean App_CertificateValidation(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Clearing the RemoteCertificateNotAvailable bit before comparing lets clients without
            // a certificate pass, while any other policy error rejects the connection.
            return (sslPolicyErrors & ~SslPolicyErrors.RemoteCertificateNotAvailable) == SslPolicyErrors.None;
        }

        public async Task ListenForClients()
        {
            while (_serverRunning)
            {
                TLSCertificateHelper tlsHelper = new TLSCertificateHelper();

                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                TcpClient client;
                try
                {
                    // After Stop, this accept throws; the catch logs it and continues, and the
                    // loop condition then exits.
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception ex)
                {
                    Log.Socket.Error(String.Format("There was an error when accepting a socket client: {0}", ex.Message));
                    continue;
                }

                NetworkStream netStream = client.GetStream();

                SslStream ssl = new SslStream(netStream, false,
                                                new RemoteCertificateValidationCallback(App_CertificateValidation));

                var cert = tlsHelper.OpenCertificate(GeneralSettings.TLSCertificateName);

                client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);

                // The handshake runs apart from this loop, so a slow client doesn't hold up the next accept.
                Task.Run(async () =>
                {
                    try
                    {
                        // This timeout governs synchronous reads on the socket made by the
                        // subclass.
                        client.ReceiveTimeout = GeneralSettings.ReceiveTimeout;

                        // Try to authenticate the socket as server with the certificate
                        try
                        {
                            // The arguments require a client certificate, allow only TLS 1.2 and
                            // check revocation, but the callback still decides acceptance.
                            await ssl.AuthenticateAsServerAsync(cert, true, SslProtocols.Tls12, true);
                        }
                        catch (AuthenticationException ex)
                        {
                            Log.Socket.Error(String.Format("There was an error when trying to authenticate the socket as server: {0} for socket {1}", ex.Message, client.Client.RemoteEndPoint));
                            ssl.Close();
                            client.Close();
                            return;
                        }

                        // If the socket is connected successfully then we start to start listening
                        if (client.Client.Connected)
                            ListeningForMessagesSSL(client, ssl);
                        else
                        {
                            ssl.Close();
                            client.Close();

                            // The outer catch logs this and closes the stream and client a second
                            // time.
                            throw new Exception("Socket client accepted but not connected.");
                        };
                    }
                    catch (Exception ex)
                    {
                        Log.Socket.Error(String.Format("Socket client ({0}) doesn't use a secure connection. {1}", client.Client?.RemoteEndPoint, ex.Message));
                        ssl.Close();
                        client.Close();
                    }
                });
            }
        }

        /// <summary>
        /// Implementations receive the connected client and its authenticated stream and handle the
        /// rest of that connection.
        /// </summary>
        protected abstract Task ListeningForMessagesSSL(TcpClient client, SslStream ssl);
    }
}
