/*
 * Client-side data access over one socket connection. Each public method turns rows, queries or
 * stored-procedure calls into a parameter object and serializes it with the Conventor. It sends
 * the bytes behind a MessageHeader, where MessageId picks the operation and BodyLength is the
 * payload's byte count, then blocks on RecevieData for the reply. The order workflows
 * (UpdateOrder, UpdateOrderNewData, GenerateMaterial, AddBom) run a fixed sequence: clear a
 * working table, send an insert batch, check the first reply entry for "success", then call a
 * stored procedure.
 */
using DataSql;
using System;
using System.Collections.Generic;
using System.Text;
using WSocke2;

namespace VallaVan
{
    /// <summary>
    /// Every method that talks to the server goes through the single _Client given to the
    /// constructor; GetExcelOrderData and GetBillCode never touch it.
    /// </summary>
    public class DataHelp:InterFaceDataHelp
    {
        /// <summary>
        /// Connection supplied by the caller; this class neither creates nor disposes it.
        /// </summary>
        protected InterFaceClientSocket _Client;
        protected Conventor _Cov { get; set; }
        /// <summary>
        /// Maps row dictionaries to query, save and insert parameters using the model types given
        /// to the constructor; AddBom is the one method that does not use it.
        /// </summary>
        protected RowToParam _RowtoParam { get; set; }
        /// <summary>
        /// Use when the two models differ; how each one is used is decided inside RowToParam.
        /// </summary>
        public DataHelp(InterFaceClientSocket client, ModelBase m,ModelBase v)
        {
            _Client = client;
            _RowtoParam = new RowToParam(m,v);
            _Cov = new Conventor();
        }
        /// <summary>
        /// Single-model form: the same model is passed as both RowToParam arguments.
        /// </summary>
        public DataHelp(InterFaceClientSocket client, ModelBase m)
        {
            _Client = client;
            _RowtoParam = new RowToParam(m, m);
            _Cov = new Conventor();
        }


        /// <summary>
        /// When lrs is empty an empty list comes back without contacting the server. Otherwise
        /// GetQuery builds one query from the descriptors, which is sent under the Seach id, and
        /// the reply bytes become one dictionary per returned row.
        /// </summary>
        public List<Dictionary<string, object>> QueryData(List<InterFaceQueryData> lrs)
        {
            if (lrs.Count == 0)
            {
                return new List<Dictionary<string, object>>();
            }
            var paramQuery= _RowtoParam.GetQuery(lrs);
            var pbyte = _Cov.CParamQueryByte(paramQuery);
            MessageHeader header = new MessageHeader();
            header.MessageId = MessageFlg.Seach.GetHashCode();
            header.BodyLength = pbyte.Length;
            _Client.SendBuffer(header, pbyte);
            var d = _Client.RecevieData();
            return _Cov.CBytesListDynamic(d);
        }


        /// <summary>
        /// Every entry of param becomes a named procedure parameter, in the dictionary's
        /// enumeration order, sent under SearchProduce. An empty param still sends a call with no
        /// parameters, and a null param throws at the foreach before anything is sent.
        /// </summary>
        public List<Dictionary<string, object>> QueryData(string spname, Dictionary<string, object> param)
        {
            ParamSp paramSp = new ParamSp().Name(spname);
            foreach (var p in param)
            {
                paramSp.Parameter(p.Key,p.Value);
            }
            var pbyte = _Cov.CParamSpByte(paramSp);
            MessageHeader header = new MessageHeader();
            header.MessageId = MessageFlg.SearchProduce.GetHashCode();
            header.BodyLength = pbyte.Length;
            _Client.SendBuffer(header, pbyte);
            var d = _Client.RecevieData();
            return _Cov.CBytesListDynamic(d);
        }

        /// <summary>
        /// 保存一把新增与修改的数据
        /// </summary>
        /// <param name="changeRows"></param>
        /// <returns></returns>
        public string SaveChanges(Dictionary<string, List<Dictionary<string, object>>> changeRows)
        {
            // Total rows across all tables: {a: [r1, r2], b: []} gives 2 and goes on, while
            // all-empty lists give 0 and return the no-change message without sending.
            int count = 0;
            foreach (var d in changeRows)
            {
                count += d.Value.Count;
            }
            if (count == 0)
            {
                return "数据无变动";
            }
            var rows = _RowtoParam.GetSave(changeRows,false);

            var databyte = _Cov.CDicListDyByte(rows, false);

            MessageHeader header = new MessageHeader();
            header.MessageId = MessageFlg.Changes.GetHashCode();
            header.BodyLength = databyte.Length;
            _Client.SendBuffer(header, databyte);

            var result = _Client.RecevieData();
            // The reply is read as UTF-8 text: exactly "success" becomes the local success
            // message, and any other text is returned to the caller unchanged.
            var str=Encoding.UTF8.GetString(result);
            if (str == "success")
            {
                return "保存成功";
            }
            else
            {
                return str;
            }

        }





