/*
 * Runs one WebSocket session per card acceptor ID with a remote payment host, exchanging JSON
 * wrapped in a MOBILE_PAYMENT_REQUEST or MOBILE_PAYMENT_RESPONSE envelope. Connect opens the
 * socket, logs in, registers the instance in WEATWebSocketPool and sends site information. It then
 * loops, reading one message at a time and choosing handlers by substring tests on the raw text.
 * Handlers read pump and transaction rows from the database, map transaction statuses to pump
 * states such as LOCKED, FREE, BUSY, CANCELED and PENDING-PAYMENT, and reply through
 * SendJSONToWEAT, whose semaphore serializes frames from the loop and from the background tasks it
 * starts. A site-information success starts the DIAGNOSIS chain and each diagnosis reply schedules
 * the next request. The per-instance stopList and paymentSettlementList link STOP requests, the
 * polling in CheckTransactionStatus and settlement, and WEATReservePump clears both for a pump
 * when a new reservation begins.
 */
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.businessLayer.Models.Models.WEATModels;
using com.selvenex.services.mppa.core.Assets.WEAT;
using com.selvenex.services.mppa.core.WCFServices;
using com.selvenex.services.mppa.core.SocketServer;
using com.selvenex.services.mppa.datamodel;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using TransactionStatusEnum = com.selvenex.services.mppa.core.SocketServer.SmaPool.TransactionStatusEnum;
using ResponseStatusEnum = com.selvenex.services.mppa.core.SocketServer.SmaPool.ResponseStatusEnum;

namespace com.selvenex.services.mppa.core.Assets
{
    /// <summary>
    /// One instance serves one site connection. It is inserted into WEATWebSocketPool under the
    /// card acceptor ID after a successful login, and removed after a confirmed logoff, an
    /// exception in Connect or a socket found closed.
    /// </summary>
    public class WEATWebSocket
    {
        /// <summary>
        /// Site identifier put into siteId of every request this class builds, and the key used in
        /// WEATWebSocketPool. Several methods compare it with one fixed acceptor ID: a match
        /// selects one password setting and one station code, and any other value selects the other
        /// pair.
        /// </summary>
        private string _cardAcceptorID;
        /// <summary>
        /// Delay before the next DIAGNOSIS request. Connect sets it from the seconds returned by
        /// WEATLogIn, and each DIAGNOSIS reply overwrites it with the value the host sends; for
        /// example a reply value of 120 gives a two-minute wait.
        /// </summary>
        private TimeSpan nextExpectedDiagnosisReq;

        /// <summary>
        /// Property to be used for storing CardAcceptorID
        /// </summary>
        public string CardAcceptorID
        {
            get { return _cardAcceptorID; }
            set { _cardAcceptorID = value; }
        }

        /// <summary>
        /// A connection to web socket. 
        /// Send login request, site-information request and start a timer
        /// Decide what to do with the response and send it back if required
        /// </summary>

        public ClientWebSocket webSocket = new ClientWebSocket();

        /// <summary>
        /// True while the receive loop runs on an open socket. The finally block in Connect
        /// recomputes it from the socket state, and the retry loop there keeps trying only while it
        /// is false.
        /// </summary>
        public bool connected = false;

        /// <summary>
        /// Monitor object held for the whole finally block of Connect, including the retry waits,
        /// so the cleanup and retry steps of two Connect runs on this instance cannot execute at
        /// the same time.
        /// </summary>
        private object consoleLock = new object();
        /// <summary>
        /// Allows one send at a time. ClientWebSocket supports only one outstanding SendAsync, and
        /// frames here come from the receive loop, the device-status handlers, the polling in
        /// CheckTransactionStatus and settlement, which can all be running at once.
        /// </summary>
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Counts reconnect attempts made by the finally block of Connect; the retry loop stops
        /// once the count exceeds 5.
        /// </summary>
        private int connectionTries = 0;
        /// <summary>
        /// Set when the host confirms a LOGOFF; PeriodicDiagnosis checks it after its wait and
        /// sends no DIAGNOSIS once it is true.
        /// </summary>
        private bool isWSDisconnected = false;
        /// <summary>
        /// Lets the diagnosis chain start once per connection: the first successful
        /// site-information reply sets it, and the catch and finally blocks of Connect clear it so
        /// a later connection can start a new chain.
        /// </summary>
        private bool _oneTimeDiagnosis = false;

        /// <summary>
        /// Static context shared by all instances. The methods below create their own local
        /// contexts, several of them also named db, which hide this field inside those methods.
        /// </summary>
        private static MPPAEntities db = new MPPAEntities();

        /// <summary>
        /// Pump numbers, as text from the host, for which a STOP device-status request arrived.
        /// CheckTransactionStatus ends its polling for such a pump unless it is actively fuelling,
        /// and the entry is removed when that poll finishes, when a sale is settled or when the
        /// pump is reserved again.
        /// </summary>
        List<string> stopList = new List<string>();
        /// <summary>
        /// Pump numbers for which a PAYMENT-SETTLEMENT has already been sent. STOP handling and
        /// CheckTransactionStatus start no settlement for listed pumps, and WEATReservePump removes
        /// the pump so its next sale can be settled.
        /// </summary>
        List<string> paymentSettlementList = new List<string>();


