/*
 * Runs the receive side of a TLS socket server that exchanges UTF-8 XML messages. Each message is
 * framed as a 4-byte length header followed by that many payload bytes. ReadMessageSSL assembles
 * one message from the SslStream, and HandleNewMessageSSL picks a handler by the XML root element
 * name. The handler validates and deserializes the message and acts on it, and its serialized
 * response is written back through SendMessageSSL with the same framing. On a read failure the
 * site is logged off through the SSL site pool, and a RemoteHostDisconnectedException or
 * ReadingAsyncException is raised, which ends the client loop. Plain-socket variants and the
 * SocketAsyncExtensions task wrappers use the same framing without TLS.
 */
using com.selvenex.services.mppa.core.Assets;
using com.selvenex.services.mppa.core.SocketServer.CustomExceptions;
using com.selvenex.services.mppa.core.SocketServer.MessageTypes;
using com.selvenex.services.mppa.core.SocketServer.MessageTypes.CardServiceMessages;
using com.selvenex.services.mppa.core.SocketServer.MessageTypes.DeviceMessages;
using com.selvenex.services.mppa.core.SocketServer.MessageTypes.ServiceMessages;
using com.selvenex.services.mppa.core.SocketServer.MessageTypes.UnsolicitedMessages;
using com.selvenex.services.mppa.core.SocketServer.SmaPool;
using com.selvenex.services.mppa.core.Assets.ActiveMQ;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

using com.selvenex.services.mppa.core.Sockets;
using com.selvenex.services.mppa.core.Sockets.MessageTypes.CommonMessages;
using com.selvenex.services.mppa.core.SocketServer.Helpers;
using com.selvenex.services.mppa.core.Assets.WEAT;
using System.Xml.Linq;

namespace com.selvenex.services.mppa.core.SocketServer
{
    /// <summary>
    /// Supplies the SSL per-client loop for ServerAsync; all framing, dispatch and reply writing
    /// for a connection happen in this class.
    /// </summary>
    public class ServerListenerAsync : ServerAsync   //start socket server listner
    {
        /// <summary>
        /// Largest buffer used for one receive. For example, a 20,000-byte payload takes at least
        /// three reads here: 8192, 8192 and 3616 bytes.
        /// </summary>
        private const int ReadChunkSize = 8192;

        /// <summary>
        /// Messages on one connection are processed strictly one after another, because
        /// HandleNewMessageSSL runs synchronously before the next read starts.
        /// </summary>
        protected override async Task ListeningForMessagesSSL(TcpClient client, SslStream ssl)
        {
            while (true)
            {
                if (client.Client.Connected)
                {
                    try
                    {
                        string message = await ReadMessageSSL(client.Client, ssl);
                        HandleNewMessageSSL(client.Client, ssl, message);
                    }
                    catch (RemoteHostDisconnectedException ex)
                    {
                        // Both exception types are thrown only after the reader has already called
                        // Logoff, so all that is left here is to log and leave the loop.
                        Log.Socket.Debug(ex);
                        break;
                    }
                    catch (ReadingAsyncException ex)
                    {
                        Log.Socket.Debug(ex);
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure, such as a header shorter than 4 bytes, is logged and
                        // the loop goes back to reading.
                        Log.Socket.Debug("Error when receiving all data: " + ex);
                    }
                }
                else
                {
                    Log.Socket.Debug("Socket client not connected.");
                    break;
                }      
            }
        }

