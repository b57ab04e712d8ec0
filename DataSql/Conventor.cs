using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace DataSql
{
    /// <summary>
    /// Turns the parameter objects, lists and dictionaries into message bodies and back. Client and
    /// server run the same assembly, so one serializer that keeps the types serves every pair;
    /// result rows travel as Dictionary&lt;string, object&gt;.
    /// </summary>
    public class Conventor
    {
        private static byte[] ToBytes(object o)
        {
            using (var ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, o);
                return ms.ToArray();
            }
        }

        private static T FromBytes<T>(byte[] b)
        {
            using (var ms = new MemoryStream(b))
            {
                return (T)new BinaryFormatter().Deserialize(ms);
            }
        }

        public byte[] CParamQueryByte(ParamQuery p) { return ToBytes(p); }
        public ParamQuery CByteParamQuery(byte[] b) { return FromBytes<ParamQuery>(b); }

        public byte[] CParamSpByte(ParamSp p) { return ToBytes(p); }
        public ParamSp CByteParamSp(byte[] b) { return FromBytes<ParamSp>(b); }

        public byte[] CParamLSpByte(List<ParamSp> l) { return ToBytes(l); }
        public List<ParamSp> CByteLParamSp(byte[] b) { return FromBytes<List<ParamSp>>(b); }

        public byte[] CParamDeleteByte(ParamDelete p) { return ToBytes(p); }
        public ParamDelete CByteParamDelete(byte[] b) { return FromBytes<ParamDelete>(b); }

        public byte[] CListParamInsertByte(List<ParamInsert> l) { return ToBytes(l); }
        public List<ParamInsert> CByteListParamInsert(byte[] b) { return FromBytes<List<ParamInsert>>(b); }

        public byte[] CListstringToByte(List<string> l) { return ToBytes(l); }
        public List<string> CByteToListstring(byte[] b) { return FromBytes<List<string>>(b); }

        /// <summary>Rows of a query; each row is a Dictionary&lt;string, object&gt;.</summary>
        public byte[] CListDynamicByte(List<dynamic> rows)
        {
            var l = new List<Dictionary<string, object>>();
            foreach (var r in rows)
            {
                l.Add((Dictionary<string, object>)r);
            }
            return ToBytes(l);
        }
        public List<Dictionary<string, object>> CBytesListDynamic(byte[] b) { return FromBytes<List<Dictionary<string, object>>>(b); }

        /// <summary>
        /// "ins", "upd" and "del" lists of parameter objects; delisprocedure tells whether the
        /// deletes are ParamSp (deldetail) or ParamDelete, and the types travel with the data.
        /// </summary>
        public byte[] CDicListDyByte(Dictionary<string, List<object>> d, bool delisprocedure) { return ToBytes(d); }
        public Dictionary<string, List<dynamic>> CByteDicListDy(byte[] b, bool delisprocedure) { return FromBytes<Dictionary<string, List<dynamic>>>(b); }

        /// <summary>Purchase order head with its detail inserts and the order-line updates.</summary>
        public Dictionary<ParamInsert, Dictionary<List<ParamInsert>, List<ParamUpdate>>> CByteDicTable(byte[] b)
        {
            return FromBytes<Dictionary<ParamInsert, Dictionary<List<ParamInsert>, List<ParamUpdate>>>>(b);
        }

        /// <summary>BOM head: "ins", "upd" or "del" with its parameter object.</summary>
        public Dictionary<string, object> CByteDicObj(byte[] b) { return FromBytes<Dictionary<string, object>>(b); }
    }
}
