/*
 * Decodes byte buffers from a client into query, insert, update, delete and stored-procedure
 * parameter objects, runs them against a SQL service, and writes a reply back through a server
 * client. The SQL service comes in through the constructor. The reply client comes from
 * SetServiceClient, which must be called before any method that replies. Most methods reply with
 * the UTF-8 text "success" or an exception message, while the two search methods send converted
 * result lists. Multi-step methods call Tr before their work, then commit, or call rollback when
 * an exception or a failed check stops them.
 */
using DataSql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WSocke2;
using System.Data;

namespace InterServer
{
    public class DataBridge
    {
        /// <summary>
        /// Null until SetServiceClient runs; every reply in this class goes through it.
        /// </summary>
        private ServerClient _Sclient { get; set; }

        private ServiceBase _Sql { get; set; }

        private Conventor _Conv { get; set; }

        /// <summary>
        /// The converter is created here and shared by every method for both decoding requests and
        /// encoding replies.
        /// </summary>
        public DataBridge(ServiceBase  sql)
        {
            _Sql = sql;
            _Conv = new Conventor();
        }

        public void SetServiceClient(ServerClient sc)
        {
            _Sclient = sc;
        }

        /// <summary>
        /// Runs a decoded query and sends the resulting rows back in the converter's list encoding.
        /// </summary>
        public void ExecSeach(byte[] buffer)
        {
            var param = _Conv.CByteParamQuery(buffer);
            var list = _Sql.GetDynamicList(param);
            var listbytes = _Conv.CListDynamicByte(list);
            _Sclient.SendRBuffer(listbytes);
        }

        public void ExecSearchProduce(byte[] buffer)
        {
            var param = _Conv.CByteParamSp(buffer);
            var list = _Sql.GetDynamicList(param);
            _Sclient.SendRBuffer(_Conv.CListDynamicByte(list)); 
        }

        /// <summary>
        /// Nothing is caught here, so an exception leaves the remaining items unapplied and sends
        /// no reply. Entries with keys other than "ins", "upd" or "del" are ignored.
        /// </summary>
        public void ExecUpdate(byte[] buffer, bool delisprocedure = false)
        {
            var dicitem = _Conv.CByteDicListDy(buffer, delisprocedure);
            foreach(KeyValuePair<string, List<dynamic>> kv in dicitem)
            {
                if(kv.Key == "ins")
                {
                    for (int i = 0; i < kv.Value.Count; i++)
                    {
                        _Sql.Insert((ParamInsert)kv.Value[i]);
                    }
                }
                else if(kv.Key == "upd")
                {
                    for (int i = 0; i < kv.Value.Count; i++)
                    {
                        _Sql.Update((ParamUpdate)kv.Value[i]);
                    }
                }
                else if(kv.Key == "del")
                {
                    for (int i = 0; i < kv.Value.Count; i++)
                    {
                        // The same flag is passed to the converter above, so "del" items are
                        // decoded as procedure parameters when it is true and as delete parameters
                        // otherwise.
                        if(delisprocedure)
                            _Sql.Procedure((ParamSp)kv.Value[i]);
                        else
                            _Sql.Delete((ParamDelete)kv.Value[i]);
                    }
                }
            }
            byte[] bs = Encoding.UTF8.GetBytes("success");
            _Sclient.SendRBuffer(bs);
        }

        /// <summary>
        /// Inserts every decoded row in one Tr/commit block. Unlike most methods here, it sends
        /// both the success reply and the error reply as a one-item string list through the
        /// converter.
        /// </summary>
        public void ExecAdditem(byte[] buffer)
        {
            var l = _Conv.CByteListParamInsert(buffer);
            List<string> msg = new List<string>();
            try
            {
                _Sql.Tr();
                foreach(ParamInsert pi in l)
                {
                    _Sql.Insert(pi);
                }
                _Sql.commit();
                msg.Add("success");
                _Sclient.SendRBuffer(_Conv.CListstringToByte(msg));
            }
            catch (Exception ex)
            {
                msg.Clear();
                msg.Add(ex.Message);
                _Sclient.SendRBuffer(_Conv.CListstringToByte(msg));
                // The error reply is sent before rollback runs.
                _Sql.rollback();
            }
        }

        /// <summary>
        /// Runs the delete without sending any reply.
        /// </summary>
        public void ExecDelitem(byte[] buffer)
        {
            var param = _Conv.CByteParamDelete(buffer);
            _Sql.Delete(param);
        }

        public void ExecProduce(byte[] buffer)
        {
            var param = _Conv.CByteParamSp(buffer);
            _Sql.Procedure(param);
            _Sclient.SendRBuffer(Encoding.UTF8.GetBytes("success"));
        }

