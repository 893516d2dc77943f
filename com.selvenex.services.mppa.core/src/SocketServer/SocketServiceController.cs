/*
 * Holds one shared ServerListenerAsync and a running flag, so Start and RefreshConnection do
 * nothing while the server is already up. Start first clears IsLoggedIn for every terminal in the
 * database and then starts listening on the configured port. RefreshConnection restarts the
 * listener without touching the database and, when ActiveMQHelper's error flag is set, clears it
 * and runs AMQStart on a new thread. A startup failure is logged as fatal, waits for a key press
 * and then kills the process.
 */
using com.selvenex.services.mppa.core.Assets;
using com.selvenex.services.mppa.core.Assets.ActiveMQ;
using com.selvenex.services.mppa.datamodel;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace com.selvenex.services.mppa.core.SocketServer
{
	class SocketServiceController
	{
		/// <summary>
		/// Static, so every controller instance starts and stops the same listener.
		/// </summary>
		static ServerListenerAsync _serverListenerAsync = new ServerListenerAsync();

		public static ServerListenerAsync Listener
		{
			get { return _serverListenerAsync; }
		}

		private bool _isRunning = false;
		public bool IsRunning
		{
			get { return _isRunning; }
			set { _isRunning = value; }
		}

		public void Stop()
		{
			_serverListenerAsync.Stop();
			_isRunning = false;
		}

		public void Start()
		{
			if (!IsRunning)
			{
				try
				{
					Log.Socket.Info("-----------------------------------------------");
					Log.Socket.Info("Starting Socket Server...");
					Log.Socket.Info("HOST = localhost");
					Log.Socket.Info("PORT = " + GeneralSettings.SocketServerPort);
					Log.Socket.Info("-----------------------------------------------");

					_serverListenerAsync.Port = GeneralSettings.SocketServerPort;

					using (MPPAEntities ctx = new MPPAEntities())
					{
						// Terminals still marked as logged in are reset and saved before the
						// listener starts, so no client can connect before the reset.
						var terminals = from x in ctx.Terminals where x.IsLoggedIn == true select x;
						foreach (Terminal terminal in terminals)
						{
							terminal.IsLoggedIn = false;
						}
						ctx.SaveChanges();
					}
					
					_serverListenerAsync.Start();
					_isRunning = true;
				}
				catch (Exception ex)
				{
					Log.Socket.Fatal("Unable to start the socket server", ex);
					Console.ReadKey();
					System.Diagnostics.Process.GetCurrentProcess().Kill();
				}
			}
		}

        public void RefreshConnection() 
        {
            if (!IsRunning)
            {
                try
                {
                    _serverListenerAsync.Port = GeneralSettings.SocketServerPort;
                    _serverListenerAsync.Start();
                    _isRunning = true;
                    try
                    {
                        //starting AMQ connection after socket server is start and stareting after successfully connecting
                        if (ActiveMQHelper.carEWalletError)
                        {
                            ActiveMQHelper amqHelper = new ActiveMQHelper();
                            // The flag is cleared before the thread starts. The catch below sets
                            // it again only if creating or starting the thread throws, not if
                            // AMQStart fails later on its own thread.
                            ActiveMQHelper.carEWalletError = false;                            
                            Console.WriteLine("CarEWallet carEWalletError is TRUE");

                            // Create ThreadStart delegate
                            ThreadStart threadStart = new ThreadStart(amqHelper.AMQStart);

                            // Create Thread
                            Thread thread = new Thread(threadStart);
                            thread.Start();
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("CeW exception: " + ex.Message);
                        ActiveMQHelper.carEWalletError = true;
                    }
                }
                catch (Exception ex)
                {
                    Log.Socket.Fatal("Unable to start the socket server", ex);
                    Console.ReadKey();
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }
    }
}
