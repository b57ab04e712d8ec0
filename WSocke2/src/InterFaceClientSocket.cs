/*
 * Client operations that ClientSocket provides: connect, send one framed message, read one reply,
 * close.
 */
namespace WSocke2
{
    public interface InterFaceClientSocket
    {
        bool Connection(string ip, int port);
        void SendBuffer(MessageHeader h, byte[] data);
        byte[] RecevieData();
        void CloseClient();
    }
}
