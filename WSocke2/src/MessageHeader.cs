using System.Runtime.InteropServices;
namespace WSocke2
{
    /// <summary>
    /// Pack = 1 removes padding, so the fields take 4+4+1+1+4 = 14 bytes in declared order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MessageHeader
    {
       public int MessageId;
       public int BodyLength; // 正文长度（字节）
       public byte Version; // 协议版本
       public byte MessageType; // 消息类型：request 请求；push 推送；response 响应。
       public int Checksum; // 正文校验
    }
}