        /// <summary>
        /// Reads an order spreadsheet; errors come back as a single row holding an "error" key
        /// rather than as an exception, and a sheet the reader cannot read gives null.
        /// </summary>
        public List<Dictionary<string, object>> GetExcelOrderData(string filepath,int columnscount=0)
        {
            List<Dictionary<string, object>> result;
            // Only IOException becomes an error row; any other exception from the reader reaches
            // the caller.
            try
            {
                FExcel fe = new FExcel(filepath);
                var erow = fe.GetLRows(columnscount);
                if (erow == null) return null;
                //排除父子对列
                var error=erow.CheckChildPer();
                if (!string.IsNullOrEmpty(error))
                {
                    result = new List<Dictionary<string, object>>();
                    result.Add(new Dictionary<string, object>() { { "error", error } });
                    return result;
                }
                
                result = erow.GetRows();
            }
            catch (System.IO.IOException ex)
            {
                result= new List<Dictionary<string, object>>();
                result.Add(new Dictionary<string, object>() { { "error", ex.Message } });
            }
            return result;
        }

        /// <summary>
        /// Runs checkorderitem for codeid under the Produce id; the reply is read but ignored and
        /// nothing is returned, so the caller cannot tell whether it worked.
        /// </summary>
        public void CheckOrderItem(string codeid)
        {
            ParamSp paramSp = new ParamSp();
            paramSp.Name("checkorderitem").Parameter("codeid",codeid);
            var databyte= _Cov.CParamSpByte(paramSp);
            MessageHeader header = new MessageHeader();
            header.MessageId = MessageFlg.Produce.GetHashCode();
            header.BodyLength = databyte.Length;
            _Client.SendBuffer(header, databyte);
            _Client.RecevieData();

        }


        /// <summary>
        /// Builds one whextendbom call per selected row, each with that row's autoid, so three rows
        /// give a three-call batch sent as one Produces message. A row without an "autoid" key
        /// throws KeyNotFoundException before anything is sent. The reply is returned as UTF-8
        /// text.
        /// </summary>
        public string ExtendOrder(List<Dictionary<string,object>> rows)
        {
            if (rows.Count == 0)
            {
                return "未选中";
            }
            List<ParamSp> paramSps = new List<ParamSp>();
            foreach (var d in rows) {
                ParamSp paramSp = new ParamSp();
                paramSp.Name("whextendbom").Parameter("autoid",d["autoid"]);
                paramSps.Add(paramSp);
            }

            var pbyte = _Cov.CParamLSpByte(paramSps);
            MessageHeader header = new MessageHeader();
            header.MessageId = MessageFlg.Produces.GetHashCode();
            header.BodyLength = pbyte.Length;
            _Client.SendBuffer(header, pbyte);
            var d2 = _Client.RecevieData();
            return Encoding.UTF8.GetString(d2);
        }

        /// <summary>
        /// Current local time as yyyyMMddHHmm (12 digits) followed by item padded to at least four
        /// digits. Item 7 adds "0007", 12345 is not cut and adds five digits, and -5 adds "-0005".
        /// </summary>
        private string GetBillCode(int item)
        {
            var billcode = DateTime.Now.ToString("yyyyMMddHHmm");
            var pitem = item.ToString("D4");
            return string.Format("{0}{1}", billcode, pitem);

        }