        /// <summary>
        /// Nothing escapes this method: every exception, including the one for an unrecognised root
        /// element, ends in the outer catch and is only logged, and no reply is sent.
        /// </summary>
        private void HandleNewMessageSSL(Socket socket, SslStream ssl, string xmlMessage)
        {
            try
            {
                XElement rootElement = XElement.Parse(xmlMessage);
                string xmlRootName = rootElement.Name.LocalName;

                // Matches the root element's local name, ignoring any XML namespace, against the
                // simple class names. For example, <DeviceRequest> selects typeof(DeviceRequest),
                // and an unknown name leaves objectType null.
                Type objectType = new[] { typeof(ServiceRequest), typeof(DeviceRequest), typeof(CardServiceRequest), typeof(UnsolicitedResponse), typeof(ServiceResponse) }.FirstOrDefault(t => t.Name == xmlRootName);

                OperationObject operationObject = new OperationObject(socket);

                if (objectType == typeof(ServiceRequest))
                {
                    // If validation fails, the method returns without sending any reply to the
                    // client.
                    if (!ServiceMessageHandler.XMLValidation(xmlMessage))
                    {
                        Log.Socket.Error("Request xml not valid");
                        return;
                    }

                    ServiceRequest serviceRequest = null;
                    try
                    {
                        serviceRequest = XmlTools.DeserializeToObject<ServiceRequest>(xmlMessage);
                    }
                    catch (Exception ex)
                    {
                        Log.Socket.Debug(string.Format("Deserialization failed: {0}", ex));

                        //send an error response back to the client
                        ServiceResponse errorServiceResponse = ServiceMessageHandler.CreateDeserializationErrorResponse(xmlMessage);
                        string errorMessageServiceResponseAsXML = XmlTools.SerializeToXML(errorServiceResponse);

                        this.SendMessageSSL(ssl, errorMessageServiceResponseAsXML, false);

                        return;
                    }


                    // The factory returns a handler matched to the request's subtype, and that
                    // handler carries the deserialized request.
                    ServiceMessageHandler serviceMessageHandler = MessageTypeHandler.GetServiceRequestSubtype(serviceRequest);
                    if (serviceMessageHandler.ServiceRequest.RequestType == ServiceRequestType.Login)
                    {
                        Log.Socket.Debug("Message read: " + xmlMessage);
                    }

                    TLSCertificateHelper tlsCertHelper = new TLSCertificateHelper();
                    // Besides the socket and the stream, service handlers also get a thumbprint
                    // that TLSCertificateHelper computes from the certificate the client presented
                    // during the TLS handshake.
                    serviceMessageHandler.HandleRequestOperation(operationObject.Socket, ssl, tlsCertHelper.CalculateCertificateThumbprint(new X509Certificate2(ssl.RemoteCertificate)));

                    // The response is built only after HandleRequestOperation has run, so it
                    // reflects what the handler did.
                    ServiceResponse serviceResponse = serviceMessageHandler.CreateResponse();

                    string messageResponseAsXML = XmlTools.SerializeToXML(serviceResponse);

                    // The reply write is started before the WEAT follow-up steps below.
                    SendMessageSSL(ssl, messageResponseAsXML, false);
                    if (serviceResponse.RequestType == ServiceRequestType.SiteInformation)
                    {
                        Console.WriteLine("in site info");
                        // Only card acceptor IDs "526" and "555" map to a pool key. Any other ID
                        // leaves the key empty.
                        string buyerAgencyAndChain = "";
                        if (serviceResponse.CardAcceptorID == "526")
                        {
                            buyerAgencyAndChain = "0900999734";
                        } else if(serviceResponse.CardAcceptorID == "555")
                        {
                            buyerAgencyAndChain = "0900999731";
                        }
                        // WEATSiteInformation is called only when the pool returns a socket for
                        // the mapped key.
                        WEATWebSocket weatWebSocket = WEATWebSocketPool.Get(buyerAgencyAndChain);
                        if (weatWebSocket != null)
                        {
                            // The returned task is started but not awaited, so this method
                            // continues at once.
                            weatWebSocket.WEATSiteInformation().ConfigureAwait(false);
                        }
                    }

                    if (serviceResponse.RequestType == ServiceRequestType.Logoff)
                    {
                        // Passes the response's CardAcceptorID and WorkstationID to
                        // DisconnectTerminal before the WEAT logoff.
                        DisconnectTerminal disconnectTerminal = new DisconnectTerminal(serviceResponse.CardAcceptorID, serviceResponse.WorkstationID);                        
                        disconnectTerminal.LogoffTerminal();

                        string buyerAgencyAndChain = "";
                        if (serviceResponse.CardAcceptorID == "526")
                        {
                            buyerAgencyAndChain = "0900999734";
                        } else if(serviceResponse.CardAcceptorID == "555")
                        {
                            buyerAgencyAndChain = "0900999731";
                        }
                        WEATWebSocket weatWebSocket = WEATWebSocketPool.Get(buyerAgencyAndChain);
                        if (weatWebSocket!= null)
                        {
                            // This catch covers only exceptions thrown before WEATLogOff hands
                            // back its task.
                            try
                            {
                                weatWebSocket.WEATLogOff().ConfigureAwait(false);
                            }
                            catch (Exception ex)
                            {
                                Log.Socket.Error("WEAT Exception at LogOff: " + ex);
                            }
                        }
                    }
         
                    // A new WEAT connection is opened only after a successful login, only when the
                    // ID mapped to a non-empty key, and only when the pool has no socket for that
                    // key yet.
                    if (serviceResponse.RequestType == ServiceRequestType.Login && serviceResponse.OverallResult == RequestResultType.Success)
                    {
                        string buyerAgencyAndChain = "";
                        if (serviceResponse.CardAcceptorID == "526")
                        {
                            buyerAgencyAndChain = "0900999734";
                        } else if(serviceResponse.CardAcceptorID == "555")
                        {
                            buyerAgencyAndChain = "0900999731";
                        }

                        WEATWebSocket weatWebSocket = WEATWebSocketPool.Get(buyerAgencyAndChain);
                        if (weatWebSocket == null && !string.IsNullOrEmpty(buyerAgencyAndChain))
                        {
                            try
                            {
                                weatWebSocket = new WEATWebSocket();
                                // The new socket is tagged with the mapped key before Connect is
                                // started. Connect is not awaited.
                                weatWebSocket.CardAcceptorID = buyerAgencyAndChain;
                                weatWebSocket.Connect().ConfigureAwait(false);
                            }
                            catch (Exception ex)
                            {
                                Log.Socket.Error("WEAT - Exception at Connect: " + ex);
                            }
                        }


                        Console.WriteLine("After cofigure await false");
                    }
                }
                else if (objectType == typeof(DeviceRequest))
                {
                    // Device requests go through the same steps as service requests: validate,
                    // deserialize with an error reply on failure, handle, then respond.
                    if (!DeviceMessageHandler.XMLValidation(xmlMessage))
                    {
                        Log.Socket.Error("Request xml not valid");
                        return;
                    }
                    DeviceRequest deviceRequest = null;
                    try
                    {
                        deviceRequest = XmlTools.DeserializeToObject<DeviceRequest>(xmlMessage);
                    }catch(Exception ex)
                    {
                        Log.Socket.Debug(string.Format("Deserialization failed: {0}", ex));

                        //send an error response back to the client
                        DeviceResponse errorDeviceResponse = DeviceMessageHandler.CreateDeserializationErrorResponse(xmlMessage);
                        string errorMessageDeviceResponseAsXML = XmlTools.SerializeToXML(errorDeviceResponse);

                        this.SendMessageSSL(ssl, errorMessageDeviceResponseAsXML, false);
                        
                        return;
                    }

                    DeviceMessageHandler deviceRequestHandler = MessageTypeHandler.GetDeviceRequestSubtype(deviceRequest);
                    // Event requests are not logged in full. Every other device request type is.
                    if (deviceRequestHandler.DeviceRequest.RequestType != DeviceRequestType.Event)
                    {
                        Log.Socket.Debug("Message read: " + xmlMessage);
                    }

                    // Device handlers get only the socket, with no TLS stream or certificate
                    // thumbprint.
                    deviceRequestHandler.HandleRequestOperation(operationObject.Socket);

                    DeviceResponse deviceResponse = deviceRequestHandler.CreateResponse();
                    string messageResponseAsXML = XmlTools.SerializeToXML(deviceResponse);
                    SendMessageSSL(ssl, messageResponseAsXML, false);                    
                }
                else if (objectType == typeof(CardServiceRequest))
                {
                    // Card service messages are logged in full before validation, whatever their
                    // request type.
                    Log.Socket.Debug("Message read: " + xmlMessage);
                    if (!CardServiceMessageHandler.XMLValidation(xmlMessage))
                    {
                        Log.Socket.Error("Request xml not valid");
                        return;
                    }
                    
                    CardServiceRequest cardServiceRequest = null;
                    try
                    {
                        cardServiceRequest = XmlTools.DeserializeToObject<CardServiceRequest>(xmlMessage);
                    }
                    catch(Exception ex)
                    {
                        Log.Socket.Debug(string.Format("Deserialization failed: {0}", ex));

                        //send an error response back to the client
                        CardServiceResponse errorCardServiceResponse = CardServiceMessageHandler.CreateDeserializationErrorResponse(xmlMessage);
                        string errorMessageCardServiceResponseAsXML = XmlTools.SerializeToXML(errorCardServiceResponse);

                        Log.Socket.Debug("Sending message to client. \n" + errorMessageCardServiceResponseAsXML);

                        this.SendMessageSSL(ssl, errorMessageCardServiceResponseAsXML, false);

                        return; 
                    }

                    CardServiceMessageHandler cardServiceMessageHandler = MessageTypeHandler.GetCardServiceRequestSubtype(cardServiceRequest);

                    cardServiceMessageHandler.HandleRequestOperation(operationObject.Socket);
                    // For CardTransaction, CreateResponse may return null, and then nothing is
                    // sent. Every other request type always serializes and sends a response.
                    if (cardServiceMessageHandler.CardServiceRequest.RequestType == CardRequestType.CardTransaction)
                    {
                        CardServiceResponse cardServiceResponse = cardServiceMessageHandler.CreateResponse();
                        if (cardServiceResponse != null)
                        {
                            string messageResponseAsXML = XmlTools.SerializeToXML(cardServiceResponse);
                            Log.Socket.Debug("Sending message to client. \n" + messageResponseAsXML);
                            SendMessageSSL(ssl, messageResponseAsXML, false);
                        }
                    }
                    else
                    {
                        CardServiceResponse cardServiceResponse = cardServiceMessageHandler.CreateResponse();
                        string messageResponseAsXML = XmlTools.SerializeToXML(cardServiceResponse);
                        Log.Socket.Debug("Sending message to client. \n" + messageResponseAsXML);
                        SendMessageSSL(ssl, messageResponseAsXML, false);
                    }

                }
                else if (objectType == typeof(UnsolicitedResponse))
                {
                    // Unsolicited responses are validated and deserialized like requests, but a
                    // failure sends nothing back.
                    Log.Socket.Debug("Message read: " + xmlMessage);
                    if (!UnsolicitedMessageHandler.XMLValidation(xmlMessage))
                    {
                        Log.Socket.Error("Response xml not valid");
                        return;
                    }
                    UnsolicitedResponse unsolicitedResponse = null;
                    try
                    {
                        unsolicitedResponse = XmlTools.DeserializeToObject<UnsolicitedResponse>(xmlMessage);
                    }
                    catch (Exception ex)
                    {
                        Log.Socket.Debug(string.Format("Deserialization failed: {0}", ex));
                        return;
                    }

                    UnsolicitedMessageHandler unsolicitedResponseHandler = MessageTypeHandler.GetUnsolicitedResponseSubtype(unsolicitedResponse);
                    // The handler receives the raw socket, and no reply is written for this
                    // message type.
                    unsolicitedResponseHandler.HandleResponseOperation(socket);

                }
                else if (objectType == typeof(ServiceResponse))
                {
                    //nothing to do, already sent
                }
                else
                {
                    // Reached when the root name matched none of the five types. Whatever is
                    // thrown here is logged by the catch below.
                    throw new Exception("There is no class that handles the type: " + objectType.Name);
                }
            }
            catch (Exception ex)
            {
                Log.Socket.Debug(ex);
            }
        }