        /// <summary>
        /// Method to change Header request restriction
        /// </summary>
        public void ChangeHeadersRestriction()
        {
            // Edits a static table inside the System.Net assembly through reflection, so the
            // change applies to the whole process and not only to this connection.
            Assembly httpAssembly = typeof(HttpWebRequest).Assembly;
            // Searches the non-public static fields of System.Net.HeaderInfoTable for the one
            // named HeaderHashTable, which maps header names to HeaderInfo entries.
            foreach (FieldInfo f in httpAssembly.GetType("System.Net.HeaderInfoTable").GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            {
                if (f.Name == "HeaderHashTable")
                {
                    // The field is static, so GetValue takes null as the target instance.
                    Hashtable ht = f.GetValue(null) as Hashtable;
                    foreach (string s in ht.Keys)
                    {
                        object val = ht[s];
                        // For each HeaderInfo entry, finds the private instance field
                        // IsRequestRestricted; a restricted header is one the framework refuses
                        // when it is set directly on a request.
                        foreach (FieldInfo field in httpAssembly.GetType("System.Net.HeaderInfo").GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                        {
                            if (field.Name == "IsRequestRestricted")
                            {
                                bool res = (bool)field.GetValue(val);
                                // Only true flags are cleared, so running this again on later
                                // connections changes nothing further.
                                if (res) field.SetValue(val, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method to make a request on the http server in order to create a connection between client and server
        /// </summary>
        public void HttpRequestKeepAlive()
        {


            Log.Socket.Info("WEAT - Send HTTP Request to KEEP ALIVE the WEB-SOCKET connection");
            HttpClient httpClient = new HttpClient();

            // Builds an HTTP/1.1 GET carrying WebSocket upgrade headers: protocol version 13,
            // subprotocol site and per-message deflate, with Host taken from settings. Connect
            // runs ChangeHeadersRestriction first, so the restricted flags are already cleared
            // when these headers are added.
            var requestMessage = new HttpRequestMessage
            {
                Version = HttpVersion.Version11,
                Method = HttpMethod.Get,
                RequestUri = new Uri("https://mobile-payment-host.example:40101"),

                Headers =
                        {
                          { "Host", GeneralSettings.WEATHost },                        
                          { "Upgrade", "websocket" },
                          { "Sec-WebSocket-Version", "13" },
                          { "Sec-WebSocket-Extensions", "permessage-deflate; client_max_window_bits" },
                          { "Sec-WebSocket-Protocol", "site" }
                        },
            };

            // Blocks the calling thread on Result until the response arrives; a failed request
            // surfaces here as an AggregateException. Only the status code is read from the
            // response.
            var response = httpClient.SendAsync(requestMessage).Result;
            Log.Socket.Info("WEAT - Response of the HTTP Request: " + response.StatusCode);

        }

        /// <summary>
        /// Simple method to send a JSON to WEAT!
        /// </summary>
        /// <param name="Json"></param>
        /// <returns></returns>
        public async Task SendJSONToWEAT(string Json)
        {
            // Encodes the whole JSON string as UTF-8 and sends it as one text frame marked final,
            // so the host receives each message complete.
            var bytesToSend = new ArraySegment<byte>(Encoding.UTF8.GetBytes(Json));
            // Waits for the single slot before sending. Callers that start several sends without
            // awaiting them still queue here, so frames do not interleave on the socket.
            await sendLock.WaitAsync();
            try
            {
                await webSocket.SendAsync(bytesToSend, WebSocketMessageType.Text, true, CancellationToken.None);
            }
            finally
            {
                // Released in finally so a failed send does not keep the slot taken and block
                // every later send.
                sendLock.Release();
            }
        }

        /// <summary>
        /// Reads one complete message from the socket and returns it as text. WEATLogIn uses it for
        /// the login reply and Connect's loop for everything after; ClientWebSocket allows one
        /// outstanding receive, so these calls must not overlap.
        /// </summary>
        private async Task<string> ReceiveWEATMessage()
        {
            // Fixed 200000-byte buffer that holds the assembled message.
            var receiveBuffer = new byte[200000];
            int offset = 0;
            // Each ReceiveAsync call gets a 10-byte window at the current offset, so a message is
            // assembled from many small reads.
            int dataPerPacket = 10;
            bool tooLarge = false;
            WebSocketReceiveResult data = null;
            do
            {
                // Detects that the next 10-byte window would pass the buffer end, which happens
                // once offset exceeds 199990. The message is then marked too large and writing
                // restarts at offset 0.
                if (offset + dataPerPacket > receiveBuffer.Length)
                {
                    tooLarge = true;
                    // Reading continues instead of stopping, so the rest of the oversized message
                    // is drained from the socket and the next call starts at a message boundary.
                    offset = 0;
                }
                var bytesReceived = new ArraySegment<byte>(receiveBuffer, offset, dataPerPacket);
                // A read may return fewer than 10 bytes; the next window is placed from the actual
                // count.
                data = await webSocket.ReceiveAsync(bytesReceived, CancellationToken.None);
                // Advances by the bytes actually read. For a 25-byte message the reads land at
                // offsets 0, 10 and 20, the last returns 5 bytes with EndOfMessage set, and offset
                // ends at 25.
                offset = offset + data.Count;
            } while (data.EndOfMessage == false);

            // Oversized messages come back as an empty string, which matches none of the substring
            // tests in Connect's loop and is therefore ignored there.
            if (tooLarge)
            {
                Log.Socket.Error("WEAT - Message larger than " + receiveBuffer.Length + " bytes discarded for CardAcceptorId: " + _cardAcceptorID);
                return string.Empty;
            }

            // Decodes only after the whole message is in the buffer, so a multi-byte UTF-8
            // character split across two 10-byte reads still decodes correctly.
            return Encoding.UTF8.GetString(receiveBuffer, 0, offset);
        }

        /// <summary>
        /// Method to intercept the response message in order to adapt it for deserialization. Remove white spaces and format message
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public string WEATResponseMessageAdaption(string response)
        {
            // Removes newlines and every space, including any inside string values, then drops the
            // opening envelope text. The envelope's closing brace stays at the end, so callers
            // trim it: {"MOBILE_PAYMENT_RESPONSE": {"a":{"b":1}}} becomes {"a":{"b":1}}} here, and
            // a caller's "}}}" to "}}" replace gives {"a":{"b":1}}.
            response = response.Replace("\n", string.Empty);
            response = response.Replace(" ", string.Empty);
            response = response.Replace("{\"MOBILE_PAYMENT_RESPONSE\":", string.Empty);

            // Replace acts on every non-overlapping match from the left, so the trimming pattern a
            // caller uses must fit the payload's nesting: under a "}}" to "}" replace, "}}}"
            // becomes "}}" but "}}}}" also becomes "}}".
            return response;
        }

        /// <summary>
        /// Method to intercept the request message in order to adapt it for deserialization. Remove white spaces and format message
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public string WEATRequestMessageAdaption(string request)
        {
            // Same steps as WEATResponseMessageAdaption, but for messages the host sends as
            // requests, which carry the MOBILE_PAYMENT_REQUEST envelope; callers again trim the
            // leftover closing brace.
            request = request.Replace("\n", string.Empty);
            request = request.Replace(" ", string.Empty);
            request = request.Replace("{\"MOBILE_PAYMENT_REQUEST\":", string.Empty);

            return request;
        }

        /// <summary>
        /// Method to connect to WEAT Web Socket
        /// Here there is the method to be called with the Login and Site-Info 
        /// </summary>
        public async Task Connect()
        {
            // Runs the whole life of the connection: handshake, login, site information, then the
            // receive loop. The returned task completes only after the loop ends, when the socket
            // leaves the Open state or an exception ends it, and the finally block then handles
            // reconnecting.
            Log.Socket.Info("WEAT - Connect to WebSocket");          

            // Header restrictions are lifted before the keep-alive request and before the socket
            // options are filled, since both add headers such as Host and Upgrade.
            ChangeHeadersRestriction();
            // Runs synchronously, so the keep-alive response is received before the WebSocket
            // handshake starts.
            HttpRequestKeepAlive();

            try
            {

                // Fill host header and all required headers
                string uri = GeneralSettings.WEATWebSocketUri;
                // Request headers must be set on the options before ConnectAsync; they are sent
                // with the opening handshake.
                webSocket.Options.SetRequestHeader("Host", GeneralSettings.WEATHost);
                webSocket.Options.SetRequestHeader("User-Agent", "SecureBlackbox");
                webSocket.Options.SetRequestHeader("Accept-Encoding", "gzip, deflate");
                webSocket.Options.SetRequestHeader("Sec-WebSocket-Protocol", "site");


                // Completes when the handshake finishes; a refused or failed handshake throws and
                // goes to the catch block.
                await webSocket.ConnectAsync(new Uri(uri), CancellationToken.None);

                // If the socket is not Open after the handshake, login and the receive loop are
                // skipped and control goes straight to the finally block.
                if (webSocket.State == WebSocketState.Open)
                {

                    Log.Socket.Info("WEAT - Connection to WebSocket is open");

                    // LogIn function
                    Task<string> loginCall = Task.Run(() => WEATLogIn());
                    // Login runs to completion before anything else reads the socket, because
                    // WEATLogIn reads the login reply itself and the loop below starts its own
                    // receives only afterwards.
                    loginCall.Wait();

                    // WEATLogIn returns either the text FAILURE or the seconds until the next
                    // diagnosis, so anything other than FAILURE counts as a successful login.
                    if (loginCall.Result != "FAILURE")
                    {
                        //Add the new webSocket to the COnnectionPool of WEBSocket
                        WEATWebSocketPool.Insert(this, _cardAcceptorID);

                        // Site information is sent only after a successful login; its reply is not
                        // read here but arrives in the loop below, where the SITE-INFORMATION
                        // branch handles it.
                        Task siteInfoCall = Task.Run(() => WEATSiteInformation());
                        siteInfoCall.Wait();

                        // The login value must be a whole number of seconds: "300" gives five
                        // minutes, while a value such as "30.5" makes Int32.Parse throw and the
                        // catch block removes the connection from the pool.
                        nextExpectedDiagnosisReq = TimeSpan.FromSeconds(Int32.Parse(loginCall.Result));

                    }

                    Log.Socket.Info("WEAT - RESULT FROM LOGIN FOR CardAcceptorId: " + _cardAcceptorID + " IS: " + loginCall.Result);
                }

                // Keep the WebSocket session Open.
                while (webSocket.State == WebSocketState.Open)
                {
                    connected = true;

                    // Waits for the next message; an oversized message yields an empty string.
                    string response = await ReceiveWEATMessage();
                    Log.Socket.Info("WEAT - Message received FOR CardAcceptorId: " + _cardAcceptorID + " IS: " + response);

                    /////////////////////////////////////////////////
                    // PATTERN FOLLOWING FOR EACH SNAPSHOT RECEIVED
                    ////////////////////////////////////////////////

                    if (response != null && response.Contains("SITE-INFORMATION"))
                    {
                        // A successful site-information reply starts the diagnosis chain, guarded
                        // by _oneTimeDiagnosis so repeated site-information replies on the same
                        // connection do not start parallel chains.
                        if (response.Contains("SUCCESS"))
                        {
                            if (!_oneTimeDiagnosis)
                            {
                                _oneTimeDiagnosis = true;
                                // The returned task is kept in a local and not awaited, so the
                                // loop goes on reading while PeriodicDiagnosis waits; the chain
                                // continues from the DIAGNOSIS branch below.
                                var timer = PeriodicDiagnosis(nextExpectedDiagnosisReq, CancellationToken.None);
                            }

                        }

                    }

                    // The message tests are separate if statements, not an else-if chain, so one
                    // message whose text contains several keywords runs every matching branch in
                    // turn.
                    if(response.Contains("LOGOFF"))
                    {
                        if (response.Contains("SUCCESS"))
                        {
                            // A confirmed logoff stops any pending PeriodicDiagnosis from sending
                            // and takes this instance out of the pool; the socket itself is left
                            // as it is here.
                            isWSDisconnected = true;
                            WEATWebSocketPool.Remove(_cardAcceptorID);

                        }
                    }

                    //The received response is a diagnosis SUCCESS or FAILURE
                    if (response.Contains("DIAGNOSIS"))
                    {
                        // Diagnosis replies are flattened before the leftover envelope brace is
                        // trimmed below.
                        response = WEATResponseMessageAdaption(response);

                        // For text containing SUCCESS the trailing "}}}}" is reduced to "}}}";
                        // otherwise every "}}" is reduced to "}".
                        if (response.Contains("SUCCESS"))
                        {
                            response = response.Replace("}}}}", "}}}");
                        }
                        else
                        {
                            response = response.Replace("}}", "}");
                        }
                        var diagnosisResponseModel = JsonConvert.DeserializeObject<WEATDiagnosisResponseModel>(response);
                        try
                        {
                            // Reads the next interval from the reply and schedules exactly one
                            // further DIAGNOSIS, so each reply keeps the chain going; a value of
                            // "60" gives a 60-second wait. If the field is missing or not a
                            // number, the error is logged and no further DIAGNOSIS is scheduled
                            // from this reply.
                            nextExpectedDiagnosisReq = TimeSpan.FromSeconds(Double.Parse(diagnosisResponseModel.Content.Diagnosis.nextExpectedDiagnosisReq));
                            var timer = PeriodicDiagnosis(nextExpectedDiagnosisReq, CancellationToken.None);
                        }
                        catch (Exception ex)
                        {
                            Log.Socket.Error("WEAT - Cannot send another Diagnosis request: " + ex);
                        }
                     
                    }

                    //The received response is a DEVICE-STATUS - "ONCE" in order to send back the status of all pumps
                    if (response != null && response.Contains("DEVICE-STATUS"))
                    {
                        // The condition type is chosen by substring, tested in the order ONCE,
                        // ON-EVENT, STOP, so a message containing more than one of these words
                        // goes to the first match.
                        if (response.Contains("ONCE"))
                        {
                            // Handlers run without being awaited, so the loop can read the next
                            // message while a handler queries the database or polls.
                            WEATDeviceStatus("ONCE", response).ConfigureAwait(false);
                        }
                        else
                            if (response.Contains("ON-EVENT"))
                        {
                            WEATDeviceStatus("ON-EVENT", response).ConfigureAwait(false);
                        }
                        else
                            if (response.Contains("STOP"))
                        {
                            WEATDeviceStatus("STOP", response).ConfigureAwait(false);
                        }
                    }

                    //The received response is a RESERVE-PUMP message in order to authorize the card and block the terminal for the load
                    if (response.Contains("RESERVE-PUMP"))
                    {
                        // RESERVE-PUMP arrives as a request from the host, so the request envelope
                        // is removed and the trailing "}}}}" reduced to "}}}" before
                        // deserialization.
                        response = WEATRequestMessageAdaption(response);
                        response = response.Replace("}}}}", "}}}");

                        Log.Socket.Info("RESERVE PUMP RQUEST: " + response);
                        var reservePumpRequestModel = JsonConvert.DeserializeObject<WEATReservePumpRequestModel>(response);

                        // The reservation and card authorization run while the loop keeps reading;
                        // the RESERVE-PUMP reply is sent by WEATReservePump when they finish.
                        WEATReservePump(reservePumpRequestModel).ConfigureAwait(false);
                    }

                    if(response.Contains("RECONCILIATION"))
                    {
                        response = WEATResponseMessageAdaption(response);
                        response = response.Replace("}}", "}");
                        var reconciliationResponseModel = JsonConvert.DeserializeObject<WEATReconciliationResponseModel>(response);

                    }

                    // Only an exact match on this text closes the socket; the close is started
                    // without waiting, and the loop ends once the state leaves Open.
                    if(response== "Weat WebSocket closed.")
                    {
                        webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Station has been logged off", CancellationToken.None).ConfigureAwait(false);
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure in the handshake, login or loop clears the diagnosis flag and
                // removes this instance from the pool before the finally block decides on a retry.
                _oneTimeDiagnosis = false;
                WEATWebSocketPool.Remove(_cardAcceptorID);
                Log.Socket.Error("WEAT - Exception when trying to connect to Weat Web Socket: " + ex.Message);
            }
            finally
            {

                lock (consoleLock)
                {
                    Log.Socket.Info("WEAT - Finally block");
                    // A socket that is no longer Open is treated as lost: the instance leaves the
                    // pool and the diagnosis flag is cleared so a reconnection starts a fresh
                    // chain.
                    if (webSocket.State != WebSocketState.Open)
                    {
                        connected = false;
                        _oneTimeDiagnosis = false;
                        WEATWebSocketPool.Remove(_cardAcceptorID);
                        Console.WriteLine("WEAT - WebSocket closed.");
                    }
                    else
                        connected = true;

                    // Reconnect loop: while disconnected and with at most 5 earlier attempts, it
                    // waits 20 seconds and, if the socket is Aborted or Closed, retries. Each
                    // retry adds one attempt, or two when the keep-alive request throws, since
                    // both the catch and the finally increment the counter.
                    while (connected == false && connectionTries <= 5)
                    {
                        Thread.Sleep(20000);

                        if (webSocket.State == WebSocketState.Aborted || webSocket.State == WebSocketState.Closed)
                        {
                            try
                            {
                                // The keep-alive HTTP request is repeated before each new
                                // handshake, as on the first connection.
                                HttpRequestKeepAlive();

                            }
                            catch (Exception ex)
                            {
                                connectionTries++;
                                Log.Socket.Info("WEAT - HTTP request before retry failed: " + ex.Message);
                            }
                            finally
                            {
                                if (!connected)
                                {
                                    connectionTries++;
                                    Log.Socket.Info("WEAT - Retry WebSocket handshake");
                                    // A ClientWebSocket cannot be connected a second time, so the
                                    // old one is disposed and a new instance takes its place
                                    // before Connect runs again.
                                    webSocket.Dispose();
                                    webSocket = new ClientWebSocket();
                                    // Connect is started again without awaiting; it repeats the
                                    // full sequence, including login and pool insertion, on the
                                    // new socket.
                                    Connect();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Send the log in message
        /// </summary>
        public async Task<String> WEATLogIn()
        {
            // Sends LOGIN and reads its reply directly from the socket, so it must complete before
            // Connect starts its receive loop. It returns the reply's next-diagnosis interval as
            // text on success, and the text FAILURE on a failed result, a null model or any
            // exception while parsing.
            Log.Socket.Info("WEAT - LogIn for CardAcceptorId: " + _cardAcceptorID);

            WEATLoginRequestModel loginModel = new WEATLoginRequestModel();
            WEATLoginRequestContentModel loginContent = new WEATLoginRequestContentModel();
            WEATLoginRequestPasswordModel loginPasswordModel = new WEATLoginRequestPasswordModel();

            // The password setting is chosen by comparing the acceptor ID with one fixed value;
            // every other ID uses the second setting.
            if(_cardAcceptorID=="0900999734")
            {
                loginPasswordModel.password = GeneralSettings.WEATPassword734;
            }
            else
            {
                loginPasswordModel.password = GeneralSettings.WEATPassword731;
            }
            loginContent.Login = loginPasswordModel;

            loginModel.requestType = "LOGIN";
            loginModel.version = GeneralSettings.WEATVersion;
            loginModel.sender = GeneralSettings.WEATSender;
            // A new GUID per request; the reply is not matched by this ID, only by being the next
            // message read.
            loginModel.requestId = Guid.NewGuid().ToString();
            DateTimeOffset currentDate = new DateTimeOffset(DateTime.UtcNow);
            String dateFormat = GeneralSettings.WEATTimeFormat;
            // The timestamp is taken in UTC and formatted with the configured pattern, the same
            // way as in the other requests built here.
            loginModel.timeStamp = currentDate.ToString(dateFormat);
            loginModel.siteId = _cardAcceptorID;
            loginModel.Content = loginContent;

            string json = JsonConvert.SerializeObject(loginModel);
            // Outgoing messages are wrapped by string concatenation in a one-key envelope object,
            // here MOBILE_PAYMENT_REQUEST.
            String toSendJson = "{ \"MOBILE_PAYMENT_REQUEST\": " + json + " }";

            Log.Socket.Info("WEAT - Send the LogIn request with requestId: " + loginModel.requestId);
            SendJSONToWEAT(toSendJson);


            // Takes the very next message on the socket as the login reply.
            string response = await ReceiveWEATMessage();

            // The trailing envelope brace is trimmed by reply shape: a reply containing FAILURE
            // has every "}}" reduced to "}", while a success reply, which nests a diagnosis block,
            // has "}}}" reduced to "}}".
            if (response.Contains("FAILURE"))
            {
                response = WEATResponseMessageAdaption(response);
                response = response.Replace("}}", "}");
            }
            else
            {
                response = WEATResponseMessageAdaption(response);
                response = response.Replace("}}}", "}}");
            }


            try
            {
                // On SUCCESS the interval is read from Content.Diagnosis; if either is null, the
                // resulting exception is caught below and the method returns FAILURE.
                var responseModel = JsonConvert.DeserializeObject<WEATLoginResponseModel>(response);

                if (responseModel != null)
                {
                    if (responseModel.overallResult == "SUCCESS")
                    {
                        return responseModel.Content.Diagnosis.nextExpectedDiagnosisReq;
                    }
                    else
                    {
                        return "FAILURE";
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return "FAILURE";
            }

            // A null model also counts as a failed login.
            return "FAILURE";
         
        }

        /// <summary>
        /// Send the site-information message!
        /// </summary>
        public async Task WEATSiteInformation()
        {
            // Builds and sends SITE-INFORMATION: the station address and coordinates, each outdoor
            // pump on a logged-in terminal with the goods group codes it offers, and one price
            // entry per distinct product. Nothing is read here; the reply is handled in Connect's
            // loop.
            Log.Socket.Info("WEAT - SiteInformation for CardAcceptorId: " + _cardAcceptorID);
            string cardId;

            // The station row is looked up by a station code derived from the acceptor ID, while
            // the request itself still carries the acceptor ID as siteId.
            if (_cardAcceptorID == "0900999734")
            {
                cardId = "526";
            }
            else
            {
                cardId = "555";
            }

            MPPAEntities db = new MPPAEntities();
            Station station = db.Stations.Where(s => s.CardAcceptorID == cardId).FirstOrDefault();
            // A station that is missing or has no latitude stops the method, and no
            // SITE-INFORMATION is sent at all.
            if (station != null && station.GPSLat != null)
            {
                //Fill site-info
                WEATSiteInformationRequestModel requestModel = new WEATSiteInformationRequestModel();
                requestModel.requestType = "SITE-INFORMATION";
                requestModel.version = GeneralSettings.WEATVersion;
                requestModel.sender = GeneralSettings.WEATSender;
                requestModel.requestId = Guid.NewGuid().ToString();
                requestModel.siteId = _cardAcceptorID;
                DateTimeOffset currentDate = new DateTimeOffset(DateTime.UtcNow);
                String dateFormat = GeneralSettings.WEATTimeFormat;
                requestModel.timeStamp = currentDate.ToString(dateFormat);


                WEATSiteInformationRequestContentModel content = new WEATSiteInformationRequestContentModel();
                WEATSiteInformationLocationRequestModel location = new WEATSiteInformationLocationRequestModel();
                WEATSiteInformationAddressRequestModel address = new WEATSiteInformationAddressRequestModel();

                //Fill the CONTENT ADDRESS
                address.siteName = station.Name != null ? station.Name : "";
                // Null text columns are sent as empty strings so every address field is present in
                // the JSON.
                address.street1 = station.Street1 != null ? station.Street1 : "";
                address.city = station.Town != null ? station.Town : "";
                address.country = station.Country != null ? station.Country : "";
                address.postCode = station.PostCode != null ? station.PostCode : "";
                address.phone = station.Phone != null ? station.Phone : "";
                address.fax = station.Fax != null ? station.Fax : "";
                address.email = station.Email != null ? station.Email : "";
                // Coordinates are sent as text produced by ToString, which uses the current
                // culture's decimal separator.
                address.gpsLat = station.GPSLat.ToString();
                address.gpsLong = station.GPSLong.ToString();

                location.Address = address;
                content.Location = location;

                //Fill the Pump Products of the content
                //Take only the terminals which are not indoor!
                var terminals = db.Terminals.Where(t => t.StationGuid == station.Guid && t.IsLoggedIn==true);
                // Only terminals currently logged in count; for each, the INDOOR test below
                // decides whether its pumps are listed.
                if (terminals != null)
                {
                    // Keyed by padded product code, so a product sold on several pumps appears
                    // once in FuelProducts, with the details of the first product met for that
                    // code.
                    Dictionary<string, string> productsDetailsDictionary = new Dictionary<string, string>();

                    List<WEATSiteInformationFuelProductsRequestModel> productsDetails = new List<WEATSiteInformationFuelProductsRequestModel>();
                    List<WEATSiteInformationPumpProductsRequestModel> PumpProductsList = new List<WEATSiteInformationPumpProductsRequestModel>();
                    foreach (var t in terminals)
                    {
                        // Terminals whose environment is INDOOR are skipped, so their pumps are
                        // absent from the message; every listed pump is marked OUTDOOR.
                        if (t.EnviromentInUse != "INDOOR")
                        {
                            //Take all pumps of terminal
                            var pumps = db.Pumps.Where(p => p.TerminalGuid == t.Guid);

                            foreach (var p in pumps)
                            {
                                WEATSiteInformationPumpProductsRequestModel pumpProductsModel = new WEATSiteInformationPumpProductsRequestModel();
                                pumpProductsModel.pumpNumber = p.PumpNumber.ToString();
                                pumpProductsModel.Mode = "OUTDOOR";

                                //Take the product pumps links of the pumps
                                var productPumps = db.ProductPumpLinks.Where(pp => pp.PumpGuid == p.Guid);

                                // Holds the padded goods group codes for this pump, one entry per
                                // product link.
                                List<string> availableGoodsGroupCodes = new List<string>();

                                foreach (var pp in productPumps)
                                {
                                    //Fill the products details
                                    Product product = db.Products.Where(prod => pp.ProductGuid == prod.Guid).FirstOrDefault();

                                    // A link whose product row is missing still adds an entry, an
                                    // empty string, so the list keeps one element per link.
                                    if (product != null)
                                    {
                                        //Here regex to convert between cardAcceptorLenght and productLenght
                                        string productCodeUpdated = Regex.Replace(product.ProductCode, @"\d+", me =>
                                         {                                            
                                             // Each run of digits in the product code is rewritten
                                             // as an integer with at least three digits: "D5"
                                             // becomes "D005", "12A7" becomes "012A007", and
                                             // "1234" stays "1234". The same padding is applied
                                             // wherever a product code is sent in this class.
                                             return int.Parse(me.Value).ToString("000");
                                         });                                       
                                        availableGoodsGroupCodes.Add(productCodeUpdated);

                                        // The first time a padded code is met, its product is
                                        // added to FuelProducts; later links with the same code
                                        // only add the code to their pump's list.
                                        if (!productsDetailsDictionary.ContainsKey(productCodeUpdated))
                                        {
                                            productsDetailsDictionary.Add(productCodeUpdated, product.AdditionalProductInfo);

                                            WEATSiteInformationFuelProductsRequestModel productDetailsModel = new WEATSiteInformationFuelProductsRequestModel();
                                            productDetailsModel.goodsGroupCode = productCodeUpdated;
                                            // Database unit codes are translated LTR to LT, KGM to
                                            // KG and EA to PC; any other unit passes through
                                            // unchanged. The same mapping is used in the status
                                            // and settlement messages.
                                            switch (product.UnitMeasure)
                                            {
                                                case "LTR":
                                                    productDetailsModel.unitOfMeasure = "LT";
                                                    break;
                                                case "KGM":
                                                    productDetailsModel.unitOfMeasure = "KG";
                                                    break;
                                                case "EA":
                                                    productDetailsModel.unitOfMeasure = "PC";
                                                    break;
                                                default:
                                                    productDetailsModel.unitOfMeasure = product.UnitMeasure;
                                                    break;
                                            }
                                            productDetailsModel.unitPrice = product.UnitPrice.ToString();
                                            productDetailsModel.goodGroupClearText = product.AdditionalProductInfo;
                                            DateTimeOffset date = new DateTimeOffset(DateTime.UtcNow);
                                            // Prices are declared valid from the request timestamp
                                            // computed at the start of the method.
                                            productDetailsModel.priceValidFrom = currentDate.ToString(dateFormat);

                                            productsDetails.Add(productDetailsModel);
                                        }
                                    }
                                    else
                                    {
                                        availableGoodsGroupCodes.Add("");
                                    }
                                }

                                pumpProductsModel.availableGoodsGroupCodes = availableGoodsGroupCodes;
                                PumpProductsList.Add(pumpProductsModel);
                            }



                        }
                    }
                    // If no pumps qualify, both lists are sent empty rather than left out.
                    content.PumpProducts = PumpProductsList;
                    content.FuelProducts = productsDetails;
                }

                requestModel.Content = content;


                string json = JsonConvert.SerializeObject(requestModel);
                String toSendJson = "{ \"MOBILE_PAYMENT_REQUEST\": " + json + " }";

                Log.Socket.Info("WEAT - Send the next JSON for SiteInformation request: " + toSendJson);

                SendJSONToWEAT(toSendJson);

            }
        }

        /// <summary>
        /// Send the diagnosis message
        /// </summary>
        public async Task WEATDiagnosis()
        {
            // Sends a DIAGNOSIS request with only the header fields; the reply is read by
            // Connect's loop, whose DIAGNOSIS branch schedules the next call through
            // PeriodicDiagnosis.
            Log.Socket.Info("WEAT - Diagnosis with siteId: " + _cardAcceptorID);

            DateTimeOffset currentDate = new DateTimeOffset(DateTime.UtcNow);
            String dateFormat = GeneralSettings.WEATTimeFormat;
            String requestDate = currentDate.ToString(dateFormat);

            WEATDiagnosisRequestModel diagnosisRequestModel = new WEATDiagnosisRequestModel
            {
                requestType = "DIAGNOSIS",
                version = GeneralSettings.WEATVersion,
                sender = GeneralSettings.WEATSender,
                requestId = Guid.NewGuid().ToString(),
                timeStamp = requestDate,
                siteId = _cardAcceptorID,
            };

            string jsonModel = JsonConvert.SerializeObject(diagnosisRequestModel);
            String requestJson = "{ \"MOBILE_PAYMENT_REQUEST\": " + jsonModel + " }";
            SendJSONToWEAT(requestJson);

            Log.Socket.Info("WEAT - Send the next JSON for DIAGNOSIS request: " + requestJson);

        }

        /// <summary>
        /// Perfom the periodic timer for diagnosis request
        /// </summary>
        /// <param name="interval"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task PeriodicDiagnosis(TimeSpan interval, CancellationToken cancellationToken)
        {

            // Decides between continuing and ending the session. The station is looked up by the
            // raw acceptor ID, and the logged-in terminal check happens before the wait, so the
            // decision reflects the state when the timer was set, not when it fires.
            MPPAEntities db = new MPPAEntities();
            var station = db.Stations.Where(s => s.CardAcceptorID == _cardAcceptorID).FirstOrDefault();
            var terminals = db.Terminals.Where(t => t.StationGuid == station.Guid && t.IsLoggedIn==true);
            if (terminals != null && terminals.Any())
            {
                Log.Socket.Info("WEAT - The station: " + _cardAcceptorID + " has some terminals logged in and the next diagnosis request is in: " + interval.TotalSeconds + " seconds");

                // With CancellationToken.None, as Connect passes it, the delay cannot be cancelled
                // and always runs the full interval.
                await Task.Delay(interval, cancellationToken);
                // A LOGOFF confirmed during the wait suppresses the send.
                if (!isWSDisconnected)
                {
                    //Run Diagnosis fire and forget! no wait!
                    Task diagnosis = Task.Run(() => WEATDiagnosis());
                }

            }
            else
            {
                Log.Socket.Info("WEAT - The station: " + _cardAcceptorID + " has all terminals logged off -> LOG OFF");

                // With no logged-in terminals the session is ended instead; WEATLogOff checks the
                // terminals again itself, so a terminal logging in meanwhile leads to site
                // information rather than LOGOFF.
                Task logOff = Task.Run(() => WEATLogOff());
            }


        }

        /// <summary>
        /// Method to LogOFF and disconnect nicely!
        /// </summary>
        /// <returns></returns>
        public async Task WEATLogOff()
        {
            // Ends the session only when the station has no logged-in terminals; if some are
            // logged in by now, it sends fresh site information instead of LOGOFF.
            Log.Socket.Info("WEAT - LogOFF with cardAcceptorId: " + _cardAcceptorID);

            string cardId;

            // As in WEATSiteInformation, the station is found by a code derived from the acceptor
            // ID.
            if (_cardAcceptorID == "0900999734")
            {
                cardId = "526";
            }
            else
            {
                cardId = "555";
            }          

            MPPAEntities db = new MPPAEntities();
            Station station = db.Stations.Where(s => s.CardAcceptorID == cardId).FirstOrDefault();
            // If no station row matches, neither message is sent.
            if (station != null)
            {
                var terminals = db.Terminals.Where(t => t.StationGuid == station.Guid && t.IsLoggedIn==true);
                if (terminals != null && terminals.Any())
                {
                    //do some site-Info
                    Task siteInfoCall = Task.Run(() => WEATSiteInformation());
                    siteInfoCall.Wait();
                }
                else
                {
                    DateTimeOffset currentDate = new DateTimeOffset(DateTime.UtcNow);
                    String dateFormat = GeneralSettings.WEATTimeFormat;
                    String requestDate = currentDate.ToString(dateFormat);

                    WEATLogOffRequestModel requestModel = new WEATLogOffRequestModel
                    {
                        requestType = "LOGOFF",
                        version = GeneralSettings.WEATVersion,
                        sender = GeneralSettings.WEATSender,
                        requestId = Guid.NewGuid().ToString(),
                        timeStamp = requestDate,
                        siteId = _cardAcceptorID,
                    };

                    string jsonModel = JsonConvert.SerializeObject(requestModel);
                    String requestJson = "{ \"MOBILE_PAYMENT_REQUEST\": " + jsonModel + " }";
                    // The host's LOGOFF reply is read by Connect's loop, which on SUCCESS marks
                    // the session disconnected and removes it from the pool.
                    SendJSONToWEAT(requestJson);
                    Log.Socket.Info("WEAT - Send the next JSON for LogOFF request: " + requestJson);
                }
            }

        }

        /// <summary>
        /// Method to handle each of the three types of response
        /// 1. ONCE - The first time when the station is connected to WEAT 
        /// 2. ON-EVENT - Only the next event of switching the PUMP STATUS triggers the respond!
        /// 3. STOP - When the costumer calls the attendant!
        /// </summary>
        /// <param name="conditionType"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public async Task WEATDeviceStatus(string conditionType, string response)
        {
            // Answers a DEVICE-STATUS request in one of three modes. ONCE replies at once with
            // every pump of the station; ON-EVENT replies right away only when the pump's sale is
            // finished and then hands the pump to CheckTransactionStatus for polling; STOP reports
            // the pump's current state, marks it in stopList and may start settlement. Each mode
            // catches and logs its own exceptions.
            MPPAEntities db = new MPPAEntities();
            if (conditionType == "ONCE")
            {
                Console.WriteLine("Before " + response);
                // ONCE arrives as a request, so it gets the same envelope removal and "}}}}" to
                // "}}}" trimming as RESERVE-PUMP.
                response = WEATRequestMessageAdaption(response);
                response = response.Replace("}}}}", "}}}");

                Console.WriteLine("After " + response);
                try
                {
                    var responseModel = JsonConvert.DeserializeObject<WEATDeviceStatusONCERequestModel>(response);
              
                    // The siteId read from the request is replaced by the mapped station code;
                    // that code drives the station lookup and is also what the reply carries as
                    // siteId.
                    if (_cardAcceptorID == "0900999734")
                    {
                        responseModel.siteId = "526";
                    }
                    else
                    {
                        responseModel.siteId = "555";
                    }

                    var station = db.Stations.Where(s => s.CardAcceptorID == responseModel.siteId).FirstOrDefault();
                    if (station != null)
                    {
                        // Every pump of every logged-in terminal is reported, without the INDOOR
                        // filter used for site information.
                        var terminals = db.Terminals.Where(ter => ter.StationGuid == station.Guid && ter.IsLoggedIn == true);

                        //Create the list of pumpStatus
                        List<WEATDeviceStatusPumpStatus> pumpStatuses = new List<WEATDeviceStatusPumpStatus>();

                        if (terminals != null)
                        {
                            foreach (var t in terminals)
                            {
                                // Active transaction rows are keyed by the same mapped station
                                // code, not by the acceptor ID.
                                string testCardAcc;
                                if (_cardAcceptorID == "0900999734")
                                {
                                    testCardAcc = "526";
                                }
                                else
                                {
                                    testCardAcc = "555";
                                }
                                var pumps = db.Pumps.Where(p => p.TerminalGuid == t.Guid);
                                if (pumps != null && pumps.Any())
                                {
                                    foreach (var pump in pumps)
                                    {
                                        // The first active row for this pump number and station
                                        // decides the reported state; no ThirdParty filter is
                                        // applied here.
                                        var activeTransaction = db.TransactionActiveStatus.Where(tr => tr.PumpNumber == pump.PumpNumber && tr.CardAcceptorID == testCardAcc).FirstOrDefault();

                                        // No active row: the pump is idle and reported as LOCKED.
                                        if (activeTransaction == null)
                                        {
                                            WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                                            weatPumpModel.pumpNumber = pump.PumpNumber.ToString();
                                            weatPumpModel.pumpStatus = "LOCKED";
                                            weatPumpModel.mode = "OUTDOOR";
                                            pumpStatuses.Add(weatPumpModel);
                                        }
                                        else
                                        {
                                            // An ABORTED sale is reported as CANCELED.
                                            if (activeTransaction.Status == TransactionStatusEnum.ABORTED.ToString())
                                            {
                                                //if it is aborted
                                                WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                                                weatPumpModel.pumpNumber = pump.PumpNumber.ToString();
                                                weatPumpModel.pumpStatus = "CANCELED";
                                                weatPumpModel.mode = "OUTDOOR";
                                                pumpStatuses.Add(weatPumpModel);
                                            }                 
                                            else
                                                if (activeTransaction.Status == TransactionStatusEnum.COMPLETED.ToString())
                                            {
                                                // A COMPLETED sale is reported as PENDING-PAYMENT
                                                // with its details. TransactionGuid must have a
                                                // value here, and if the transaction row is missing
                                                // the pump is left out of the reply.
                                                var transactionn = db.Transactions.Find(activeTransaction.TransactionGuid.Value);
                                                if (transactionn != null)
                                                {
                                                    WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                                                    weatPumpModel.pumpNumber = transactionn.PumpNumber.ToString();
                                                    weatPumpModel.pumpStatus = "PENDING-PAYMENT";
                                                    weatPumpModel.mode = "OUTDOOR";

                                                    //Fill the transaction details!
                                                    WEATDeviceStatusTransactionDetails transactionDetails = new WEATDeviceStatusTransactionDetails();

                                                    // The end-of-fuelling time falls back to the current
                                                    // UTC time when the sale has no end time yet.
                                                    DateTimeOffset date = new DateTimeOffset(transactionn.EndDateTime != null ? transactionn.EndDateTime.Value : DateTime.UtcNow);
                                                    String dateFormat = GeneralSettings.WEATTimeFormat;
                                                    transactionDetails.timeStampEndOfFueling = date.ToString(dateFormat);
                                                    transactionDetails.hoseNumber = transactionn.PumpNumber.ToString();
                                                    // The transaction GUID serves as the fuelling
                                                    // process index, and the same value identifies the
                                                    // sale in PAYMENT-SETTLEMENT.
                                                    transactionDetails.indexOfFuelingProcess = transactionn.Guid.ToString();

                                                    string productCodeUpdated = Regex.Replace(transactionn.ProductCode, @"\d+", me =>
                                                    {
                                                        return int.Parse(me.Value).ToString("000");
                                                    });
                                                    transactionDetails.goodsGroupCode = productCodeUpdated;
                                                    transactionDetails.amount = transactionn.TotalAmount.ToString();
                                                    // Quantity is amount divided by unit price,
                                                    // formatted with at most two decimals: 50.00 at 1.60
                                                    // gives 31.25, and 10.00 at 3.00 gives 3.33. A
                                                    // missing amount, a missing price or a zero price
                                                    // gives "0".
                                                    transactionDetails.quantity = transactionn.TotalAmount != null && transactionn.ProductUnitPrice != null && transactionn.ProductUnitPrice != 0 ? ((transactionn.TotalAmount.Value) / (transactionn.ProductUnitPrice.Value)).ToString("#.##") : 0.ToString();

                                                    switch (transactionn.ProductUnitMeasure)
                                                    {
                                                        case "LTR":
                                                            transactionDetails.unitOfMeasure = "LT";
                                                            break;
                                                        case "KGM":
                                                            transactionDetails.unitOfMeasure = "KG";
                                                            break;
                                                        case "EA":
                                                            transactionDetails.unitOfMeasure = "PC";
                                                            break;
                                                        default:
                                                            transactionDetails.unitOfMeasure = transactionn.ProductUnitMeasure;
                                                            break;
                                                    }
                                                    transactionDetails.currency = transactionn.Currency;
                                                    transactionDetails.unitPrice = transactionn.ProductUnitPrice.ToString();

                                                    weatPumpModel.TransactionDetails = transactionDetails;

                                                    pumpStatuses.Add(weatPumpModel);
                                                }
                                            }
                                            else
                                            {
                                                // Any other status is reported as BUSY.
                                                WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                                                weatPumpModel.pumpNumber = pump.PumpNumber.ToString();
                                                weatPumpModel.pumpStatus = "BUSY";
                                                weatPumpModel.mode = "OUTDOOR";
                                                pumpStatuses.Add(weatPumpModel);
                                            }
                                        }
                                    }
                                }
                            }


                            // The reply copies requestId and sessionId from the host's request,
                            // and is sent even when no pump qualified, with an empty list.
                            WEATDeviceStatusResponseModel responseDeviceStatus = new WEATDeviceStatusResponseModel();
                            responseDeviceStatus.requestType = "DEVICE-STATUS ";
                            responseDeviceStatus.version = GeneralSettings.WEATVersion;
                            responseDeviceStatus.sender = GeneralSettings.WEATSender;
                            responseDeviceStatus.requestId = responseModel.requestId;
                            responseDeviceStatus.sessionId = responseModel.sessionId;
                            responseDeviceStatus.siteId = responseModel.siteId;
                            responseDeviceStatus.overallResult = "SUCCESS";

                            WEATDeviceStatusContent content = new WEATDeviceStatusContent();
                            content.PumpStatus = pumpStatuses;

                            responseDeviceStatus.Content = content;

                            try
                            {
                                string json = JsonConvert.SerializeObject(responseDeviceStatus);
                                String toSendJson = "{ \"MOBILE_PAYMENT_RESPONSE\": " + json + " }";

                                Log.Socket.Info("WEAT - Send the next DEVICE STATUS response: " + toSendJson);
                                SendJSONToWEAT(toSendJson);

                            }
                            catch (Exception ex)
                            {
                                Log.Socket.Error("WEAT - Exception at sending ONCE response: " + ex.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Socket.Error("WEAT - Exception at ONCE response processing: " + ex.Message);
                }

            }
            else if (conditionType == "ON-EVENT")
            {
                response = WEATRequestMessageAdaption(response);
                response = response.Replace("}}}}", "}}}");

                Console.WriteLine("ON EVENT RESPONSE + " + response);

                try
                {
                    // The request names a single pump; its number must parse as an integer,
                    // otherwise the exception is caught below and no polling starts.
                    var responseModel = JsonConvert.DeserializeObject<WEATDeviceStatusOnEventRequestModel>(response);
                    var pumpNumber = responseModel.Content.PumpStatus.pumpNumber;
                    var siteId = responseModel.siteId;
                    var status = responseModel.Content.PumpStatus.responseConditionType;

                    int pumpNo = Int32.Parse(pumpNumber);

                    string testCardAcc;
                    if (_cardAcceptorID == "0900999734")
                    {
                        testCardAcc = "526";
                    }
                    else
                    {
                        testCardAcc = "555";
                    }
                    Console.WriteLine("testCardAcc " + testCardAcc);

                     // Looks up the first active row for this pump and station without a
                     // ThirdParty filter; CheckTransactionStatus, started at the end of this
                     // branch, filters on ThirdParty WEAT.
                     var activeTransaction = db.TransactionActiveStatus.Where(t => t.PumpNumber == pumpNo && t.CardAcceptorID == testCardAcc).FirstOrDefault();


                        // The reply header is built before the status is known and copies
                        // requestId and sessionId from the request.
                        WEATDeviceStatusResponseModel responseDeviceStatus = new WEATDeviceStatusResponseModel();
                        responseDeviceStatus.requestType = "DEVICE-STATUS ";
                        responseDeviceStatus.version = GeneralSettings.WEATVersion;
                        responseDeviceStatus.sender = GeneralSettings.WEATSender;
                        responseDeviceStatus.requestId = responseModel.requestId;
                    responseDeviceStatus.sessionId = responseModel.sessionId;
                    responseDeviceStatus.siteId = responseModel.siteId;
                    responseDeviceStatus.overallResult = "SUCCESS";

                    List<WEATDeviceStatusPumpStatus> pumpStatuses = new List<WEATDeviceStatusPumpStatus>();
                    // No active row: the pump is reported as LOCKED.
                    if (activeTransaction == null)
                    {
                        WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                        weatPumpModel.pumpNumber = pumpNo.ToString();
                        weatPumpModel.pumpStatus = "LOCKED";
                        weatPumpModel.mode = "OUTDOOR";
                        pumpStatuses.Add(weatPumpModel);

                    }
                    else
                    {
                        // A pump that is reserved, or still waiting for the reservation or the
                        // mobile authorization response, is reported as FREE.
                        if (activeTransaction.Status == TransactionStatusEnum.WAITING_FOR_RESERVEPUMP_RESPONSE.ToString()
                                 || activeTransaction.Status == TransactionStatusEnum.PUMP_RESERVED.ToString()
                                 || activeTransaction.Status == TransactionStatusEnum.WAITING_FOR_MOBILEAUTH_RESPONSE.ToString())
                        {
                            WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                            weatPumpModel.pumpNumber = activeTransaction.PumpNumber.ToString();
                            weatPumpModel.pumpStatus = "FREE";
                            weatPumpModel.mode = "OUTDOOR";
                            pumpStatuses.Add(weatPumpModel);
                        }
                        else
                            if (activeTransaction.Status == TransactionStatusEnum.COMPLETED.ToString() || activeTransaction.Status == TransactionStatusEnum.RECEIPT_RECEIVED.ToString())
                        {
                            // A finished sale, COMPLETED or RECEIPT_RECEIVED, is reported as
                            // PENDING-PAYMENT with its details, and this branch sends its reply
                            // immediately.
                            var transaction = db.Transactions.Find(activeTransaction.TransactionGuid.Value);
                            if (transaction != null)
                            {
                                WEATDeviceStatusTransactionDetails transactionDetails = new WEATDeviceStatusTransactionDetails();

                                DateTimeOffset date = new DateTimeOffset(transaction.EndDateTime != null ? transaction.EndDateTime.Value : DateTime.UtcNow);
                                String dateFormat = GeneralSettings.WEATTimeFormat;
                                transactionDetails.timeStampEndOfFueling = date.ToString(dateFormat);

                                transactionDetails.hoseNumber = transaction.PumpNumber.ToString();
                                transactionDetails.indexOfFuelingProcess = transaction.Guid.ToString();

                                string productCodeUpdated = Regex.Replace(transaction.ProductCode, @"\d+", me =>
                                {
                                    return int.Parse(me.Value).ToString("000");
                                });
                                transactionDetails.goodsGroupCode = productCodeUpdated;
                                transactionDetails.amount = transaction.TotalAmount.ToString();
                                transactionDetails.quantity = transaction.TotalAmount != null && transaction.ProductUnitPrice != null && transaction.ProductUnitPrice != 0 ? ((transaction.TotalAmount.Value) / (transaction.ProductUnitPrice.Value)).ToString("#.##") : 0.ToString();

                                switch (transaction.ProductUnitMeasure)
                                {
                                    case "LTR":
                                        transactionDetails.unitOfMeasure = "LT";
                                        break;
                                    case "KGM":
                                        transactionDetails.unitOfMeasure = "KG";
                                        break;
                                    case "EA":
                                        transactionDetails.unitOfMeasure = "PC";
                                        break;
                                    default:
                                        transactionDetails.unitOfMeasure = transaction.ProductUnitMeasure;
                                        break;
                                }

                                transactionDetails.currency = transaction.Currency;
                                transactionDetails.unitPrice = transaction.ProductUnitPrice.ToString();

                                WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                                weatPumpModel.pumpNumber = transaction.PumpNumber.ToString();
                                weatPumpModel.pumpStatus = "PENDING-PAYMENT";
                                weatPumpModel.mode = "OUTDOOR";
                                weatPumpModel.TransactionDetails = transactionDetails;
                                pumpStatuses.Add(weatPumpModel);

                            }

                            // The reply is sent even when the transaction row is missing, in which
                            // case its pump list is empty.
                            WEATDeviceStatusContent content = new WEATDeviceStatusContent();
                            content.PumpStatus = pumpStatuses;

                            responseDeviceStatus.Content = content;

                            try
                            {
                                string json = JsonConvert.SerializeObject(responseDeviceStatus);
                                String toSendJson = "{ \"MOBILE_PAYMENT_RESPONSE\": " + json + " }";

                                Log.Socket.Info("WEAT - Send the next DEVICE STATUS ON EVENT response: " + toSendJson);
                                SendJSONToWEAT(toSendJson);

                            }
                            catch (Exception ex)
                            {
                                Log.Socket.Error("WEAT - Exception at sending ON EVENT response: " + ex.Message);
                            }
                        }
                        else
                            if (activeTransaction.Status != TransactionStatusEnum.COMPLETED.ToString() &&
                                activeTransaction.Status != TransactionStatusEnum.RECEIPT_RECEIVED.ToString() &&
                                activeTransaction.Status != TransactionStatusEnum.ABORTED.ToString())
                        {
                            // Any status that is not finished, aborted or one of the reservation
                            // states is reported as BUSY.
                            WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                            weatPumpModel.pumpNumber = activeTransaction.PumpNumber.ToString();
                            weatPumpModel.pumpStatus = "BUSY";
                            weatPumpModel.mode = "OUTDOOR";
                            pumpStatuses.Add(weatPumpModel);
                        }
                        else
                            if (activeTransaction.Status == TransactionStatusEnum.ABORTED.ToString())
                        {
                            //if it is on terminals.
                            // Card not accepted
                            // User pressed abort
                            WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                            weatPumpModel.pumpNumber = activeTransaction.PumpNumber.ToString();
                            weatPumpModel.pumpStatus = "CANCELED";
                            weatPumpModel.mode = "OUTDOOR";
                            pumpStatuses.Add(weatPumpModel);
                        }
                    }


                    //Before cancel-> Check first if the pump is reserved for the transaction in progress
                    //If in progress , return from cancel

                    CheckTransactionStatus(pumpNo, siteId, responseModel.sessionId, responseModel.requestId).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // A malformed request or a failed lookup is logged here, and
                    // CheckTransactionStatus is then not started for the pump.
                    Log.Socket.Error("Error at deserialization of Device Status Request ON EVENT " + ex.Message);
                }
            }
            else if (conditionType == "STOP")
            {
                response = WEATRequestMessageAdaption(response);
                response = response.Replace("}}}}", "}}}");

                List<WEATDeviceStatusPumpStatus> pumpStatuses = new List<WEATDeviceStatusPumpStatus>();

                try
                {
                    // STOP uses the same request model as ON-EVENT; the reply header is built from
                    // it before the state is chosen.
                    var responseModel = JsonConvert.DeserializeObject<WEATDeviceStatusOnEventRequestModel>(response);

                    WEATDeviceStatusResponseModel responseDeviceStatus = new WEATDeviceStatusResponseModel();
                    responseDeviceStatus.requestType = "DEVICE-STATUS ";
                    responseDeviceStatus.version = GeneralSettings.WEATVersion;
                    responseDeviceStatus.sender = GeneralSettings.WEATSender;
                    responseDeviceStatus.requestId = responseModel.requestId;
                    responseDeviceStatus.sessionId = responseModel.sessionId;
                    responseDeviceStatus.siteId = responseModel.siteId;
                    responseDeviceStatus.overallResult = "SUCCESS";

                    var pumpNumber = responseModel.Content.PumpStatus.pumpNumber;

                    string testCardAcc;
                    if (_cardAcceptorID == "0900999734")
                    {
                        testCardAcc = "526";
                    }
                    else
                    {
                        testCardAcc = "555";
                    }

                    int pumpNb = Int32.Parse(responseModel.Content.PumpStatus.pumpNumber);

                    // Unlike the ONCE and ON-EVENT lookups, this one considers only rows with
                    // ThirdParty WEAT.
                    var activeTransaction = db.TransactionActiveStatus.Where(t => t.PumpNumber == pumpNb && t.CardAcceptorID == testCardAcc && t.ThirdParty=="WEAT").FirstOrDefault();
                    // The sale is also looked up by the host's session ID, so a finished sale can
                    // be found even when no active row matches.
                    var transaction = db.Transactions.Where(t => t.WEATSessionID == responseModel.sessionId).FirstOrDefault();

                    // Finished means an active row in COMPLETED or RECEIPT_RECEIVED, or a session
                    // transaction with status SUCCEEDED; either case reports PENDING-PAYMENT when
                    // the transaction row exists.
                    if ((activeTransaction != null && (activeTransaction.Status == TransactionStatusEnum.COMPLETED.ToString() || activeTransaction.Status == TransactionStatusEnum.RECEIPT_RECEIVED.ToString()))
                            || (transaction != null && transaction.Status == "SUCCEEDED"))
                    {
                        if (transaction != null)
                        {
                            WEATDeviceStatusTransactionDetails transactionDetails = new WEATDeviceStatusTransactionDetails();

                            DateTimeOffset date = new DateTimeOffset(transaction.EndDateTime != null ? transaction.EndDateTime.Value : DateTime.UtcNow);
                            String dateFormat = GeneralSettings.WEATTimeFormat;
                            transactionDetails.timeStampEndOfFueling = date.ToString(dateFormat);

                            transactionDetails.hoseNumber = transaction.PumpNumber.ToString();
                            transactionDetails.indexOfFuelingProcess = transaction.Guid.ToString();

                            string productCodeUpdated = Regex.Replace(transaction.ProductCode, @"\d+", me =>
                            {
                                return int.Parse(me.Value).ToString("000");
                            });
                            transactionDetails.goodsGroupCode = productCodeUpdated;
                            transactionDetails.amount = transaction.TotalAmount.ToString();
                            transactionDetails.quantity = transaction.TotalAmount != null && transaction.ProductUnitPrice != null && transaction.ProductUnitPrice != 0 ? ((transaction.TotalAmount.Value) / (transaction.ProductUnitPrice.Value)).ToString("#.##") : 0.ToString();

                            switch (transaction.ProductUnitMeasure)
                            {
                                case "LTR":
                                    transactionDetails.unitOfMeasure = "LT";
                                    break;
                                case "KGM":
                                    transactionDetails.unitOfMeasure = "KG";
                                    break;
                                case "EA":
                                    transactionDetails.unitOfMeasure = "PC";
                                    break;
                                default:
                                    transactionDetails.unitOfMeasure = transaction.ProductUnitMeasure;
                                    break;
                            }

                            transactionDetails.currency = transaction.Currency;
                            transactionDetails.unitPrice = transaction.ProductUnitPrice.ToString();

                            WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                            weatPumpModel.pumpNumber = transaction.PumpNumber.ToString();
                            weatPumpModel.pumpStatus = "PENDING-PAYMENT";
                            weatPumpModel.mode = "OUTDOOR";
                            weatPumpModel.TransactionDetails = transactionDetails;
                            pumpStatuses.Add(weatPumpModel);

                        }

                        // Settlement starts only if none was sent yet for this pump since its last
                        // reservation; WEATPaymentSettlement itself waits until the sale reaches
                        // SUCCEEDED.
                        if (transaction != null && !paymentSettlementList.Contains(pumpNumber))
                        {
                            WEATPaymentSettlement(transaction.Guid).ConfigureAwait(false);
                        }
                    }
                    else
                        if (activeTransaction == null || activeTransaction.Status == TransactionStatusEnum.ABORTED.ToString())
                    {
                        // With no active row, or an ABORTED one, and no finished sale, the pump is
                        // reported as CANCELED.
                        WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                        weatPumpModel.pumpNumber = pumpNb.ToString();
                        weatPumpModel.pumpStatus = "CANCELED";
                        weatPumpModel.mode = "OUTDOOR";
                        pumpStatuses.Add(weatPumpModel);
                    }
                    else
                    {
                        // A pump still reserved, or awaiting the reservation or mobile
                        // authorization response, is reported as FREE.
                        if (activeTransaction.Status == TransactionStatusEnum.WAITING_FOR_RESERVEPUMP_RESPONSE.ToString()
                                 || activeTransaction.Status == TransactionStatusEnum.PUMP_RESERVED.ToString()
                                 || activeTransaction.Status == TransactionStatusEnum.WAITING_FOR_MOBILEAUTH_RESPONSE.ToString())
                        {
                            WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                            weatPumpModel.pumpNumber = activeTransaction.PumpNumber.ToString();
                            weatPumpModel.pumpStatus = "FREE";
                            weatPumpModel.mode = "OUTDOOR";
                            pumpStatuses.Add(weatPumpModel);
                        }
                        else
                            if (activeTransaction == null && transaction.Status!="SUCCEDED")
                        {
                            WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                            weatPumpModel.pumpNumber = activeTransaction.PumpNumber.ToString();
                            weatPumpModel.pumpStatus = "CANCELED";
                            weatPumpModel.mode = "OUTDOOR";
                            pumpStatuses.Add(weatPumpModel);
                        }
                        else
                        {
                            // Any remaining status is reported as BUSY.
                            WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                            weatPumpModel.pumpNumber = activeTransaction.PumpNumber.ToString();
                            weatPumpModel.pumpStatus = "BUSY";
                            weatPumpModel.mode = "OUTDOOR";
                            pumpStatuses.Add(weatPumpModel);
                        }
                    }

                    // The pump is marked as stopped whatever state was reported; a running
                    // CheckTransactionStatus poll for it ends at its next condition check unless
                    // the pump is in TRIGGER_PULLED, STARTED or IN_PROGRESS.
                    stopList.Add(pumpNumber);

                    WEATDeviceStatusContent content = new WEATDeviceStatusContent();
                    content.PumpStatus = pumpStatuses;

                    responseDeviceStatus.Content = content;

                    try
                    {
                        string json = JsonConvert.SerializeObject(responseDeviceStatus);
                        String toSendJson = "{ \"MOBILE_PAYMENT_RESPONSE\": " + json + " }";

                        Log.Socket.Info("WEAT - Send the next DEVICE STATUS ON STOP response: " + toSendJson);
                        SendJSONToWEAT(toSendJson);

                    }
                    catch (Exception ex)
                    {
                        Log.Socket.Error("WEAT - Exception at sending ON EVENT response: " + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    Log.Socket.Error("Error at processing STOP Device Status message: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Check if the state change for the event pumping
        /// </summary>
        /// <param name="pumpNumber"></param>
        /// <param name="siteId"></param>
        /// <param name="sessionId"></param>
        /// <param name="requestId"></param>
        /// <returns></returns>
        public async Task CheckTransactionStatus(int pumpNumber, string siteId, string sessionId, string requestId)
        {
            // Follows one pump's sale after an ON-EVENT request and reports its changes to the
            // host. It polls the active row every 10 seconds, sending BUSY once the pump has left
            // the reservation states, and after the loop sends a closing PENDING-PAYMENT,
            // CANCELED, FREE, BUSY or LOCKED report depending on the last status and on whether a
            // STOP arrived.
            string testCardAcc;
            if (_cardAcceptorID == "0900999734")
            {
                testCardAcc = "526";
            }
            else
            {
                testCardAcc = "555";
            }
            
            // First context, used for the initial lookup; the loop replaces it on each pass.
            MPPAEntities db = new MPPAEntities();
       

            // One reply object is reused for every report, so all of them carry the requestId and
            // sessionId of the triggering request; only Content is replaced before each send.
            WEATDeviceStatusResponseModel responseDeviceStatus = new WEATDeviceStatusResponseModel();
            responseDeviceStatus.requestType = "DEVICE-STATUS ";
            responseDeviceStatus.version = GeneralSettings.WEATVersion;
            responseDeviceStatus.sender = GeneralSettings.WEATSender;
            responseDeviceStatus.requestId = requestId;
            responseDeviceStatus.sessionId = sessionId;
            responseDeviceStatus.siteId = siteId;
            responseDeviceStatus.overallResult = "SUCCESS";


            // Only rows with ThirdParty WEAT for this pump and station are followed.
            var activeTransaction = db.TransactionActiveStatus.Where(t => t.PumpNumber == pumpNumber && t.CardAcceptorID == testCardAcc && t.ThirdParty=="WEAT").FirstOrDefault();
            if (activeTransaction != null)  
            {
                // Status seen at the last read; the loop condition tests this value.
                string status = activeTransaction.Status;

                //Poll the status until the transaction is finished, or until a stop was requested for a pump that is not pumping
                while (status != TransactionStatusEnum.COMPLETED.ToString()
                        && status != TransactionStatusEnum.RECEIPT_RECEIVED.ToString()
                        && status != TransactionStatusEnum.ABORTED.ToString()
                        && (!stopList.Contains(activeTransaction.PumpNumber.ToString())
                            || status == TransactionStatusEnum.TRIGGER_PULLED.ToString()
                            || status == TransactionStatusEnum.STARTED.ToString()
                            || status == "IN_PROGRESS"))
                {
                    // A new context on each pass makes the read after the delay come from the
                    // database; a context that already tracks the row would hand back its cached
                    // values and not see status changes made elsewhere.
                    db = new MPPAEntities();

                    List<WEATDeviceStatusPumpStatus> pumpStatuses = new List<WEATDeviceStatusPumpStatus>();
                    // BUSY is sent on each pass once the status has moved past the reservation
                    // stage; while the pump is reserved or waiting for an authorization response,
                    // the pass sends nothing. Three passes during a fill therefore send three BUSY
                    // messages.
                    if (activeTransaction.Status != TransactionStatusEnum.WAITING_FOR_RESERVEPUMP_RESPONSE.ToString()
                             && activeTransaction.Status != TransactionStatusEnum.PUMP_RESERVED.ToString()
                             && activeTransaction.Status != TransactionStatusEnum.WAITING_FOR_MOBILEAUTH_RESPONSE.ToString())
                    {
                        WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                        weatPumpModel.pumpNumber = activeTransaction.PumpNumber.ToString();
                        weatPumpModel.pumpStatus = "BUSY";
                        weatPumpModel.mode = "OUTDOOR";
                        pumpStatuses.Add(weatPumpModel);

                        try
                        {
                            WEATDeviceStatusContent content = new WEATDeviceStatusContent();
                            content.PumpStatus = pumpStatuses;

                            responseDeviceStatus.Content = content;

                            string json = JsonConvert.SerializeObject(responseDeviceStatus);
                            String toSendJson = "{ \"MOBILE_PAYMENT_RESPONSE\": " + json + " }";

                            Log.Socket.Info("WEAT - Send the next DEVICE STATUS ON EVENT response: " + toSendJson);
                            SendJSONToWEAT(toSendJson);

                        }
                        catch (Exception ex)
                        {
                            Log.Socket.Error("Exception at sending the Device Status Busy: " + ex.Message);
                        }
                    }

                    // Each pass waits 10 s without holding the calling thread. There
                    // is no pass limit, only the loop condition.
                    await Task.Delay(10000);
                    // Re-reads the row after the wait through the new context.
                    activeTransaction = db.TransactionActiveStatus.Where(t => t.PumpNumber == pumpNumber && t.CardAcceptorID == testCardAcc && t.ThirdParty == "WEAT").FirstOrDefault();
                    if (activeTransaction != null)
                    {
                        status = activeTransaction.Status;
                    }
                    else
                    {
                        // The active row has disappeared: the pump is reported as CANCELED and
                        // polling stops.
                        WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                        weatPumpModel.pumpNumber = pumpNumber.ToString();
                        weatPumpModel.pumpStatus = "CANCELED";
                        weatPumpModel.mode = "OUTDOOR";
                        pumpStatuses.Add(weatPumpModel);

                        try
                        {
                            WEATDeviceStatusContent content = new WEATDeviceStatusContent();
                            content.PumpStatus = pumpStatuses;

                            responseDeviceStatus.Content = content;

                            string json = JsonConvert.SerializeObject(responseDeviceStatus);
                            String toSendJson = "{ \"MOBILE_PAYMENT_RESPONSE\": " + json + " }";

                            Log.Socket.Info("WEAT - Send the next DEVICE STATUS ON EVENT response: " + toSendJson);
                            SendJSONToWEAT(toSendJson);

                        }
                        catch (Exception ex)
                        {
                            Log.Socket.Error("Exception at sending the Device Status Busy: " + ex.Message);
                        }

                        break;
                    }

                }

                // A final read decides the closing report.
                activeTransaction = db.TransactionActiveStatus.Where(t => t.PumpNumber == pumpNumber && t.CardAcceptorID == testCardAcc && t.ThirdParty == "WEAT").FirstOrDefault();
                // A finished sale is reported as PENDING-PAYMENT with its details, and settlement
                // is started unless one was already sent for this pump.
                if (activeTransaction != null && (activeTransaction.Status == TransactionStatusEnum.COMPLETED.ToString() || activeTransaction.Status == TransactionStatusEnum.RECEIPT_RECEIVED.ToString()))
                {
                    List<WEATDeviceStatusPumpStatus> pumpStatuses = new List<WEATDeviceStatusPumpStatus>();

                    var transaction = db.Transactions.Find(activeTransaction.TransactionGuid.Value);
                    if (transaction != null)
                    {
                        WEATDeviceStatusTransactionDetails transactionDetails = new WEATDeviceStatusTransactionDetails();

                        DateTimeOffset date = new DateTimeOffset(transaction.EndDateTime != null ? transaction.EndDateTime.Value : DateTime.UtcNow);
                        String dateFormat = GeneralSettings.WEATTimeFormat;
                        transactionDetails.timeStampEndOfFueling = date.ToString(dateFormat);

                        transactionDetails.hoseNumber = transaction.PumpNumber.ToString();
                        transactionDetails.indexOfFuelingProcess = transaction.Guid.ToString();

                        string productCodeUpdated = Regex.Replace(transaction.ProductCode, @"\d+", me =>
                        {
                            return int.Parse(me.Value).ToString("000");
                        });
                        transactionDetails.goodsGroupCode = productCodeUpdated;

                        transactionDetails.amount = transaction.TotalAmount.ToString();
                        transactionDetails.quantity = transaction.TotalAmount != null && transaction.ProductUnitPrice != null && transaction.ProductUnitPrice != 0 ? ((transaction.TotalAmount.Value) / (transaction.ProductUnitPrice.Value)).ToString("#.##") : 0.ToString();

                        switch (transaction.ProductUnitMeasure)
                        {
                            case "LTR":
                                transactionDetails.unitOfMeasure = "LT";
                                break;
                            case "KGM":
                                transactionDetails.unitOfMeasure = "KG";
                                break;
                            case "EA":
                                transactionDetails.unitOfMeasure = "PC";
                                break;
                            default:
                                transactionDetails.unitOfMeasure = transaction.ProductUnitMeasure;
                                break;
                        }

                        transactionDetails.currency = transaction.Currency;
                        transactionDetails.unitPrice = transaction.ProductUnitPrice.ToString();

                        WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                        weatPumpModel.pumpNumber = transaction.PumpNumber.ToString();
                        weatPumpModel.pumpStatus = "PENDING-PAYMENT";
                        weatPumpModel.mode = "OUTDOOR";
                        weatPumpModel.TransactionDetails = transactionDetails;
                        pumpStatuses.Add(weatPumpModel);

                        try
                        {
                            WEATDeviceStatusContent content = new WEATDeviceStatusContent();
                            content.PumpStatus = pumpStatuses;
                            responseDeviceStatus.Content = content;

                            string json = JsonConvert.SerializeObject(responseDeviceStatus);
                            String toSendJson = "{ \"MOBILE_PAYMENT_RESPONSE\": " + json + " }";

                            Log.Socket.Info("WEAT - Send the next DEVICE STATUS ON EVENT Completed response: " + toSendJson);
                            SendJSONToWEAT(toSendJson);

                        }
                        catch (Exception ex)
                        {
                            Log.Socket.Error("WEAT - Exception at sending the Device Status Busy: " + ex.Message);
                        }


                        if (!paymentSettlementList.Contains(pumpNumber.ToString()))
                        {
                            WEATPaymentSettlement(transaction.Guid).ConfigureAwait(false);
                        }
                    }
                }
                else if (stopList.Contains(pumpNumber.ToString()))
                {
                    // The loop ended because of a STOP: the stop marker is removed and the current
                    // state is reported.
                    List<WEATDeviceStatusPumpStatus> pumpStatuses = new List<WEATDeviceStatusPumpStatus>();
                    stopList.Remove(pumpNumber.ToString());
                    // ABORTED is reported as CANCELED, the reservation states as FREE, a finished
                    // sale as PENDING-PAYMENT, and anything else as BUSY.
                    if (activeTransaction.Status == TransactionStatusEnum.ABORTED.ToString())
                    {
                        WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                        weatPumpModel.pumpNumber = activeTransaction.PumpNumber.ToString();
                        weatPumpModel.pumpStatus = "CANCELED";
                        weatPumpModel.mode = "OUTDOOR";
                        pumpStatuses.Add(weatPumpModel);
                    }
                    else if (activeTransaction.Status == TransactionStatusEnum.WAITING_FOR_RESERVEPUMP_RESPONSE.ToString()
                             || activeTransaction.Status == TransactionStatusEnum.PUMP_RESERVED.ToString()
                             || activeTransaction.Status == TransactionStatusEnum.WAITING_FOR_MOBILEAUTH_RESPONSE.ToString())
                    {
                        WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                        weatPumpModel.pumpNumber = activeTransaction.PumpNumber.ToString();
                        weatPumpModel.pumpStatus = "FREE";
                        weatPumpModel.mode = "OUTDOOR";
                        pumpStatuses.Add(weatPumpModel);
                    }
                    else if (activeTransaction != null && (activeTransaction.Status == TransactionStatusEnum.COMPLETED.ToString() || activeTransaction.Status == TransactionStatusEnum.RECEIPT_RECEIVED.ToString()))
                    {
                        var transaction = db.Transactions.Find(activeTransaction.TransactionGuid.Value);
                        if (transaction != null)
                        {
                            WEATDeviceStatusTransactionDetails transactionDetails = new WEATDeviceStatusTransactionDetails();

                            DateTimeOffset date = new DateTimeOffset(transaction.EndDateTime != null ? transaction.EndDateTime.Value : DateTime.UtcNow);
                            String dateFormat = GeneralSettings.WEATTimeFormat;
                            transactionDetails.timeStampEndOfFueling = date.ToString(dateFormat);

                            transactionDetails.hoseNumber = transaction.PumpNumber.ToString();
                            transactionDetails.indexOfFuelingProcess = transaction.Guid.ToString();

                            string productCodeUpdated = Regex.Replace(transaction.ProductCode, @"\d+", me =>
                            {
                                return int.Parse(me.Value).ToString("000");
                            });
                            transactionDetails.goodsGroupCode = productCodeUpdated;
                            transactionDetails.amount = transaction.TotalAmount.ToString();
                            transactionDetails.quantity = transaction.TotalAmount != null && transaction.ProductUnitPrice != null && transaction.ProductUnitPrice != 0 ? ((transaction.TotalAmount.Value) / (transaction.ProductUnitPrice.Value)).ToString("#.##") : 0.ToString();

                            switch (transaction.ProductUnitMeasure)
                            {
                                case "LTR":
                                    transactionDetails.unitOfMeasure = "LT";
                                    break;
                                case "KGM":
                                    transactionDetails.unitOfMeasure = "KG";
                                    break;
                                case "EA":
                                    transactionDetails.unitOfMeasure = "PC";
                                    break;
                                default:
                                    transactionDetails.unitOfMeasure = transaction.ProductUnitMeasure;
                                    break;
                            }

                            transactionDetails.currency = transaction.Currency;
                            transactionDetails.unitPrice = transaction.ProductUnitPrice.ToString();

                            WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                            weatPumpModel.pumpNumber = transaction.PumpNumber.ToString();
                            weatPumpModel.pumpStatus = "PENDING-PAYMENT";
                            weatPumpModel.mode = "OUTDOOR";
                            weatPumpModel.TransactionDetails = transactionDetails;
                            pumpStatuses.Add(weatPumpModel);

                        }
                    }
                    else
                    {
                        WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                        weatPumpModel.pumpNumber = activeTransaction.PumpNumber.ToString();
                        weatPumpModel.pumpStatus = "BUSY";
                        weatPumpModel.mode = "OUTDOOR";
                        pumpStatuses.Add(weatPumpModel);
                    }

                    try
                    {
                        WEATDeviceStatusContent content = new WEATDeviceStatusContent();
                        content.PumpStatus = pumpStatuses;
                        responseDeviceStatus.Content = content;
                        string json = JsonConvert.SerializeObject(responseDeviceStatus);
                        String toSendJson = "{ \"MOBILE_PAYMENT_RESPONSE\": " + json + " }";

                        Log.Socket.Info("WEAT - Send the next DEVICE STATUS ON EVENT response: " + toSendJson);
                        SendJSONToWEAT(toSendJson);

                    }
                    catch (Exception ex)
                    {
                        Log.Socket.Error("WEAT - Exception at sending the Device Status: " + ex.Message);
                    }
                }
            }
            else
            {
                // No active row existed when the check started: the pump's stop marker is cleared
                // and the pump is reported as LOCKED.
                List<WEATDeviceStatusPumpStatus> pumpStatuses = new List<WEATDeviceStatusPumpStatus>();
                stopList.Remove(pumpNumber.ToString());
                WEATDeviceStatusPumpStatus weatPumpModel = new WEATDeviceStatusPumpStatus();
                weatPumpModel.pumpNumber = pumpNumber.ToString();
                weatPumpModel.pumpStatus = "LOCKED";
                weatPumpModel.mode = "OUTDOOR";
                pumpStatuses.Add(weatPumpModel);

                try
                {
                    WEATDeviceStatusContent content = new WEATDeviceStatusContent();
                    content.PumpStatus = pumpStatuses;
                    responseDeviceStatus.Content = content;
                    string json = JsonConvert.SerializeObject(responseDeviceStatus);
                    String toSendJson = "{ \"MOBILE_PAYMENT_RESPONSE\": " + json + " }";

                    Log.Socket.Info("WEAT - Send the next DEVICE STATUS ON EVENT response: " + toSendJson);
                    SendJSONToWEAT(toSendJson);

                }
                catch (Exception ex)
                {
                    Log.Socket.Error("Exception at sending the Device Status Busy: " + ex.Message);
                }
            }

        }

        /// <summary>
        /// Method to send the payment settlement. Sent when the transaction is saved in the DB with canceled/completed status. 
        /// Wait until the transaction is complete!
        /// </summary>
        /// <param name="transactionGuid"></param>
        /// <returns></returns>
        public async Task WEATPaymentSettlement(Guid transactionGuid)
        {
            // Sends PAYMENT-SETTLEMENT for one sale once it reaches SUCCEEDED. The callers in this
            // class start it without awaiting, so the wait below runs in the background while
            // other messages are handled.
            try
            { 
                MPPAEntities db = new MPPAEntities();
                // Both the transaction and its active row must exist before the wait begins; if
                // either is missing the error is logged and nothing is sent.
                var transaction = db.Transactions.Where(t => t.Guid == transactionGuid).FirstOrDefault();
                var activeTransaction = db.TransactionActiveStatus.Where(t => t.TransactionGuid == transactionGuid).FirstOrDefault();
                if (transaction == null || activeTransaction == null)
                {
                    Log.Socket.Error($"WEAT - The transaction with Guid {transactionGuid} was not found");
                }
                else
                if (transaction != null && activeTransaction != null)
                {
                    // The loop waits without holding the calling thread, checking every 2 s with a
                    // fresh context, for as long as the status is not SUCCEEDED. It stops without
                    // settling once the active row is gone or ABORTED. It uses a fresh context for
                    // the same reason as CheckTransactionStatus.
                    while (transaction.Status != "SUCCEEDED")
                    {
                        await Task.Delay(2000);
                        var db1 = new MPPAEntities();
                        activeTransaction = db1.TransactionActiveStatus.Where(t => t.TransactionGuid == transactionGuid).FirstOrDefault();
                        transaction = db1.Transactions.Where(t => t.Guid == transactionGuid).FirstOrDefault();
                        if (transaction.Status != "SUCCEEDED" && (activeTransaction == null || activeTransaction.Status == TransactionStatusEnum.ABORTED.ToString()))
                        {
                            Log.Socket.Error($"WEAT - The transaction with Guid {transactionGuid} ended without success, no settlement sent");
                            return;
                        }
                    }
                    // Reached only after the status is SUCCEEDED, either at the first read or
                    // during the wait.
                    WEATPaymentSettlementRequestModel paymentSettlement = new WEATPaymentSettlementRequestModel();
                    paymentSettlement.requestType = "PAYMENT-SETTLEMENT";
                    paymentSettlement.version = GeneralSettings.WEATVersion;
                    paymentSettlement.sender = GeneralSettings.WEATSender;
                    paymentSettlement.requestId = Guid.NewGuid().ToString();
                    // The host's session ID stored on the transaction ties the settlement to the
                    // reservation it answers.
                    paymentSettlement.sessionId = transaction.WEATSessionID;
                    DateTimeOffset currentDate = new DateTimeOffset(DateTime.UtcNow);
                    String dateFormat = GeneralSettings.WEATTimeFormat;
                    paymentSettlement.timeStamp = currentDate.ToString(dateFormat);
                    paymentSettlement.siteId = _cardAcceptorID;

                    WEATPaymentSettlementContentModel content = new WEATPaymentSettlementContentModel();
                    WEATPaymentSettlementCardValuesModel cardValues = new WEATPaymentSettlementCardValuesModel();
                    // Only the stored payment token is sent in CardValues.
                    cardValues.paymentToken = transaction.PaymentToken;
                    content.CardValues = cardValues;
                    WEATPaymentSettlementTotalAmountModel totalAmount = new WEATPaymentSettlementTotalAmountModel();
                    totalAmount.amount = transaction.TotalAmount.ToString();
                    totalAmount.currency = transaction.Currency;
                    // Boolean text from ToString, so the field holds "False".
                    totalAmount.fiscalReceipt = false.ToString();
                    content.TotalAmount = totalAmount;

                    // A sale item is added only for a positive amount; a zero or missing amount
                    // sends the totals without SaleItem.
                    if (transaction.TotalAmount > 0)
                    {
                        List<WEATPaymentSettlementSaleItemModel> siteItemList = new List<WEATPaymentSettlementSaleItemModel>();
                        WEATPaymentSettlementSaleItemModel siteItem = new WEATPaymentSettlementSaleItemModel();
                        string productCodeUpdated = Regex.Replace(transaction.ProductCode, @"\d+", me =>
                        {
                            return int.Parse(me.Value).ToString("000");
                        });
                        // The item ID is F followed by the padded code: product code "D5" gives
                        // goodsGroupCode "D005" and itemId "FD005".
                        siteItem.itemId = "F" + productCodeUpdated;
                        siteItem.pumpNumber = transaction.PumpNumber.ToString();
                        siteItem.indexOfFuelingProcess = transaction.Guid.ToString();
                        siteItem.goodsGroupCode = productCodeUpdated;
                        siteItem.amount = transaction.TotalAmount.ToString();
                        switch (transaction.ProductUnitMeasure)
                        {
                            case "LTR":
                                siteItem.unitOfMeasure = "LT";
                                break;
                            case "KGM":
                                siteItem.unitOfMeasure = "KG";
                                break;
                            case "EA":
                                siteItem.unitOfMeasure = "PC";
                                break;
                            default:
                                siteItem.unitOfMeasure = transaction.ProductUnitMeasure;
                                break;
                        }
                        siteItem.unitPrice = transaction.ProductUnitPrice.ToString();

                        siteItem.quantity = transaction.TotalAmount != null && transaction.ProductUnitPrice != null && transaction.ProductUnitPrice != 0 ? ((transaction.TotalAmount.Value) / (transaction.ProductUnitPrice.Value)).ToString("#.##") : 0.ToString();
                        siteItem.goodsGroupClearText = transaction.ProductName;

                        siteItemList.Add(siteItem);
                        // Along with attaching the item, the pump's stop marker is cleared, so a
                        // later poll for this pump is not ended by that STOP.
                        content.SaleItem = siteItemList;

                        //remvoe the pump number from stopList -
                        stopList.Remove(transaction.PumpNumber.ToString());
                    }

                    paymentSettlement.Content = content;

                    string json = JsonConvert.SerializeObject(paymentSettlement);
                    String toSendJson = "{ \"MOBILE_PAYMENT_REQUEST\": " + json + " }";

                    Log.Socket.Info("WEAT - Send the next Payment Settlement response: " + toSendJson);
                    SendJSONToWEAT(toSendJson);

                    // Recording the pump marks the sale as settled; STOP handling and
                    // CheckTransactionStatus start no further settlement for it until
                    // WEATReservePump clears the entry. A sale without a pump number records an
                    // empty string.
                    paymentSettlementList.Add(transaction.PumpNumber.HasValue ? transaction.PumpNumber.ToString() : "");
                }

            }
            catch (Exception ex)
            {
                Log.Socket.Error("WEAT - Error in Payment Settlement: " + ex.Message);
            }
            
        }

        /// <summary>
        /// Handles a RESERVE-PUMP request: reserves the pump, then authorizes the card, both
        /// through MPPAServices, and answers with SUCCESS and the pump FREE, or with FAILURE and an
        /// action code. Authorization runs only after a successful reservation.
        /// </summary>
        public async Task WEATReservePump(WEATReservePumpRequestModel reservePumpRequestModel)        
        {
            // A new reservation starts clean for this pump: any earlier STOP marker and settlement
            // mark are removed.
            stopList.Remove(reservePumpRequestModel.Content.unlockPumpNumber);
            paymentSettlementList.Remove(reservePumpRequestModel.Content.unlockPumpNumber);

            MPPAServices mppaServices = new MPPAServices();
            String cardAcceptorReserve = "";
            
            // The acceptor ID is mapped to one of two station codes, as elsewhere in this class.
            if(_cardAcceptorID == "0900999734")
            {
                cardAcceptorReserve = "526";
            }
            else
            {
                cardAcceptorReserve = "555";
            }
            WEATReservePumpResponseModel reservePumpResponseModel = new WEATReservePumpResponseModel();

            // The reservation call runs on a pool thread and this method blocks until it returns;
            // the pump number must parse as an integer.
            Task<ResponseStatus> reservePumpCall = Task.Run(() => mppaServices.WEATReservePump(cardAcceptorReserve, reservePumpRequestModel.sessionId, Int32.Parse(reservePumpRequestModel.Content.unlockPumpNumber), reservePumpRequestModel.Content.CardValues, "WEAT"));
            reservePumpCall.Wait();
            if (reservePumpCall.Result.Status == ResponseStatusEnum.success)
            {
                //Send the Authorize card request here
                Task<ResponseStatus> authorizeCardCall = Task.Run(() => mppaServices.WEATAuthorizCard(cardAcceptorReserve, Int32.Parse(reservePumpRequestModel.Content.unlockPumpNumber), reservePumpRequestModel.Content.CardValues, reservePumpRequestModel.Content.TotalAmount, reservePumpRequestModel.Content.GoodsGroupRestrictions, "WEAT"));
                authorizeCardCall.Wait();

                // The reply is positive only when both the reservation and the authorization
                // succeed.
                if (authorizeCardCall.Result.Status == ResponseStatusEnum.success)
                {
                    reservePumpResponseModel.requestType = "RESERVE-PUMP";
                    reservePumpResponseModel.version = GeneralSettings.WEATVersion;
                    reservePumpResponseModel.sender = GeneralSettings.WEATSender;
                    reservePumpResponseModel.requestId = reservePumpRequestModel.requestId;
                    reservePumpResponseModel.sessionId = reservePumpRequestModel.sessionId;
                    reservePumpResponseModel.siteId = reservePumpRequestModel.siteId;
                    reservePumpResponseModel.overallResult = "SUCCESS"; //default
                    reservePumpResponseModel.content = new WEATReservePumpResponseContentModel();
                    // On success the reply reports the reserved pump as FREE in OUTDOOR mode.
                    reservePumpResponseModel.content.PumpStatus = new List<WEATPumpStatusModel> { new WEATPumpStatusModel {
                        pumpNumber = reservePumpRequestModel.Content.unlockPumpNumber ,
                        pumpStatus = "FREE",
                        mode = "OUTDOOR"
                        }
                    };
                }
                else
                {
                    Int32 actionCode;
                    // The failure code from the service becomes the action code. A numeric code
                    // outside 390 to 999 is replaced by 909, so "120" gives 909 and "455" stays
                    // 455. A code that is not a number leaves actionCode at 0, since TryParse sets
                    // it to 0 on failure, and "0" is sent.
                    if (Int32.TryParse(authorizeCardCall.Result.Code, out actionCode))
                    {
                        if (actionCode < 390 || actionCode > 999)
                        {
                            Log.Socket.Info("WEAT - The actionCode received from Reserve PUMP is: " + actionCode);
                            actionCode = 909;
                        }
                    }

                    reservePumpResponseModel.requestType = "RESERVE-PUMP";
                    reservePumpResponseModel.version = GeneralSettings.WEATVersion;
                    reservePumpResponseModel.sender = GeneralSettings.WEATSender;
                    reservePumpResponseModel.requestId = reservePumpRequestModel.requestId;
                    reservePumpResponseModel.sessionId = reservePumpRequestModel.sessionId;
                    reservePumpResponseModel.siteId = reservePumpRequestModel.siteId;
                    reservePumpResponseModel.overallResult = "FAILURE"; //default
                    reservePumpResponseModel.actionCode = actionCode.ToString();

                }

            }
            else
            {
                Int32 actionCode;
                // Same action-code mapping as for a failed authorization, applied to the
                // reservation's code.
                if (Int32.TryParse(reservePumpCall.Result.Code, out actionCode))
                {
                    if (actionCode < 390 || actionCode > 999)
                    {
                        Log.Socket.Info("WEAT - The actionCode received from Reserve PUMP is: " + actionCode);
                        actionCode = 909;
                    }
                }
                reservePumpResponseModel.requestType = "RESERVE-PUMP";
                reservePumpResponseModel.version = GeneralSettings.WEATVersion;
                reservePumpResponseModel.sender = GeneralSettings.WEATSender;
                reservePumpResponseModel.requestId = reservePumpRequestModel.requestId;
                reservePumpResponseModel.sessionId = reservePumpRequestModel.sessionId;
                reservePumpResponseModel.siteId = reservePumpRequestModel.siteId;
                reservePumpResponseModel.overallResult = "FAILURE"; //default
                reservePumpResponseModel.actionCode = actionCode.ToString() as String;

            }
            // The reply goes out inside the MOBILE_PAYMENT_RESPONSE envelope whatever the outcome.
            string jsonModel = JsonConvert.SerializeObject(reservePumpResponseModel);
            String responseJSON = "{ \"MOBILE_PAYMENT_RESPONSE\": " + jsonModel + " }";
            SendJSONToWEAT(responseJSON);

            Log.Socket.Info("WEAT - Send the next JSON for RESERVE-PUMP response: " + responseJSON);
        }

        /// <summary>
        /// Method to send reconciliation when start the WEAT connection
        /// </summary>
        /// <returns></returns>
        public async Task WEATReconciliation()
        {
            // Sends RECONCILIATION with the sum of today's sales whose ExternalCustomer is WEAT at
            // the station. A sale counts only if it started and ended inside today's window, and
            // all terminals of the station are included, whether logged in or not.
            Log.Socket.Info("WEAT - Starting RECONCILIATION");

            WEATContentReconciliationRequestModel content = new WEATContentReconciliationRequestModel();
            WEATTotalAmountReconciliationModel totalAmount = new WEATTotalAmountReconciliationModel();

            DateTimeOffset currentDate = new DateTimeOffset(DateTime.UtcNow);
            String dateFormat = GeneralSettings.WEATTimeFormat;
            string cardId;

            if (_cardAcceptorID == "0900999734")
            {
                cardId = "526";
            }
            else
            {
                cardId = "555";
            }

            MPPAEntities db = new MPPAEntities();
            Station station = db.Stations.Where(s => s.CardAcceptorID == cardId).FirstOrDefault();
            if (station != null)
            {
                var terminals = db.Terminals.Where(t => t.StationGuid == station.Guid);
                if (terminals != null)
                {
                    // Bounds use local time from DateTime.Now: on the 5th the window runs from
                    // 00:00 on the 5th to 00:00 on the 6th.
                    DateTime currentDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                    DateTime nextDay = currentDay.AddDays(1);

                    decimal stationTransactionsAmount = 0.00M;
                    string transactionCurrency = string.Empty;
                    try
                    {
                        foreach (var terminal in terminals)
                        {
                            var transactions = db.Transactions.Where(t => t.TerminalGuid == terminal.Guid
                                                                  && t.ExternalCustomer == "WEAT"
                                                                  && t.StartDateTime >= currentDay
                                                                  && t.EndDateTime <= nextDay).ToList();
                            //Add the sum of transactions in order to get the final amount
                            if (transactions.Count > 0)
                            {
                                foreach (Transaction transaction in transactions)
                                {
                                    // A missing amount counts as zero.
                                    decimal transactionAmount = (decimal)(transaction.TotalAmount != null ? transaction.TotalAmount : 0.00M);
                                    stationTransactionsAmount = stationTransactionsAmount + transactionAmount;
                                }

                                // The currency is taken from the first sale of each terminal that
                                // had sales, so the last such terminal in iteration order decides;
                                // with no sales it stays empty.
                                transactionCurrency = transactions.ElementAt(0).Currency;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception while summing is logged and the request is still sent with
                        // the total reached so far.
                        Log.Socket.Info("WEAT - Reconciliation Exception " + ex);
                    }

                    // The total is formatted with "0.##": 125.50 becomes "125.5", and no sales
                    // gives "0".
                    WEATReconciliationRequestModel reconciliationModel = new WEATReconciliationRequestModel
                    {
                        requestType = "RECONCILIATION",
                        version = GeneralSettings.WEATVersion,
                        sender = GeneralSettings.WEATSender,
                        requestId = Guid.NewGuid().ToString(),
                        timeStamp = currentDate.ToString(dateFormat),
                        siteId = _cardAcceptorID,
                        Content = new WEATContentReconciliationRequestModel
                        {
                            TotalAmount = new WEATTotalAmountReconciliationModel
                            {
                                amount = stationTransactionsAmount.ToString("0.##"),
                                currency = transactionCurrency
                            }
                        }
                    };

                    string jsonModel = JsonConvert.SerializeObject(reconciliationModel);
                    String responseJSON = "{ \"MOBILE_PAYMENT_REQUEST\": " + jsonModel + " }";
                    SendJSONToWEAT(responseJSON);

                    Log.Socket.Info("WEAT - Send the next JSON for RECONCILIATION request: " + responseJSON);

                }
            }
        }

        /// <summary>
        /// Method to save in database new groupCode, after a site-information response is received
        /// </summary>
        /// <param name="response"></param>
        public void AddNewGroupCode(string response)
        {          
            // Parses a SITE-INFORMATION reply and stores a group code mapping for each supported
            // payment app not yet known, all in one SaveChanges. New rows are created disabled,
            // with Status false, and with GroupCode and ThirdParty set to WEAT.
            try
            {
                // Identifiers added in this call. Rows added but not yet saved are not found by
                // the database query below, so this list keeps one reply from adding the same
                // wallet twice.
                List<string> savedWallets = new List<string>();
                MPPAEntities db = new MPPAEntities();

                response = WEATResponseMessageAdaption(response);
                // The reply is flattened and every "}}" reduced to "}" before deserialization.
                response = response.Replace("}}", "}");
                Console.WriteLine(response);
                var siteInfoResponseModel = JsonConvert.DeserializeObject<WEATSiteInformationResponseModel>(response);

                // A reply without Content adds nothing and saves nothing.
                if (siteInfoResponseModel != null && siteInfoResponseModel.Content != null)
                {
                    foreach (WEATSiteInformationSupportdPaymentsAppResponseModel wallet in siteInfoResponseModel.Content.SupportedPaymentApps)
                    {
                        // Existing mappings are matched on payment method ignoring case, while the
                        // in-call duplicate check below compares identifiers exactly.
                        var groupCodeMapping = db.GroupCodeMappings.Where(g => g.PaymentMethod.ToLower() == wallet.walletIdentifier.ToLower()).FirstOrDefault();

                        if (groupCodeMapping == null)
                        {
                            if (!savedWallets.Contains(wallet.walletIdentifier))
                            {
                                GroupCodeMapping group = new GroupCodeMapping();
                                group.Guid = Guid.NewGuid();
                                group.PaymentMethod = wallet.walletIdentifier;
                                group.GroupCode = "WEAT";
                                group.Description = wallet.walletName;
                                group.ThirdParty = "WEAT";
                                group.Status = false;
                                db.GroupCodeMappings.Add(group);
                                savedWallets.Add(wallet.walletIdentifier);
                            }
                        }
                    }
                    // One save for all new rows; if it throws, none of them is stored and the
                    // generic error below is logged.
                    db.SaveChanges();
                }
            }
            catch (Exception)
            {
                Log.Socket.Error("WEAT - Error at adding the group code mapping");
            }
        }
    }
}