        /// <summary>
        /// Order of steps matters: clear the current-order table, insert the rows, then run the
        /// update procedure for the first row's codeid. With no rows nothing is sent.
        /// </summary>
        public string UpdateOrder(List<Dictionary<string, object>> rows)
        {
            if (rows.Count == 0)
            {
                return "数据为空无法比对";
            }
            // No reply is read after the delete, so the next RecevieData result is taken as the
            // insert outcome.
            ParamDelete paramDelete = new ParamDelete().From("wh_now_order");
            var dbyte = _Cov.CParamDeleteByte(paramDelete);
            MessageHeader header = new MessageHeader();
            header.MessageId = MessageFlg.Delitem.GetHashCode();
            header.BodyLength = dbyte.Length;
            _Client.SendBuffer(header, dbyte);
            List<ParamInsert> paramInsert = new List<ParamInsert>();
            foreach (var d in rows)
            {
                // Each row is mapped by RowToParam and then aimed at wh_now_order, whatever models
                // the constructor received.
                ParamInsert param = _RowtoParam.GetInsert(d);
                param.Insert("wh_now_order");
                paramInsert.Add(param);
            }
            var ibyte = _Cov.CListParamInsertByte(paramInsert);
            // One header object is reused: MessageId and BodyLength are overwritten before every
            // send.
            header.MessageId = MessageFlg.Additem.GetHashCode();
            header.BodyLength = ibyte.Length;
            _Client.SendBuffer(header, ibyte);
            var d2 = _Client.RecevieData();
            // An insert error is returned, and the update procedure is not run.
            var errormsg = _Cov.CByteToListstring(d2);
            if (errormsg[0] != "success")
            {
                return errormsg[0];
            }

            //每次提交进行更新
            ParamSp paramSp = new ParamSp();
            // Every row should share one codeid, since only the first row's value is sent.
            paramSp.Name("whorderupdate").Parameter("codeid", rows[0]["codeid"]);
            var databyte = _Cov.CParamSpByte(paramSp);
            header.MessageId = MessageFlg.Produce.GetHashCode();
            header.BodyLength = databyte.Length;
            _Client.SendBuffer(header, databyte);
            // The procedure's reply is read but not checked; once the inserts succeed, "success"
            // is returned.
            _Client.RecevieData();
            return "success";
        }


        /// <summary>
        /// Same sequence as UpdateOrder, but it runs whorderupdatev1 and returns an empty string on
        /// success rather than "success". Callers therefore test for "", and any non-empty result
        /// is the insert error text.
        /// </summary>
        public string UpdateOrderNewData(List<Dictionary<string, object>> rows)
        {
            if (rows.Count == 0)
            {
                return "数据为空无法比对";
            }
            ParamDelete paramDelete = new ParamDelete().From("wh_now_order");
            var dbyte = _Cov.CParamDeleteByte(paramDelete);
            MessageHeader header = new MessageHeader();
            header.MessageId = MessageFlg.Delitem.GetHashCode();
            header.BodyLength = dbyte.Length;
            _Client.SendBuffer(header, dbyte);

            List<ParamInsert> paramInsert = new List<ParamInsert>();
            foreach (var d in rows)
            {
                ParamInsert param = _RowtoParam.GetInsert(d);
                param.Insert("wh_now_order");
                paramInsert.Add(param);
            }
            var ibyte = _Cov.CListParamInsertByte(paramInsert);
            header.MessageId = MessageFlg.Additem.GetHashCode();
            header.BodyLength = ibyte.Length;
            _Client.SendBuffer(header, ibyte);
            var d2 = _Client.RecevieData();
            var errormsg = _Cov.CByteToListstring(d2);
            if (errormsg[0] != "success")
            {
                return errormsg[0];
            }
            //每次提交进行更新
            ParamSp paramSp = new ParamSp();
            // Only the first row's codeid reaches the procedure.
            paramSp.Name("whorderupdatev1").Parameter("codeid", rows[0]["codeid"]);
            var databyte = _Cov.CParamSpByte(paramSp);
            header.MessageId = MessageFlg.Produce.GetHashCode();
            header.BodyLength = databyte.Length;
            _Client.SendBuffer(header, databyte);
            _Client.RecevieData();
            return "";
        }


        /// <summary>
        /// Reads every row of wh_now_order with no filter, under the Seach id, and converts the
        /// reply the same way as QueryData.
        /// </summary>
        public List<Dictionary<string, object>> GetCData()
        {
            ParamQuery paramQuery= ParamQuery.Instance().From("wh_now_order");
            var pbyte = _Cov.CParamQueryByte(paramQuery);
            MessageHeader header = new MessageHeader();
            header.MessageId = MessageFlg.Seach.GetHashCode();
            header.BodyLength = pbyte.Length;
            _Client.SendBuffer(header, pbyte);
            var d = _Client.RecevieData();
            return _Cov.CBytesListDynamic(d);
        }

