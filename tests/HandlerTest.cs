/*
 * Sends each server message type the way the client does: a MessageFlg id with a body built by
 * Conventor, RowToParam or Harness. Each request goes through Harness.Request, and the test checks
 * the reply and then the database rows. Tests that rely on table contents start with Harness.Clear
 * and seed rows with Harness.Sql. Disconnects are detected by counting the " 断开连接" lines in the
 * fixture's server Form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DataSql;
using VallaVan;
using WSocke2;
using Xunit;

namespace Tests
{
    /// <summary>The server's message handlers, each sent as a client sends it.</summary>
    [Collection("server")]
    public class HandlerTest
    {
        readonly Conventor conv = new Conventor();
        readonly ServerFixture server;

        public HandlerTest(ServerFixture server)
        {
            this.server = server;
        }

        static List<Dictionary<string, object>> Rows(params Dictionary<string, object>[] rows)
        {
            return new List<Dictionary<string, object>>(rows);
        }

        [Fact]
        public void QueryAnswersRowsThatContainLikeValues()
        {
            Harness.Clear();
            Harness.Sql("insert into l_goods (code, name) values ('A-10', 'bolt'), ('B-10', 'nut'), ('A-20', 'bolt'), ('B-20', 'washer')");
            var c = Harness.Connect();
            // Like "-1" matches A-10 and B-10, and NoEqual "nut" drops B-10, which leaves only
            // A-10.
            var q = new ParamQuery().From("l_goods").AndWhere("code", "-1", Cp.Like).AndWhere("name", "nut", Cp.NoEqual);
            var rows = conv.CBytesListDynamic(Harness.Request(c, MessageFlg.Seach, conv.CParamQueryByte(q)));
            Assert.Equal("A-10", Assert.Single(rows)["code"]);
            // A null cp compares equal, and Select("code") limits each row to that one key.
            q = new ParamQuery().Select("code").From("l_goods").AndWhere("name", "washer", null);
            rows = conv.CBytesListDynamic(Harness.Request(c, MessageFlg.Seach, conv.CParamQueryByte(q)));
            Assert.Equal(new Dictionary<string, object> { { "code", "B-20" } }, Assert.Single(rows));
            c.CloseClient();
        }

        [Fact]
        public void InsertListIsOneTransactionThatRepliesTheError()
        {
            Harness.Clear();
            var c = Harness.Connect();
            var ok = new List<ParamInsert>
            {
                new ParamInsert().Insert("wh_ordercode").Column("billcode", "SO-1").Column("itemcount", "").Column("createtime", ""),
                new ParamInsert().Insert("wh_ordercode").Column("billcode", "SO-2").Column("itemcount", "7"),
            };
            // A list holding only "success" means every insert in it ran.
            Assert.Equal(new[] { "success" }, conv.CByteToListstring(Harness.Request(c, MessageFlg.Additem, conv.CListParamInsertByte(ok))));
            var row = Harness.Sql("select itemcount, createtime from wh_ordercode where billcode = 'SO-1'")[0];
            Assert.Equal(0, row["itemcount"]);
            Assert.IsType<DateTime>(row["createtime"]);

            var bad = new List<ParamInsert>
            {
                new ParamInsert().Insert("wh_ordercode").Column("billcode", "SO-3"),
                new ParamInsert().Insert("wh_ordercode").Column("ordername", "no number"),
            };
            var reply = conv.CByteToListstring(Harness.Request(c, MessageFlg.Additem, conv.CListParamInsertByte(bad)));
            Assert.Contains("billcode", Assert.Single(reply));
            // Only SO-1 and SO-2 remain, so SO-3 from the failed list was rolled back with it.
            Assert.Equal(2L, Harness.One("select count(*) from wh_ordercode"));
            c.CloseClient();
        }

        [Fact]
        public void AClientThatDropsIsDisconnectedAndOthersAreStillServed()
        {
            var q = conv.CParamQueryByte(ParamQuery.Instance().From("l_goods"));
            var dropped = Harness.Connect();
            Harness.Request(dropped, MessageFlg.Seach, q);
            // Counts the disconnect lines first, so one more line shows this drop.
            int gone = Harness.Messages(server.Form).Count(m => m.EndsWith(" 断开连接"));
            // Closing the raw socket without CloseClient makes the server see an abrupt drop.
            Harness.Field<Socket>(dropped, "_client").Close();
            Harness.WaitFor(() => Harness.Messages(server.Form).Count(m => m.EndsWith(" 断开连接")) > gone);
            var c = Harness.Connect();
            Assert.NotNull(conv.CBytesListDynamic(Harness.Request(c, MessageFlg.Seach, q)));
            c.CloseClient();
        }

        [Fact]
        public void TwoClientsAtOnceEachGetTheirOwnRepliesAndARequestInPiecesIsReadWhole()
        {
            Harness.Clear();
            Harness.Sql("insert into l_goods (code) values ('A'), ('B')");
            // Two clients run at the same time, each sending 30 queries, and every reply must
            // carry that client's own code.
            var clients = new[] { "A", "B" }.Select(code => Task.Run(() =>
            {
                var c = Harness.Connect();
                var q = conv.CParamQueryByte(new ParamQuery().From("l_goods").AndWhere("code", code, null));
                for (int i = 0; i < 30; i++)
                    Assert.Equal(code, Assert.Single(conv.CBytesListDynamic(Harness.Request(c, MessageFlg.Seach, q)))["code"]);
                c.CloseClient();
            })).ToArray();
            Assert.True(Task.WaitAll(clients, 20000));

            var one = Harness.Connect();
            var body = conv.CParamQueryByte(new ParamQuery().From("l_goods").AndWhere("code", "B", null));
            // The header is built by NetworkMessage.Serialize and followed by the body. It is sent
            // in pieces split at bytes 6 and 36, with pauses between them, so the server must put
            // the request together across several reads.
            var request = NetworkMessage.Serialize(new MessageHeader { MessageId = (int)MessageFlg.Seach, BodyLength = body.Length }).Concat(body).ToArray();
            var socket = Harness.Field<Socket>(one, "_client");
            foreach (var piece in new[] { request.Take(6), request.Skip(6).Take(30), request.Skip(36) })
            {
                socket.Send(piece.ToArray());
                Thread.Sleep(100);
            }
            var reply = Task.Run(() => one.RecevieData());
            Assert.True(reply.Wait(5000));
            Assert.Equal("B", Assert.Single(conv.CBytesListDynamic(reply.Result))["code"]);
            one.CloseClient();
        }

        [Fact]
        public void DeleteSendsNoReplyAndWithoutConditionEmptiesTheTable()
        {
            Harness.Clear();
            Harness.Sql("insert into l_goods (code) values ('G1'), ('G2'), ('G3')");
            var c = Harness.Connect();
            // The query on the next lines shows G1 gone, with 2 rows left.
            Harness.Request(c, MessageFlg.Delitem, conv.CParamDeleteByte(new ParamDelete().From("l_goods").Where("code", "G1")));
            var q = conv.CParamQueryByte(ParamQuery.Instance().From("l_goods"));
            Assert.Equal(2, conv.CBytesListDynamic(Harness.Request(c, MessageFlg.Seach, q)).Count);
            // A delete with no condition empties the table.
            Harness.Request(c, MessageFlg.Delitem, conv.CParamDeleteByte(new ParamDelete().From("l_goods")));
            Assert.Empty(conv.CBytesListDynamic(Harness.Request(c, MessageFlg.Seach, q)));
            c.CloseClient();
        }

        [Fact]
        public void UpdateRunsItsDeletesThroughDeldetail()
        {
            Harness.Clear();
            Harness.Sql("insert into wh_ordercode (billcode) values ('SO-1'), ('SO-2')");
            var c = Harness.Connect();
            // With true, GetSave turns each "del" row into a ParamSp, as the next line checks. The
            // save inserts SO-3, sets row 1's ordername and deletes row 2.
            var save = new RowToParam(new wh_ordercode(), new wh_ordercode()).GetSave(new Dictionary<string, List<Dictionary<string, object>>>
            {
                { "ins", Rows(new Dictionary<string, object> { { "billcode", "SO-3" } }) },
                { "upd", Rows(new Dictionary<string, object> { { "autoid", 1 }, { "ordername", "first" } }) },
                { "del", Rows(new Dictionary<string, object> { { "autoid", 2 } }) },
            }, true);
            Assert.IsType<ParamSp>(save["del"][0]);
            Assert.Equal("success", Encoding.UTF8.GetString(Harness.Request(c, MessageFlg.Update, conv.CDicListDyByte(save, true))));
            var rows = Harness.Sql("select billcode, ordername from wh_ordercode order by autoid");
            // Ordered by autoid: SO-1 (1) and SO-3 (3); SO-2 (2) is deleted.
            Assert.Equal(new object[] { "SO-1", "SO-3" }, rows.ConvertAll(r => r["billcode"]));
            Assert.Equal("first", rows[0]["ordername"]);
            c.CloseClient();
        }

        [Fact]
        public void SaveChangesIsOneTransactionThatRepliesTheError()
        {
            Harness.Clear();
            Harness.Sql("insert into wh_ordercode (billcode) values ('SO-1')");
            var c = Harness.Connect();
            var msg = new DataHelp(c, new wh_ordercode()).SaveChanges(new Dictionary<string, List<Dictionary<string, object>>>
            {
                { "ins", Rows(new Dictionary<string, object> { { "billcode", "SO-2" } }) },
                { "upd", Rows(new Dictionary<string, object> { { "autoid", 1 }, { "itemcount", "many" } }) },
                { "del", Rows() },
            });
            // itemcount "many" fails as an integer, so the reply holds that error. SO-2's insert
            // is undone and the count stays 1.
            Assert.Contains("integer", msg);
            Assert.Equal(1L, Harness.One("select count(*) from wh_ordercode"));
            c.CloseClient();
        }

        [Fact]
        public void PurchaseOrderGetsTheDaysNextNumber()
        {
            Harness.Clear();
            Harness.Sql("insert into wh_material (code) values ('M1'), ('M2')");
            var c = Harness.Connect();
            for (int i = 1; i <= 2; i++)
            {
                // Both orders are made on the same day, so they share one date-based number
                // sequence.
                var head = new ParamInsert().Insert("p_order").Column("traderid", 5).Column("billdate", DateTime.Now);
                var detail = new ParamInsert().Insert("p_orderdetail").Column("itemno", 1).Column("goodsid", 3).Column("quantity", 4);
                var line = new ParamUpdate().WhereAnd("autoid", i);
                // ParamUpdate has no method for the table, so it is set through GetData. The join
                // below expects each material row's remark1 to end up holding its order's
                // billcode.
                line.GetData().From = "wh_material";
                var body = new Dictionary<ParamInsert, Dictionary<List<ParamInsert>, List<ParamUpdate>>>
                {
                    { head, new Dictionary<List<ParamInsert>, List<ParamUpdate>> { { new List<ParamInsert> { detail }, new List<ParamUpdate> { line } } } }
                };
                Assert.Equal("success", Encoding.UTF8.GetString(Harness.Request(c, MessageFlg.extendmaterial, body)));
            }
            var code = "PO-" + DateTime.Now.ToString("yyyyMMdd") + "-";
            var orders = Harness.Sql("select o.billcode, d.disc, m.remark1 from p_order o join p_orderdetail d on d.billid = o.billid join wh_material m on m.remark1 = o.billcode order by o.billid");
            // The numbers take the form PO-yyyyMMdd-NNNN, with 0001 for the first order and 0002
            // for the second.
            Assert.Equal(new object[] { code + "0001", code + "0002" }, orders.ConvertAll(r => r["billcode"]));
            // disc 100 is stored on each detail although the client never sends it.
            Assert.All(orders, r => Assert.Equal(100, r["disc"]));
            c.CloseClient();
        }

        [Fact]
        public void BomHeadGetsItsDetailsAndADuplicateHeadIsRefused()
        {
            Harness.Clear();
            var c = Harness.Connect();
            var toParam = new RowToParam(new bom(), new bom());
            // The head travels as a dictionary whose "ins" entry is a ParamInsert. Its byte length
            // is passed to Request so the server can split it from the details that follow.
            var head = Harness.Bytes(new Dictionary<string, object>
            {
                { "ins", toParam.GetInsert(new Dictionary<string, object> { { "parentid", "0" }, { "goodsid", "1" }, { "vsion", "A" } }) }
            });
            var details = conv.CDicListDyByte(toParam.GetSave(new Dictionary<string, List<Dictionary<string, object>>>
            {
                { "ins", Rows(new Dictionary<string, object> { { "parentid", "" }, { "goodsid", "2" }, { "vsion", "A" }, { "qty", "3" } }) }
            }), false);
            var body = new byte[head.Length + details.Length];
            head.CopyTo(body, 0);
            details.CopyTo(body, head.Length);

            Assert.Equal("success", Encoding.UTF8.GetString(Harness.Request(c, MessageFlg.upbom, body, head.Length)));
            var rows = Harness.Sql("select autoid, parentid, goodsid from bom order by autoid");
            Assert.Equal(0, rows[0]["parentid"]);
            Assert.Equal(rows[0]["autoid"], rows[1]["parentid"]);

            // Sending the same head again is refused with this message, and no rows are added.
            Assert.Equal("存在相同bom母键信息增加失败", Encoding.UTF8.GetString(Harness.Request(c, MessageFlg.upbom, body, head.Length)));
            Assert.Equal(2L, Harness.One("select count(*) from bom"));
            c.CloseClient();
        }
    }
}
