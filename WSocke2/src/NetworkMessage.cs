/*
 * Converts a MessageHeader to and from its 14-byte wire form, which is two 4-byte ints, two single
 * bytes and one 4-byte int in field order. Integers use the little-endian encoding of BinaryWriter
 * and BinaryReader. Serialize and Deserialize must keep the same order, because ClientSocket and
 * ServerClient on both ends of the connection depend on it.
 */
using System;
using System.IO;
namespace WSocke2
{
    public static class NetworkMessage
    {
        /// <summary>
        /// 序列化消息头
        /// </summary>
        /// <param name="messageHead"></param>
        /// <returns></returns>
        public static  byte[] Serialize(MessageHeader messageHead)
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    // Writing the fields one by one fixes the byte layout regardless of how the
                    // struct is laid out in memory.
                    bw.Write(messageHead.MessageId);
                    bw.Write(messageHead.BodyLength);
                    bw.Write(messageHead.Version);
                    bw.Write(messageHead.MessageType);
                    bw.Write(messageHead.Checksum);
                  
                    return ms.ToArray();
                }
            }
        }
        /// <summary>
        /// 消息头反序列化
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static MessageHeader Deserialize( byte[] data)
        {
            // Only the first 14 bytes are read. Longer arrays, such as the full 8192-byte snapshot
            // ServerClient passes, are accepted and the rest is ignored.
            if (data.Length<14)
            {
                throw new Exception("消息头不完整" );
            }
            using (var ms = new MemoryStream(data))
            {
                using (var br = new BinaryReader(ms))
                {
                    var message = new MessageHeader()
                    {
                        MessageId = br.ReadInt32(),
                        BodyLength = br.ReadInt32(),
                        Version = br.ReadByte(),
                        MessageType = br.ReadByte(),
                        Checksum = br.ReadInt32()
                    };           
                    return message;
                }
            }
        }
       
    }
}
