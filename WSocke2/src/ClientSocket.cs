/*
 * A blocking TCP client over IPv4 that connects, sends messages framed as a 14-byte serialized
 * MessageHeader plus a body, and reads replies framed as a 4-byte length prefix plus a body.
 * Replies can be read with RecevieData, which blocks until one whole reply is in. They can also
 * come through the ReceiveAsync/ProcessReceive loop, which hands each raw chunk to
 * ProcessReceiveCallBack and re-arms until the peer closes or an error occurs. Connection reports
 * failures through MsCallBack.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace WSocke2
{
    public class ClientSocket :InterFaceClientSocket
    {
        private Socket _client { get; set; }
        /// <summary>
        /// ConnStatu becomes AlreadConnection only after a successful Connect, and CloseClient
        /// sends its close notice only in that state.
        /// </summary>
        private SocketStatu ConnStatu { get; set; }
        /// <summary>
        /// 是否开启异步接收
        /// </summary>
        private SocketStatu RecevieAsyncStatu { get; set; }
        public Action<string> MsCallBack { get; set; }
        public Action<Socket, SocketAsyncEventArgs> ProcessReceiveCallBack { get; set; }
        /// <summary>
        /// The event args that ReceiveAsync builds when given null receive into this buffer. Each
        /// completed receive overwrites it, so ProcessReceiveCallBack must read the data before
        /// returning, because the next receive is issued right after it.
        /// </summary>
        private byte[] buffer = new byte[8192];
        public ClientSocket()
        {
            ConnStatu = SocketStatu.NonConnection;
            RecevieAsyncStatu = SocketStatu.NonRecevieAsync;
            _client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }

        public bool Connection(string ip, int port)
        {
            try
            {
                // IPAddress.Parse accepts only a literal address, not a host name; a parse or
                // connect failure is reported through MsCallBack and yields false.
                _client.Connect(new IPEndPoint(IPAddress.Parse(ip), port));
                ConnStatu = SocketStatu.AlreadConnection;
               return true;
            }
            catch (Exception ex)
            {
                MsCallBack.Invoke(ex.Message);
            }
            return false;
        }
        /// <summary>
        /// 异步接收数据
        /// </summary>
        /// <param name="receivesocket"></param>
        public void ReceiveAsync(SocketAsyncEventArgs receivesocket )
        {
            // Passing null starts a fresh loop. ProcessReceive passes the same args back in, so
            // the buffer and Completed handler are set up only once.
            if (receivesocket==null)
            {
               
                receivesocket = new SocketAsyncEventArgs();
                receivesocket.SetBuffer(buffer, 0, buffer.Length);
                receivesocket.Completed += IO_Completed;
            }
            RecevieAsyncStatu = SocketStatu.AlreadRecevieAsync;
            // A false return means the receive finished synchronously and Completed will not fire,
            // so the result is processed here on the calling thread.
            if (!_client.ReceiveAsync(receivesocket))
            {
                ProcessReceive(receivesocket);
            }
        }
        public void IO_Completed(object sender, SocketAsyncEventArgs receivesocket)
        {
            ProcessReceive(receivesocket);
        }
        /// <summary>
        /// 处理接收的数据
        /// </summary>
        /// <param name="receivesocket"></param>
        public void ProcessReceive(SocketAsyncEventArgs receivesocket)
        {

            // The callback runs on every completion, including the final zero-byte or failed one,
            // so it also sees the disconnect; the loop then stops without re-arming.
            ProcessReceiveCallBack.Invoke(_client, receivesocket);
            //连接已断开：不再接收
            if (receivesocket.BytesTransferred == 0 || receivesocket.SocketError != SocketError.Success) return;
            ReceiveAsync(receivesocket);
        }
        /// <summary>
        /// 发送Buffer数据  【消息头 + 数据】
        /// </summary>
        /// <param name="h"></param>
        /// <param name="data"></param>
        public void SendBuffer(MessageHeader h, byte[] data)
        {
            // On the wire the 14 header bytes are followed by the body, the layout
            // ServerClient.RecevieAllData reads.
            var hb = NetworkMessage.Serialize(h);
            var bf = new byte[hb.Length + data.Length];
            Array.Copy(hb, bf, hb.Length);
            Array.Copy(data, 0, bf, hb.Length, data.Length);
            SendBuffer(bf);
        }
        /// <summary>
        /// 发送数据Buffer
        /// </summary>
        /// <param name="buffer"></param>
        private void SendBuffer(byte[] buffer)
        {
            int sentByteCount = 0;
            int onceSize = 8192;
            // Sends at most 8192 bytes per call and advances by what Send reports; a zero return
            // stops with the rest unsent.
            while (sentByteCount < buffer.Length)
            {
                int lastSize = buffer.Length - sentByteCount;
                int minSize = Math.Min(onceSize, lastSize);
                int count = _client.Send(buffer, sentByteCount, minSize, SocketFlags.None);
                sentByteCount += count;
                if (count == 0) return;
            }
        }

        /// <summary>
        /// Reads one reply framed as a 4-byte length prefix plus body, the layout
        /// ServerClient.SendRBuffer writes.
        /// </summary>
        public byte[] RecevieData()
        {

            byte[] tempb = new byte[8192];
            // If this first Receive returns 0, the loop is skipped, the zero-filled buffer gives a
            // body length of 0, and an empty array is returned. Otherwise, since ||
            // short-circuits, the prefix is decoded only once 4 bytes are in: a prefix of 100
            // reads until 104 bytes, one of 20000 until all 8192.
            int received = _client.Receive(tempb);
            //读满消息头和缓冲区能容下的正文
            while (received > 0 && (received < 4 || received < Math.Min(8192, 4 + BitConverter.ToInt32(tempb, 0))))
            {
                int count = _client.Receive(tempb, received, 8192 - received, SocketFlags.None);
                if (count == 0) return new byte[0];
                received += count;
            }
            //消息头
            byte[] HeadBuffer = new byte[4];
            Array.Copy(tempb, HeadBuffer, 4);
            int bodyLength = BitConverter.ToInt32(HeadBuffer, 0);

            byte[] bufferR = new byte[bodyLength];
            // Bodies up to 8188 bytes already sit in tempb after the prefix. A body of 10000 takes
            // 8188 bytes from tempb and reads the remaining 1812 in further Receive calls.
            if (bodyLength <= (8192 - 4))
            {
                Array.Copy(tempb, 4, bufferR, 0, bodyLength);
            }
            else
            {
                int ctarea = 0;
                Array.Copy(tempb, 4, bufferR, ctarea, (8192 - 4));
                ctarea += (8192 - 4);
                bodyLength -= (8192 - 4);

                while (bodyLength > 0)
                {
                    int count = _client.Receive(tempb);
                    if (count == 0) return new byte[0];
                    Array.Copy(tempb, 0, bufferR, ctarea, count);
                    ctarea += count;
                    bodyLength -= count;
                }
            }
            return bufferR;
        }

        public void CloseClient()
        {
            // The close notice is a header-only message whose MessageId is closeflg's hash code,
            // which for this int-backed enum is its value 2.
            if (ConnStatu == SocketStatu.AlreadConnection)
            {
                MessageHeader mh = new MessageHeader();
                mh.MessageId = MessageFlg.closeflg.GetHashCode();
                mh.BodyLength = 1;
                SendBuffer(NetworkMessage.Serialize(mh));
                
            }
            // Shutdown is called only if the async receive loop was started; otherwise the socket
            // is just closed.
            if (RecevieAsyncStatu== SocketStatu.AlreadRecevieAsync)
            {
                _client.Shutdown(SocketShutdown.Both);
                _client.Close();
            }
            else
            {
                _client.Close();
            }
            
        }

    }
}
