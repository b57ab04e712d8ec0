/*
 * State values shared by all the socket classes; each class uses its own subset for connection,
 * receive, accept or server state.
 */
namespace WSocke2
{
    public enum SocketStatu
    {
        AlreadConnection = 0,
        NonConnection = 1,
        NonRecevieAsync = 2,
        AlreadRecevieAsync = 3,
        CloseClietn = 4,
        NonAcceptAsync = 5,
        AlreadAcceptAsync = 6,
        CloseAccept = 7,
        ServerAlreadRun = 8,
        ServerNonRun = 9,
        ServerClose =10
    }

}