        /// <summary>
        /// Runs each decoded procedure in list order with no Tr/commit block, then replies once.
        /// </summary>
        public void ExecProduces(byte[] buffer)
        {
            var param = _Conv.CByteLParamSp(buffer);
            for (int i = 0; i < param.Count; i++)
            {
                _Sql.Procedure(param[i]);
            }
            byte[] bs = Encoding.UTF8.GetBytes("success");
            _Sclient.SendRBuffer(bs);
        }

        public void ExtendMaterial(byte[] buffer) //扩展数据，物料扩展 单据明细数据库扩展，销售订单状态变更扩展
        {
            // Each entry holds a head insert as its key. Its value dictionary's first entry holds
            // the detail inserts as the key and the update list as the value.
            var dic = _Conv.CByteDicTable(buffer);
            foreach(KeyValuePair<ParamInsert,Dictionary<List<ParamInsert>,List<ParamUpdate>>> kv in dic)
            {
                var porderparam = kv.Key;
                var listporderdetailparam = kv.Value.ElementAt(0).Key;
                var listsorderparam = kv.Value.ElementAt(0).Value;
                // Both numbers are read before Tr runs, so each entry gets codes based on the rows
                // committed by earlier entries.
                string billcode = GetPorderBillcode();
                int billid = GetPorderBillid();
                porderparam.Column("billcode", billcode);
                porderparam.Column("billid", billid);
                // Each entry gets its own Tr/commit block and its own reply, so a request with
                // three entries sends three replies.
                try
                {
                    _Sql.Tr();
                    _Sql.Insert(porderparam);
                    for (int i = 0; i < listporderdetailparam.Count; i++)
                    {
                        listporderdetailparam[i].Column("billid", billid);
                        listporderdetailparam[i].Column("disc", 100);
                        _Sql.Insert(listporderdetailparam[i]);
                    }
                    for (int i = 0; i < listsorderparam.Count; i++)
                    {
                        listsorderparam[i].Colunm("remark1", billcode);
                        _Sql.Update(listsorderparam[i]);
                    }
                    _Sql.commit();
                    _Sclient.SendRBuffer(Encoding.UTF8.GetBytes("success"));
                }
                catch (Exception ex)
                {
                    _Sclient.SendRBuffer(Encoding.UTF8.GetBytes(ex.Message));
                    _Sql.rollback();
                }
            }
        }

        /// <summary>
        /// Builds the next code as the date prefix plus a four-digit counter. The counter is taken
        /// from the largest last-four-characters value among rows that share the 12-character
        /// prefix.
        /// </summary>
        public string GetPorderBillcode()
        {
            string billcode = GetBillcode();
            ParamQuery pq = new ParamQuery();
            pq.Select("isnull(max(right(isnull(billcode,0),4)),0) as maxcode")
                .From("p_order")
                .AndWhere("left(billcode,12)", billcode);
            var value = _Sql.GetDynamicList(pq);
            string oldmax = ((IDictionary<string, object>)value[0])["maxcode"].ToString();
            // isnull turns "no matching rows" into "0", so the first code of a day ends in "0001".
            if (oldmax == "0") return GetBillcode() + "0001";
            // A leading "1" is added so that the zeros survive the integer round trip. For
            // example, "0042" becomes "10042", then 10043, then "0043" after Substring(1) drops
            // the leading digit.
            oldmax = "1" + oldmax;
            int max = int.Parse(oldmax) + 1;
            string newmax = max.ToString().Substring(1);
            return GetBillcode() + newmax;
        }

        /// <summary>
        /// When the table has no rows, isnull supplies 1, so the result is 1 + 1.
        /// </summary>
        public int GetPorderBillid()
        {
            ParamQuery pq = new ParamQuery();
            pq.Select("isnull(max(billid),1) as billid")
                .From("p_order");
            var value = _Sql.GetDynamicList(pq);
            string oldmax = ((IDictionary<string, object>)value[0])["billid"].ToString();
            return int.Parse(oldmax) + 1;
        }

        /// <summary>
        /// Pads month and day to two digits, giving "PO-" plus an eight-digit date plus "-". That
        /// is 12 characters, which matches the left(billcode,12) filter above.
        /// </summary>
        private string GetBillcode()
        {
            DateTime dt = DateTime.Now;
            string year = dt.Year.ToString();
            string month = dt.Month.ToString().Length > 1 ? dt.Month.ToString() : "0" + dt.Month.ToString();
            string day = dt.Day.ToString().Length > 1 ? dt.Day.ToString() : "0" + dt.Day.ToString();
            return "PO-" + year + month + day + "-";
        }

