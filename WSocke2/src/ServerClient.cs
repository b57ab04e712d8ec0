/*
 * Serves one accepted connection. It reads messages framed as a 14-byte header followed by
 * BodyLength body bytes and passes each header and body to ProcessReceiveCallBack. It sends
 * replies either in that framing or behind a 4-byte length prefix. The constructor starts one
 * asynchronous receive, and its completion runs RecevieAllData, which reads the rest of the
 * message with blocking Receive calls. RecevieAllData issues no further receive. Bytes of a
 * following message that arrive in the same read stay in buffer, counted by pending, and the next
 * ReceiveAsync call consumes them before reading the socket.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace WSocke2
{
    public class ServerClient
    {
        private string selfname { get; set; }
        private Socket _serverclient { get; set; }
        private SocketAsyncEventArgs RecevieSocket { get; set; }
        private SocketStatu ConnStatu { get; set; }
        private Action<string> MsCallBack { get; set; }
        private Action<ServerClient,MessageHeader, byte[] > ProcessReceiveCallBack { get; set; }
        /// <summary>
        /// RecevieSocket receives directly into this buffer; leftover bytes of the next message are
        /// moved to its start.
        /// </summary>
        byte[] buffer = new byte[8192];
        //已收到的下一条消息的字节数
        int pending;


        public ServerClient(Socket socket, Action<string> mscallback, Action<ServerClient,MessageHeader,byte[]> procallback)
        {
            ConnStatu = SocketStatu.NonRecevieAsync;
            _serverclient = socket;
            MsCallBack = mscallback;
            ProcessReceiveCallBack = procallback;
            RecevieSocket = new SocketAsyncEventArgs();
            RecevieSocket.SetBuffer(buffer, 0, buffer.Length);
            RecevieSocket.Completed += IO_Completed;
            init();
            // Receiving starts inside the constructor, so a synchronous completion can invoke the
            // callback before the caller has stored this object.
            ReceiveAsync();
        }
        public void init()
        {
            // selfname, the remote address and port, is reused in the disconnect message.
            IPEndPoint iep = (IPEndPoint)_serverclient.RemoteEndPoint;
            var ipstr = iep.Address.ToString();
            var port = iep.Port;
            selfname = ipstr + ":" + port;
            var str = " ip: " + ipstr + " 端口: " + port + " 时间: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            MsCallBack.Invoke(str);
        }
        /// <summary>
        /// 接收数据直到接收到消息头
        /// </summary>
        public  void ReceiveAsync()
        {
            ConnStatu = SocketStatu.AlreadRecevieAsync;
            // When pending bytes remain from the last read, the socket is not touched. A false
            // return from ReceiveAsync means the receive completed synchronously and Completed
            // will not fire.
            if (pending > 0 || !_serverclient.ReceiveAsync(RecevieSocket))
            {
                ProcessReceive();
            }
        }
        public  void IO_Completed(object sender, SocketAsyncEventArgs receivesocket)
        {
            ProcessReceive();
        }
        public void ProcessReceive( )
        {
            ConnStatu = SocketStatu.NonRecevieAsync;
            RecevieAllData();
        }
        /// <summary>
        /// 接收剩余字段
        /// </summary>
        public void RecevieAllData()
        {

            int size = 8*1024;
            int headsize = 14;
            int bodyroom = size - headsize;
            byte[] tempb = new byte[size];
            // Starts from the leftover bytes if there are any, otherwise from what the async
            // receive delivered.
            int received = pending > 0 ? pending : RecevieSocket.BytesTransferred;
            pending = 0;
            //读满消息头和缓冲区能容下的正文
            while (received > 0 && RecevieSocket.SocketError == SocketError.Success && (received < headsize || received < Math.Min(size, headsize + BitConverter.ToInt32(buffer, 4))))
            {
                // The loop keeps reading while fewer than 14 bytes are in, or fewer than 14 +
                // BodyLength (capped at 8192). || short-circuits, so BodyLength at offset 4 is
                // read only once the header is complete: BodyLength 100 stops at 114 bytes, 20000
                // at 8192. A read of 0 or less sets received to 0, which counts as a disconnect.
                SocketError error;
                int count = _serverclient.Receive(buffer, received, size - received, SocketFlags.None, out error);
                received = count > 0 ? received + count : 0;
            }
            //连接已断开：交给回调一个空消息
            if (received == 0 || RecevieSocket.SocketError != SocketError.Success)
            {
                // A disconnect is signalled by a default header and an empty body, so the handler
                // must accept that shape.
                ProcessReceiveCallBack.Invoke(this, new MessageHeader(), new byte[0]);
                return;
            }
            // The snapshot frees buffer to take the leftover bytes and lets tempb serve as the
            // read buffer for large bodies.
            Array.Copy(RecevieSocket.Buffer, tempb, size);
            //消息头
            var header = NetworkMessage.Deserialize(tempb);

            int bodylength = header.BodyLength;
            // A negative length closes the connection without invoking the callback.
            if (bodylength < 0)
            {
                CloseClient();
                return;
            }
            byte[] bufferR;
            // Bodies up to 8178 bytes are complete in the snapshot.
            if (bodylength <= bodyroom)
            {
                bufferR = new byte[bodylength];
                Array.Copy(tempb, headsize, bufferR, 0, bodylength);
                //保留同一次接收到的下一条消息
                if (received > headsize + bodylength)
                {
                    // For example, 200 bytes received with BodyLength 100 leave 86 bytes of the
                    // next message, which are processed first.
                    pending = received - headsize - bodylength;
                    Array.Copy(tempb, headsize + bodylength, buffer, 0, pending);
                }
            }
            else
            {
                using (var ms = new MemoryStream())
                {
                    // Here the loop stopped at exactly 8192 bytes, all header or body, so nothing
                    // is pending. BodyLength 10000 takes 8178 bytes now and 1822 from further
                    // reads.
                    ms.Write(tempb, headsize, bodyroom);
                    bodylength -= bodyroom;

                    while (bodylength > 0)
                    {
                        SocketError error;
                        // Each read is capped at the bytes still owed, so no byte of a following
                        // message is consumed; a failed or empty read closes the connection
                        // without a callback.
                        int count = _serverclient.Receive(tempb, 0, Math.Min(size, bodylength), SocketFlags.None, out error);
                        if (count <= 0)
                        {
                            CloseClient();
                            return;
                        }
                        int take = Math.Min(count, bodylength);
                        ms.Write(tempb, 0, take);
                        bodylength -= take;
                    }
                    bufferR = ms.ToArray();
                }
            }
            ProcessReceiveCallBack.Invoke(this,header,bufferR);
        }
        public Socket GetSocket()
        {
            return _serverclient;
        }
        /// <summary>
        /// 消息头 + 数据
        /// </summary>
        /// <param name="h"></param>
        /// <param name="data"></param>
        public void SendBuffer(MessageHeader h, byte[] data)
        {
            // Uses the same 14-byte header plus body layout that RecevieAllData reads.
            var hb = NetworkMessage.Serialize(h);
            var bf = new byte[hb.Length + data.Length];
            Array.Copy(hb, bf, hb.Length);
            Array.Copy(data, 0, bf, hb.Length, data.Length);
            SendBuffer(bf);
        }
        public void SendRBuffer( byte[] buffer)
        {
            // Uses the 4-byte length-prefix framing that ClientSocket.RecevieData reads, not the
            // 14-byte header.
            byte[] data = new byte[buffer.Length + 4];
            var count = buffer.Length;
            var cb = BitConverter.GetBytes(count);
            Array.Copy(cb, data, 4);
            Array.Copy(buffer, 0, data, 4, buffer.Length);
            SendBuffer(data);
        }

        public  void SendBuffer(byte[] buffer)
        {
            // Sends at most 8192 bytes per call and advances by what Send reports; a zero return
            // stops with the rest unsent.
            int sentByteCount = 0;
            int onceSize = 8192;
            while (sentByteCount < buffer.Length)
            {
                int lastSize = buffer.Length - sentByteCount;
                int minSize = Math.Min(onceSize, lastSize);
                int count = _serverclient.Send(buffer, sentByteCount, minSize, SocketFlags.None);
                sentByteCount += count;
                if (count == 0) return;
            }
        }

        public  void CloseClient()
        {
            
            // ProcessReceive resets ConnStatu, so it is AlreadRecevieAsync only while a receive is
            // outstanding, and only then is Shutdown called.
            if (ConnStatu == SocketStatu.AlreadRecevieAsync)
            {
                _serverclient.Shutdown(SocketShutdown.Both);
                _serverclient.Close();
            }
            else
            {
                _serverclient.Close();
            }
            ConnStatu = SocketStatu.CloseClietn;
            MsCallBack.Invoke(selfname+" 断开连接");
        }
        public void Close()
        {
            // Sends a header-only close notice whose MessageId is closeflg's hash code, then
            // closes the socket.
            MessageHeader mh = new MessageHeader();
            mh.MessageId = MessageFlg.closeflg.GetHashCode();
            mh.BodyLength = 1;
            this.SendBuffer(NetworkMessage.Serialize(mh));
            this.CloseClient();
        }
    }
}
