/*
 * Runs a TCP server by combining a ServerAccept listener, the list of connected ServerClient
 * objects and a WThread pool. Start builds the listener and the pool and begins accepting on a new
 * thread. ConnCallBack turns each accepted socket into a ServerClient. ServerClientRecevieWork
 * queues each message a client receives, so ClientWork runs on a pool thread rather than on the
 * socket's completion thread. CloseServer silences the listener, closes the clients, then stops
 * the listener and the pool.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace WSocke2
{
    public  class Server
    {
        private SocketStatu ServerFlg { get; set; } 
        private ServerAccept Accept { get; set; }
        /// <summary>
        /// Accept completion threads and CloseClient/CloseServer both use this list, so every
        /// access locks the list itself.
        /// </summary>
        private List<ServerClient> ListServerClient { get; set; }
        private Action<string> MsCallBack { get; set; }
        private Action<ServerClient, MessageHeader, byte[]> ClientWork { get; set; }

        private  Thread MainThread { get; set; }
        private WThread WorkThread { get; set; }

        public Server(Action<string> CallMs,Action<ServerClient, MessageHeader, byte[]> clientwork)
        {
            ListServerClient = new List<ServerClient>();
            ClientWork = clientwork;
            MsCallBack = CallMs;
            ServerFlg = SocketStatu.ServerNonRun;
        }

        public void ServerClientRecevieWork(ServerClient sc,MessageHeader h,byte[] buffer)
        {
            // ServerClient allocates a new body array for each message, so a queued item is not
            // changed by later receives. Disconnects also arrive here, as an empty body.
            var w = new WorkThreadFun(this.ClientWork,sc,h,buffer);
            WorkThread.AddWork(w);
        }

        public  void Start(int port = 8899)
        {
            if (ServerFlg == SocketStatu.ServerAlreadRun)
            {
                MsCallBack.Invoke("服务器已经运行");
            }
            else
            {
                if (Accept == null)
                {
                    // Constructing ServerAccept binds and starts listening on the port right away,
                    // so a port already in use fails here.
                    Accept = new ServerAccept( port);
                    //初始化消息回调函数
                    Accept.MsCallBack = MsCallBack;
                    Accept.ConnectCallBack = ConnCallBack;
                }
                // A new pool is made on every Start, since CloseServer stops the previous one.
                WorkThread = new WThread();
                WorkThread.Start();
                // This thread only issues the first accept; later accepts continue on whichever
                // thread each accept completes on.
                MainThread = new Thread(Accept.Start);
                MainThread.Start();
                ServerFlg = SocketStatu.ServerAlreadRun;
            }
        }

        public  void ConnCallBack(Socket socket)
        {
            ServerClient sc = new ServerClient( socket,MsCallBack, ServerClientRecevieWork);
            lock (ListServerClient) ListServerClient.Add(sc);
        }
        public  void CloseClient(ServerClient sclient)
        {
            lock (ListServerClient) ListServerClient.Remove(sclient);
            sclient.CloseClient();
        }
        public void CloseServer()
        {
            if (Accept!=null)
            {
                // No-op callbacks are swapped in first, so accepts that complete during shutdown
                // neither add clients nor report.
                Accept.ConnectCallBack = (Socket s) =>
                {

                };
                Accept.MsCallBack = (string s) =>
                {

                };
            }
            ServerClient[] clients;
            // Closes a snapshot, because CloseClient removes each entry from the list.
            lock (ListServerClient) clients = ListServerClient.ToArray();
            foreach (var serverClient in clients)
            {
                CloseClient(serverClient);
            }
            if (Accept != null)
            {
                Accept.Stop();
            }
            if (WorkThread!=null)     WorkThread.Stop();
            // Clearing the listener lets the next Start bind a new one.
            Accept = null;
            ServerFlg = SocketStatu.ServerNonRun;
         
        }
        
    }
}
