/*
 * Message kinds identified by integer value; the shown code uses only closeflg, as the MessageId
 * of close notices.
 */
namespace WSocke2
{
    public enum MessageFlg
    {
         stringmessage = 0,
        filemessage = 1,
        closeflg = 2,
        Seach = 3,
        SearchProduce =4,
        Update =5,
        Additem =6,
        Delitem =7,
        Produce =8,
        Produces =9,
        Changes =10,
        extendmaterial=11,
        upbom =12
    }
}