        /// <summary>
        /// Looks up the site registered for this socket in the SSL pool. An unknown socket is a
        /// no-op. Both read paths call this on every failure, including the plain-socket reader.
        /// </summary>
        public void Logoff(Socket socket)
        {
            SiteMobileApplicationSSL site = SiteMobileApplicationPoolSSL.Get(socket);
            if (site == null)
            {
                return;
            }
            site.Logoff();
        }

        /// <summary>
        /// Plain-socket reader using the same framing as ReadMessageSSL. The header is taken from a
        /// single receive, so a receive that returns only 1 to 3 bytes fails with a generic
        /// exception.
        /// </summary>
        public async Task<string> ReadMessage(Socket socket)
        {
            byte[] header = new byte[4];            
            int totalBytesRead = 0;

            try
            {                
                totalBytesRead = await socket.ReadAsync(header);
            }
            catch(Exception ex)
            {
                Logoff(socket);
                throw new ReadingAsyncException("Error reading from socket: " + ex);                
            }

            // A zero-byte receive means the peer closed the connection.
            if (totalBytesRead == 0)
            {                
                Logoff(socket);
                throw new RemoteHostDisconnectedException("Remote host disconnected");
            }else if (totalBytesRead != 4)
            {
                throw new Exception("Failed to receive the header.");
            }

            // SendMessage passes the length bytes through this same call, so a prefix written by
            // SendMessage decodes back to the original length here.
            XmlTools.ConvertToHostOrder(header);

            int contentLength = BitConverter.ToInt32(header, 0);            
            // The chunk is never larger than the message. When contentLength is 0, the chunk is
            // empty and the loop is skipped, so the result is an empty string.
            byte[] chunk = new byte[Math.Min(contentLength, ReadChunkSize)];
            byte[] message;

            try
            {
                using (MemoryStream received = new MemoryStream())
                {
                    totalBytesRead = 0;
                    // Each receive asks only for the bytes still missing, so it never consumes the
                    // start of the next message. For example, with contentLength 10,000 the
                    // requests are 8192 and then at most 1808 bytes.
                    while (totalBytesRead < contentLength)
                    {
                        int bytesRead = await Task.Factory.FromAsync<int>(
                            (asyncCallback, state) => socket.BeginReceive(chunk, 0, Math.Min(chunk.Length, contentLength - totalBytesRead), SocketFlags.None, asyncCallback, state),
                            (asyncResult) => socket.EndReceive(asyncResult),
                            null);

                        if (bytesRead == 0)
                        {
                            Logoff(socket);
                            throw new RemoteHostDisconnectedException("Remote host disconnected");
                        }

                        received.Write(chunk, 0, bytesRead);

                        totalBytesRead += bytesRead;
                    }

                    message = received.ToArray();
                }

            }catch (Exception ex)
            {
                // This catch also wraps the RemoteHostDisconnectedException thrown inside the
                // loop, so the caller sees a ReadingAsyncException in both cases.
                Logoff(socket);
                throw new ReadingAsyncException("Error reading from socket: " + ex);
            }

            return Encoding.UTF8.GetString(message, 0, message.Length);
        }