        /// <summary>
        /// Runs whorderupdatesave for codeid; the reply is ignored and the result is always the
        /// empty string.
        /// </summary>
        public string UpdateOrderData(int codeid)
        {
            MessageHeader header = new MessageHeader();
            ParamSp paramSp = new ParamSp();
            paramSp.Name("whorderupdatesave").Parameter("codeid", codeid);
            var databyte = _Cov.CParamSpByte(paramSp);
            header.MessageId = MessageFlg.Produce.GetHashCode();
            header.BodyLength = databyte.Length;
            _Client.SendBuffer(header, databyte);
            _Client.RecevieData();
            return "";
        }
        /// <summary>
        /// There is no empty check: with no rows, wh_now_material is still cleared and an empty
        /// insert batch is sent before the reply is checked.
        /// </summary>
        public string GenerateMaterial(List<Dictionary<string, object>> rows,bool merge)
        {
            ParamDelete paramDelete = new ParamDelete().From("wh_now_material");
            var gbyte = _Cov.CParamDeleteByte(paramDelete);
            MessageHeader header = new MessageHeader();
            header.MessageId = MessageFlg.Delitem.GetHashCode();
            header.BodyLength = gbyte.Length;
            _Client.SendBuffer(header, gbyte);

            List<ParamInsert> paramInserts = new List<ParamInsert>();
            foreach (var d in rows)
            {
                // Only each row's autoid column is written; any other keys in the row are not
                // sent.
                ParamInsert param = new ParamInsert();
                param.Insert("wh_now_material")
                     .Column("autoid",d["autoid"]);
                paramInserts.Add(param);
            }
            var pbyte = _Cov.CListParamInsertByte(paramInserts);

            header.MessageId = MessageFlg.Additem.GetHashCode();
            header.BodyLength = pbyte.Length;
            _Client.SendBuffer(header, pbyte);
            var d2 = _Client.RecevieData();
            var errormsg = _Cov.CByteToListstring(d2);
            if (errormsg[0] != "success")
            {
                return errormsg[0];
            }
            //每次提交进行更新
            ParamSp paramSp = new ParamSp();
            // merge is sent as an integer, 1 for true and 0 for false.
            paramSp.Name("extendmaterial").Parameter("merge", merge==false?0:1);
            var databyte = _Cov.CParamSpByte(paramSp);
            header.MessageId = MessageFlg.Produce.GetHashCode();
            header.BodyLength = databyte.Length;
            _Client.SendBuffer(header, databyte);
            _Client.RecevieData();
            return "生成成功";
        }

        /// <summary>
        /// Calls delbom with the row's autoid and returns "success" whatever the reply says; a row
        /// without "autoid" throws before sending.
        /// </summary>
        public string DelBom(Dictionary<string,object> row)
        {
            ParamSp paramSp = new ParamSp().Name("delbom").Parameter("autoid", row["autoid"]);
            var databyte = _Cov.CParamSpByte(paramSp);
            MessageHeader header = new MessageHeader();
            header.MessageId = MessageFlg.Produce.GetHashCode();
            header.BodyLength = databyte.Length;
            _Client.SendBuffer(header, databyte);
            _Client.RecevieData();
            return "success";
        }

        public string AddBom(List<Dictionary<string, object>> rows)
        {
            // A separate RowToParam built with bom_now for both models maps these rows,
            // independent of the instance's _RowtoParam.
            RowToParam row = new RowToParam(new bom_now(), new bom_now());
            // Same order as UpdateOrder: clear bom_now, insert the rows, check the first reply
            // entry, then call a procedure.
            ParamDelete paramDelete = new ParamDelete().From("bom_now");
            var dbyte = _Cov.CParamDeleteByte(paramDelete);
            MessageHeader header = new MessageHeader();
            header.MessageId = MessageFlg.Delitem.GetHashCode();
            header.BodyLength = dbyte.Length;
            _Client.SendBuffer(header, dbyte);

            List<ParamInsert> paramInsert = new List<ParamInsert>();
            foreach (var d in rows)
            {
                paramInsert.Add(row.GetInsert(d));
            }
            var ibyte = _Cov.CListParamInsertByte(paramInsert);
            header.MessageId = MessageFlg.Additem.GetHashCode();
            header.BodyLength = ibyte.Length;
            _Client.SendBuffer(header, ibyte);
            var errormsg = _Cov.CByteToListstring(_Client.RecevieData());
            if (errormsg[0] != "success")
            {
                return errormsg[0];
            }

            //生成成品表
            ParamSp paramSp = new ParamSp().Name("generatebom").Parameter("id",1);
            // generatebom runs only after the inserts report success; its id argument is fixed at
            // 1 and its reply is ignored.
            var databyte = _Cov.CParamSpByte(paramSp);
            header.MessageId = MessageFlg.Produce.GetHashCode();
            header.BodyLength = databyte.Length;
            _Client.SendBuffer(header, databyte);
            _Client.RecevieData();
            return "success";

        }
    }
}
