/*
 * Holds per-connection read state for a socket: the socket, a receive buffer, a text accumulator,
 * the decoded message, its expected length, bytes read so far, and a timestamp taken at creation.
 */
using System;
using System.Net.Sockets;
using System.Text;

namespace com.selvenex.services.mppa.core.SocketServer
{
    public class OperationObject
    {
        private Socket _socket = null;
        private byte[] _buffer = new byte[] { };
        /// <summary>
        /// Set once at construction in local time; Clean leaves it unchanged.
        /// </summary>
        private string _debugTimestamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
        private StringBuilder _stringBuilder = new StringBuilder();
        private string _message;
        private Int32 _messageLength = 0;
        private Int32 _bytesRead = 0;

        public OperationObject(Socket socket)
        {
            _socket = socket;
        }

        /// <summary>
        /// Resets the read state for the next message but keeps the socket; Buffer becomes null, so
        /// it must be assigned again before the next receive.
        /// </summary>
        public void Clean() {
            _buffer = null;
            // StringBuilder here is the property, so this empties the existing builder and keeps
            // the same instance.
            _stringBuilder = StringBuilder.Clear();
            _message = String.Empty;
            _messageLength = 0;
            _bytesRead = 0;
        }

        public Socket Socket
        {
            get { return _socket; }
            set { _socket = value; }
        }

        public byte[] Buffer
        {
            get { return _buffer; }
            set { _buffer = value; }
        }

        public String DebugTimestamp
        {
            get { return _debugTimestamp; }
            set { _debugTimestamp = value; }
        }

        public StringBuilder StringBuilder
        {
            get { return _stringBuilder; }
            set { _stringBuilder = value; }
        }

        public String Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public Int32 MessageLength
        {
            get { return _messageLength; }
            set { _messageLength = value; }
        }

        public Int32 BytesRead
        {
            get { return _bytesRead; }
            set { _bytesRead = value; }
        }
    }
}