        public async Task<string> ReadMessageSSL(Socket socket, SslStream ssl)
        {
            byte[] header = new byte[4];

            int totalBytesRead = 0;
            try
            {
                // If the stream cannot be read, totalBytesRead stays 0, and the code below treats
                // this as a disconnect.
                if (ssl.CanRead)
                {
                    totalBytesRead = await ssl.ReadSSLAsync(header);
                }
                else
                {
                    Log.Socket.Debug("You cannot read data from client");
                }
            }
            catch (Exception ex)
            {
                Logoff(socket);
                throw new ReadingAsyncException("Error reading from socket: " + ex);
            }

            if (totalBytesRead == 0)
            {
                Logoff(socket);
                throw new RemoteHostDisconnectedException("Remote host disconnected");
            }
            else if (totalBytesRead != 4)
            {
                throw new Exception("Failed to receive the header.");

            }

            XmlTools.ConvertToHostOrder(header);

            int contentLength = BitConverter.ToInt32(header, 0);
            // Checks the decoded length before any buffer is allocated, so a header that decodes
            // to, say, -1 logs the site off and is rejected.
            if (contentLength < 0)
            {
                Logoff(socket);
                throw new ReadingAsyncException("Invalid message length: " + contentLength);
            }
            byte[] chunk = new byte[Math.Min(contentLength, ReadChunkSize)];
            byte[] message;

            try
            {
                using (MemoryStream received = new MemoryStream())
                {
                totalBytesRead = 0;
                while (totalBytesRead < contentLength)
                {
                    if (ssl.CanRead)
                    {
                        // Reads at most the remaining byte count, so a message is never read past
                        // its own end on the shared stream.
                        int bytesRead = await ssl.ReadAsync(chunk, 0, Math.Min(chunk.Length, contentLength - totalBytesRead));

                        
                        /*You have to make sure that the entire buffer is read in. If 4 bytes were expected but only 1 was read in, then the next time you try to read from the client, 

                        you would read in the wrong 4 bytes. You can do this by checking the return value of the ssl.Read method. If it returns a 0 then that means the user has disconnected,
                        and if if return a value other than the length of the buffer that was filled with the data read in from the client, then you will have to read from the client

                        again.*/ 

                        if (bytesRead == 0)
                        {
                            Logoff(socket);
                            throw new RemoteHostDisconnectedException("Remote host disconnected");
                        }

                        received.Write(chunk, 0, bytesRead);

                        totalBytesRead += bytesRead;
                    }
                    else
                    {
                        Log.Socket.Debug("You cannot read data from client");
                    }
                }

                message = received.ToArray();
                }

            }
            catch (Exception ex)
            {
                // As in ReadMessage, a disconnect inside the loop reaches the caller wrapped as a
                // ReadingAsyncException.
                Logoff(socket);
                throw new ReadingAsyncException("Error reading from socket: " + ex);
            }

            return Encoding.UTF8.GetString(message, 0, message.Length);
        }