        /// <summary>
        /// The first hdlen bytes hold the head dictionary, and the rest hold the detail dictionary.
        /// For example, a 100-byte buffer with hdlen 30 gives a 30-byte head and a 70-byte detail
        /// block copied from offset 30.
        /// </summary>
        public void UpBom(byte[] buffer, int hdlen)
        {
            byte[] hddynamicbyte = new byte[hdlen];
            byte[] ldicparamdybyte = new byte[buffer.Length - hdlen];
            Array.Copy(buffer,hddynamicbyte,hdlen);
            Array.Copy(buffer,hdlen,ldicparamdybyte, 0,buffer.Length - hdlen);
            var dic = _Conv.CByteDicObj(hddynamicbyte);
            var listparam = _Conv.CByteDicListDy(ldicparamdybyte, false);
            try
            {
                _Sql.Tr();
                // Only the first of "ins", "upd" and "del" found in the head is handled, checked
                // in that order.
                if(dic.Keys.Contains("ins"))
                {
                    var insert = (ParamInsert)dic["ins"];
                    // QParam is used both to reject an existing head before the insert and to read
                    // the new row back after it.
                    if(_Sql.GetDynamicList(insert.QParam).Count > 0)
                    {
                        _Sql.rollback();
                        _Sclient.SendRBuffer(Encoding.UTF8.GetBytes("存在相同bom母键信息增加失败"));
                        return;
                    }
                    _Sql.Insert(insert);
                    var list = _Sql.GetDynamicList(insert.QParam);
                    if(list.Count > 0)
                    {
                        // The new head's autoid is passed down so that each detail insert can be
                        // linked through SetMappingColumn.
                        var headautoid = ((IDictionary<string, object>)list[0])["autoid"];
                        DetailUpdate(listparam, headautoid);
                    }
                    else
                    {
                        _Sql.rollback();
                        _Sclient.SendRBuffer(Encoding.UTF8.GetBytes("bom 母键增加失败"));
                        return;
                    }
                }
                else if(dic.Keys.Contains("upd"))
                {
                    var update = (ParamUpdate)dic["upd"];
                    // A null head update still lets the detail changes run.
                    if(update != null)
                    {
                        _Sql.Update(update);
                    }
                    DetailUpdate(listparam);
                }
                else if (dic.Keys.Contains("del"))
                {
                    // The detail rows are deleted before the head row.
                    for (int i = 0; i < listparam["del"].Count; i++)
                    {
                        var del = (ParamDelete)listparam["del"][i];
                        _Sql.Delete(del);
                    }
                    var bomdel = (ParamDelete)dic["del"];
                    _Sql.Delete(bomdel);
                }
                _Sql.commit();
                _Sclient.SendRBuffer(Encoding.UTF8.GetBytes("success"));
            }
            catch (Exception ex)
            {
                _Sql.rollback();
                _Sclient.SendRBuffer(Encoding.UTF8.GetBytes(ex.Message));
            }
        }

        /// <summary>
        /// Applies a decoded "ins"/"upd"/"del" dictionary without its own Tr or commit, so it runs
        /// inside the caller's block. Inserts are mapped to mappingval only when it is given.
        /// </summary>
        public void DetailUpdate(Dictionary<string, List<dynamic>> ld, object mappingval = null)
        {
            foreach (KeyValuePair<string,List<dynamic>> kv in ld)
            {
                if(kv.Key == "ins")
                {
                    for (int i = 0; i < kv.Value.Count; i++)
                    {
                        ParamInsert p = (ParamInsert)kv.Value[i];
                        if(mappingval != null)
                        {
                            p.SetMappingColumn(mappingval);
                        }
                        _Sql.Insert(p);
                    }
                }
                else if(kv.Key == "upd")
                {
                    for (int i = 0; i < kv.Value.Count; i++)
                    {
                        ParamUpdate p = (ParamUpdate)kv.Value[i];
                        _Sql.Update(p);
                    }
                }
                else if(kv.Key == "del")
                {
                    for (int i = 0; i < kv.Value.Count; i++)
                    {
                        ParamDelete p = (ParamDelete)kv.Value[i];
                        _Sql.Delete(p);
                    }
                }
            }
        }

        /// <summary>
        /// Requires all three keys. A missing key throws KeyNotFoundException inside the try, which
        /// sends the message and rolls back. Changes run in the order inserts, updates, then
        /// deletes.
        /// </summary>
        public void SaveChanges(byte[] buffer)
        {
            var dic = _Conv.CByteDicListDy(buffer, false);
            try
            {
                _Sql.Tr();
                var ins = dic["ins"];
                for (int i = 0; i < ins.Count; i++)
                {
                    // The items are dynamic, so the Insert, Update or Delete overload is chosen at
                    // run time from each item's actual type.
                    _Sql.Insert(ins[i]);
                }
                var upd = dic["upd"];
                for (int i = 0; i < upd.Count; i++)
                {
                    _Sql.Update(upd[i]);
                }
                var del = dic["del"];
                for (int i = 0; i < del.Count; i++)
                {
                    _Sql.Delete(del[i]);
                }
                _Sql.commit();
                _Sclient.SendRBuffer(Encoding.UTF8.GetBytes("success"));
            }
            catch (Exception ex)
            {
                _Sclient.SendRBuffer(Encoding.UTF8.GetBytes(ex.Message));
                _Sql.rollback();
            }
        }

    }
}
