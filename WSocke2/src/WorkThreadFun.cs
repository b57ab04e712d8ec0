/*
 * Holds a callback together with the client, header and body it should run with, so a received
 * message can be queued to WThread and invoked later on a worker thread.
 */
using System;

namespace WSocke2
{
    public class WorkThreadFun
    {
       public Action<ServerClient,MessageHeader,byte[]> workcall { get; set; }
        public ServerClient Sc { get; set; }
        public MessageHeader Mh { get; set; }
        public byte[] Buffer { get; set; }

        public WorkThreadFun(Action<ServerClient, MessageHeader, byte[]> call,ServerClient sc, MessageHeader mh, byte[] buffer)
        {
            workcall = call;
            Sc = sc;
            Mh = mh;
            Buffer = buffer;
        }
    }
}