        /// <summary>
        /// Synchronous framed send over a plain socket. The whole frame is sent in one Send call,
        /// and a short count is only logged.
        /// </summary>
        public void SendMessage(System.Net.Sockets.Socket socket, string messageAsXML) //for non MA 
        {
            byte[] messageBytesArray = Encoding.UTF8.GetBytes(messageAsXML);
            // The prefix counts UTF-8 bytes, not characters. BitConverter gives machine byte
            // order, which is then passed through ConvertToHostOrder, as the readers expect.
            byte[] messageLengthBytesArray = BitConverter.GetBytes(messageBytesArray.Length);

            XmlTools.ConvertToHostOrder(messageLengthBytesArray);

            // For example, "<a/>" is 4 UTF-8 bytes, so the frame is 8 bytes: the 4-byte prefix
            // followed by the payload.
            byte[] bytesArrayToSend = messageLengthBytesArray.Concat(messageBytesArray).ToArray();
            int bytesSent = socket.Send(bytesArrayToSend, SocketFlags.None);
            if (bytesSent != bytesArrayToSend.Length)
            {
                Log.Socket.Error("Failed to send the message to the client. Not all bytes sent.");
            }
            else
            {
                Log.Socket.Debug("The message was sent to the client.");
            }
        }

        /// <summary>
        /// Framing matches SendMessage. isMobileAuth only selects which configured timeout is used.
        /// </summary>
        public async Task SendMessageSSL(SslStream socket, string messageAsXML, bool isMobileAuth)
        {
            byte[] messageBytesArray = Encoding.UTF8.GetBytes(messageAsXML);
            byte[] messageLengthBytesArray = BitConverter.GetBytes(messageBytesArray.Length);

            XmlTools.ConvertToHostOrder(messageLengthBytesArray);

            byte[] bytesArrayToSend = messageLengthBytesArray.Concat(messageBytesArray).ToArray();

            if (isMobileAuth)
            {
                if (socket.CanWrite)
                {
                    // WhenAny finishes when either the write completes or the delay elapses,
                    // whichever comes first. The write is not cancelled when the delay wins.
                    await Task.WhenAny(
                         socket.WriteAsync(bytesArrayToSend, 0, bytesArrayToSend.Length),
                         Task.Delay(TimeSpan.FromSeconds(GeneralSettings.MobileAuthToOPTTimeoutInSeconds))
                         );
                }
                else
                {
                    Log.Socket.Debug("You cannot write data to client");
                }
            }
            else
            {
                if (socket.CanWrite)
                {
                    await Task.WhenAny(
                        socket.WriteAsync(bytesArrayToSend, 0, bytesArrayToSend.Length),
                        Task.Delay(TimeSpan.FromSeconds(GeneralSettings.RequestToOPTTimeoutInSeconds))
                        );
                }
                else
                {
                    Log.Socket.Debug("You cannot write data to client");
                }
            }
        }
        
