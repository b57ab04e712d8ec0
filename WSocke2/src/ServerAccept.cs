/*
 * Listens on a TCP port on all IPv4 addresses and accepts clients with one reused
 * SocketAsyncEventArgs, handing each new socket to ConnectCallBack. StartAccept and ProcessAccept
 * call each other in a loop, whether an accept finishes synchronously or through IO_Completed. The
 * loop runs until Stop marks the listener closed and closes the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace WSocke2
{
    public  class ServerAccept
    {
        private SocketStatu  listenstatus { get; set; }
        private Socket _listenSocket { get; set; }
        public Action<string> MsCallBack { get; set; }
        public Action<Socket>ConnectCallBack  { get; set; }
        public ServerAccept(int port = 8899)
        {
            _listenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _listenSocket.Bind(new IPEndPoint(IPAddress.Any, port));
            // Up to 10 pending connections may queue before they are accepted.
            _listenSocket.Listen(10);
            listenstatus = SocketStatu.NonAcceptAsync;
        }
        /// <summary>
        /// 启动服务器，开启异步多客户方式接入
        /// </summary>
        public  void Start()
        {
            StartAccept(null);
            MsCallBack.Invoke("服务器启动成功!");
        }
        /// <summary>
        ///异步接入
        /// </summary>
        /// <param name="acceptsocket"></param>
        public  void StartAccept(SocketAsyncEventArgs acceptsocket)
        {
            if (acceptsocket == null)
            {
                acceptsocket = new SocketAsyncEventArgs();
                acceptsocket.Completed += IO_Completed;
            }
            else
            {
                // Reused args must have AcceptSocket cleared, since it still holds the socket
                // already handed out.
                acceptsocket.AcceptSocket = null;
            }
            MsCallBack.Invoke("Accept线程ID: " +Thread.CurrentThread.ManagedThreadId.ToString());
            // This check comes after the thread-id message, so a closed listener still reports
            // once before the loop ends.
            if (listenstatus == SocketStatu.ServerClose) return;

            listenstatus= SocketStatu.AlreadAcceptAsync;
            // A false return means the accept completed synchronously and Completed will not fire,
            // so it is processed inline.
            if (!_listenSocket.AcceptAsync(acceptsocket))
            {
                ProcessAccept(acceptsocket);
            }
        }
        public  void IO_Completed(object sender, SocketAsyncEventArgs acceptsocket)
        {
            ProcessAccept(acceptsocket);
        }

        public  void ProcessAccept(SocketAsyncEventArgs acceptsocket)
        {
            // OperationAborted ends the loop without re-arming. Other failures skip the callback
            // but still re-arm, and StartAccept then stops if Stop has set ServerClose.
            if (acceptsocket.SocketError == SocketError.OperationAborted)
            {
                return;
            }
            if (acceptsocket.SocketError == SocketError.Success) this.ConnectCallBack.Invoke(acceptsocket.AcceptSocket);
            StartAccept(acceptsocket);
        }
        /// <summary>
        /// 关闭监听
        /// </summary>
        public  void Stop()
        {
            // The status is set before closing, so a completion caused by the close cannot re-arm
            // on the closed socket.
            listenstatus = SocketStatu.ServerClose;
            try
            {
                _listenSocket.Close();
                _listenSocket.Dispose();
            }
            catch (Exception ex)
            {
                MsCallBack.Invoke(ex.Message);
            }
        }
    }
}