        /// <summary>
        /// Callback for Begin/EndReceive. While MessageLength is 0, the buffer is taken as the
        /// header: it is reversed on little-endian machines, so the prefix is read as big-endian
        /// (00 00 01 2C gives 300), and it is replaced by a buffer of that length. Later calls
        /// append the decoded bytes. A zero-byte receive or a full count completes the message.
        /// This callback never starts another receive.
        /// </summary>
        public void ReadCallback(IAsyncResult ar)
        {
            OperationObject operationObject = (OperationObject)ar.AsyncState;
            try
            {

                int bytesRead = operationObject.Socket.EndReceive(ar);
                bool readingCompleted = false;

                if (bytesRead > 0)
                {
                    if (operationObject.MessageLength == 0)
                    {
                        if (BitConverter.IsLittleEndian)
                            Array.Reverse(operationObject.Buffer);

                        operationObject.MessageLength = BitConverter.ToInt32(operationObject.Buffer, 0);
                        operationObject.Buffer = new byte[operationObject.MessageLength];
                    }
                    else
                    {
                        // BytesRead counts payload bytes only, because the header pass returns
                        // before this branch.
                        operationObject.BytesRead += bytesRead;
                        operationObject.StringBuilder.Append(Encoding.UTF8.GetString(operationObject.Buffer, 0, bytesRead)); //taking object bytes return as string for final message

                        if (operationObject.BytesRead == operationObject.MessageLength)
                            readingCompleted = true;
                    }
                }
                else
                    readingCompleted = true;

                if (readingCompleted)
                {
                    operationObject.Message = operationObject.StringBuilder.ToString();

                    Log.Socket.Debug("Reading completed (" + operationObject.Socket.RemoteEndPoint.ToString() + ")");
                    Console.WriteLine("Message: " + operationObject.Message);
                }
            }
            catch (Exception ex)
            {
                Log.Socket.Debug("Error when reading from clinet: " + ex.ToString());
            }
        }

        public void SendCallback(IAsyncResult ar) //not implemented yet
        {
            OperationObject operationObject = (OperationObject)ar.AsyncState;
        }

        /// <summary>
        /// Sends through SendMessage's plain-socket framing. The OperationObject only wraps the
        /// socket.
        /// </summary>
        public void SendRequestToSMA(Socket socket, string messageRespose) //send response to SMA
        {
            OperationObject operationObject = new OperationObject(socket);
            SendMessage(operationObject.Socket, messageRespose);
        }

        /// <summary>
        /// Blocking read of one framed message into operationObject. The header and the body are
        /// each read in full through ReadBytes, and Buffer, MessageLength and Message are left set
        /// on the object.
        /// </summary>
        public void ReadMessage(OperationObject operationObject)
        {
            //read first 4 bytes which is defines the size of the message
            operationObject.Buffer = ReadBytes(4, operationObject);
            XmlTools.ConvertToHostOrder(operationObject.Buffer);
            operationObject.MessageLength = BitConverter.ToInt32(operationObject.Buffer, 0);
            operationObject.Buffer = ReadBytes(operationObject.MessageLength, operationObject);
            operationObject.Message = Encoding.UTF8.GetString(operationObject.Buffer);
        }

        /// <summary>
        /// Keeps receiving until exactly size bytes have arrived, asking each time only for what is
        /// still missing. A zero-byte receive raises an exception that names the remote endpoint.
        /// </summary>
        private byte[] ReadBytes(int size, OperationObject operationObject)
        {
            byte[] chunk = new byte[Math.Min(size, ReadChunkSize)];
            int offset = 0;

            using (MemoryStream received = new MemoryStream())
            {
                do
                {
                    int read = operationObject.Socket.Receive(chunk, 0, Math.Min(chunk.Length, size - offset), SocketFlags.None);
                    if (read == 0)
                    {
                        EndPoint remoteEP = operationObject.Socket.RemoteEndPoint;
                        throw new Exception(string.Format("The remote host {0} has shut down.", remoteEP));
                    }

                    received.Write(chunk, 0, read);
                    offset += read;
                } while (offset != size);

                return received.ToArray();
            }
        }
    }

    /// <summary>
    /// Turns the Begin/End socket calls into tasks with Task.Factory.FromAsync. The SslStream
    /// versions pass straight through to the stream's own task methods.
    /// </summary>
    public static class SocketAsyncExtensions
    {
        /// <summary>
        /// The task's result is the number of bytes received, which may be fewer than
        /// result.Length.
        /// </summary>
        public static Task<int> ReadAsync(this Socket socket, byte[] result)
        {
            return Task.Factory.FromAsync<int>(
                (asyncCallback, state) => socket.BeginReceive(result, 0, result.Length, SocketFlags.None, asyncCallback, state),
                (asyncResult) => socket.EndReceive(asyncResult),
                null);
        }

        public static Task<int> SendAsync(this Socket socket, byte[] result)
        {
            return Task.Factory.FromAsync<int>(
                (asyncCallback, state) => socket.BeginSend(result, 0, result.Length, SocketFlags.None, asyncCallback, state),
                (asyncResult) => socket.EndSend(asyncResult),
                null);
        }

        //SSLStream async methods
        public static Task<int> ReadSSLAsync(this SslStream socket, byte[] result)
        {
            return socket.ReadAsync(result, 0, result.Length);
        }

        public static Task SendSSLAsync(this SslStream socket, byte[] result)
        {
            return socket.WriteAsync(result, 0, result.Length);
        }
    }
}
