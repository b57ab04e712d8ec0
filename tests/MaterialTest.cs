/*
 * Checks the purchase-material window, the DataHelp calls it makes on wh_material, and the
 * open-quantity report against a live database. Each test empties the tables and seeds material
 * lines through Open, acts through the window, its grid or DataHelp over a client of the shared
 * server, then reads the tables back with SQL and closes the client. Quantity columns come back as
 * decimals, hence values such as 4m and 10m in the asserts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VallaVan;
using WSocke2;
using Xunit;

namespace Tests
{
    /// <summary>采购单据 and 未交数量: the purchase-material window and the report.</summary>
    [Collection("server")]
    public class MaterialTest
    {
        /// <summary>Material lines of orders SO-1 and SO-2; M2 of trader 7 is generated already.</summary>
        static (ClientSocket, Material, DataHelp) Open()
        {
            Harness.Clear();
            // Autoids 1–4 in order: SO-1 has M1 ×4, the generated M2 ×5 (isextend 1) and M1 ×6,
            // all for trader 7; SO-2 has M3 ×2 for trader 8.
            Harness.Sql("insert into wh_material (orderbillcode, goodsid, code, traderid, tradername, orderqty, isextend) values " +
                        "('SO-1', 1, 'M1', 7, 'Acme', 4, 0), ('SO-1', 2, 'M2', 7, 'Acme', 5, 1), ('SO-1', 1, 'M1', 7, 'Acme', 6, 0), ('SO-2', 3, 'M3', 8, 'Bolt', 2, 0)");
            var c = Harness.Connect();
            // The window and the DataHelp share one client; the DataHelp is bound to wh_material.
            return (c, new Material(new Form(), "采购单据", c), new DataHelp(c, new wh_material()));
        }

        static List<Dictionary<string, object>> Lines(DataHelp db, string code)
        {
            // The tests expect a like search on 'M' to return all four seeded lines.
            return db.QueryData(Harness.Where("code", "like", code));
        }

        [Fact]
        public void QueryHidesGeneratedLinesWhenAsked()
        {
            var (c, m, _) = Open();
            Harness.Field<TextBox>(m.Table, "_textbox_Query_val").Text = "SO-1";
            // With the generated-data box checked, the SO-1 query leaves out M2 and gives
            // quantities 4 and 6, sorted because row order isn't asserted.
            Harness.Field<CheckBox>(m.Table, "_checkbox_GeneratedData").Checked = true;
            m.Table.QueryLoadData();
            Assert.Equal(new object[] { 4m, 6m }, m.Table._WHGrid.GetRows().Select(r => r["orderqty"]).OrderBy(q => q));
            Harness.Field<CheckBox>(m.Table, "_checkbox_GeneratedData").Checked = false;
            m.Table.QueryLoadData();
            // Unchecked, all three SO-1 lines come back and the generated M2 row is coloured light
            // blue.
            var generated = m.Table._WHGrid.Grid.Rows.Cast<DataGridViewRow>().Single(r => "M2".Equals(r.Cells["code"].Value));
            Assert.Equal(Color.LightBlue, generated.DefaultCellStyle.BackColor);
            Assert.Equal(3, m.Table._WHGrid.GetRows().Count);
            c.CloseClient();
        }

        [Fact]
        public void EditAndDeleteLinesButNotAGeneratedOne()
        {
            var (c, m, db) = Open();
            var grid = m.Table._WHGrid;
            grid.SetRows(Lines(db, "M"));
            grid.SelectAll();
            // Every row is checked, then M3 is unchecked and edited, so it is saved as an update
            // instead of a delete.
            foreach (DataGridViewRow r in grid.Grid.Rows)
                if ("M3".Equals(r.Cells["code"].Value)) { r.Cells["CheckBoxColumn"].Value = false; r.Cells["tradername"].Value = "Nuts"; }
            grid.ActionDelRows();
            Assert.Equal("保存成功", db.SaveChanges(grid.GetChangeRows()));
            var rows = Harness.Sql("select code, tradername from wh_material order by code");
            // Both M1 lines are gone; M2 was checked too but survives as a generated line, and M3
            // holds the new trader name.
            Assert.Equal(new object[] { "M2", "M3" }, rows.Select(r => r["code"]));
            Assert.Equal("Nuts", rows[1]["tradername"]);
            c.CloseClient();
        }

        [Fact]
        public void PurchaseOrdersOneDetailLinePerMaterialLine()
        {
            var (c, _, db) = Open();
            // Merge off: one purchase order per trader, coded PO-date-0001 and -0002 in billid
            // order, and one detail line per material line.
            Assert.Equal("生成成功", db.GenerateMaterial(Lines(db, "M"), false));
            var code = "PO-" + DateTime.Now.ToString("yyyyMMdd") + "-";
            var orders = Harness.Sql("select billid, billcode, traderid, billstate from p_order order by billid");
            Assert.Equal(new object[] { code + "0001", code + "0002" }, orders.Select(r => r["billcode"]));
            Assert.Equal(new object[] { 7, 8 }, orders.Select(r => r["traderid"]));
            var details = Harness.Sql("select billid, itemno, goodsid, quantity, disc from p_orderdetail order by billid, itemno");
            // Trader 7 gets M1 ×4 and ×6 as items 1 and 2, trader 8 gets M3 ×2 as item 1; the
            // already generated M2 is not bought again, so there are three details, not four.
            Assert.Equal(new object[] { 4m, 6m, 2m }, details.Select(r => r["quantity"]));
            Assert.Equal(new object[] { 1, 2, 1 }, details.Select(r => r["itemno"]));
            Assert.All(details, r => Assert.Equal(100, r["disc"]));
            // Each purchased line carries its order's code and is now marked generated.
            var lines = Harness.Sql("select code, billcode, isextend from wh_material where code <> 'M2' order by autoid");
            Assert.Equal(new object[] { code + "0001", code + "0001", code + "0002" }, lines.Select(r => r["billcode"]));
            Assert.All(lines, r => Assert.Equal(1, r["isextend"]));
            c.CloseClient();
        }

        [Fact]
        public void MergedPurchaseOrderSumsOneGoods()
        {
            var (c, _, db) = Open();
            // Merge on, for the two M1 lines of one trader: a single detail for goods 1 with 4 + 6
            // = 10.
            db.GenerateMaterial(Lines(db, "M1"), true);
            var detail = Assert.Single(Harness.Sql("select goodsid, quantity from p_orderdetail"));
            Assert.Equal(new object[] { 1, 10m }, detail.Values);
            c.CloseClient();
        }

        [Fact]
        public void RefreshLetsAGeneratedLineBeGeneratedAgain()
        {
            var (c, _, db) = Open();
            var generated = Lines(db, "M2")[0];
            // updateflg with the table name and M2's autoid clears its generated flag, leaving no
            // generated line.
            db.QueryData("updateflg", new Dictionary<string, object> { { "tablename", "wh_material" }, { "autoid", generated["autoid"] } });
            Assert.Equal(0L, Harness.One("select count(*) from wh_material where isextend = 1"));
            c.CloseClient();
        }

        [Fact]
        public void OpenLinesTakeTheLastTraderOfTheirGoods()
        {
            var (c, _, db) = Open();
            // Adds a generated M1 line (autoid 5) for trader 9 and an open M2 line (autoid 6) for
            // trader 5.
            Harness.Sql("insert into wh_material (goodsid, code, traderid, tradername, isextend) values (1, 'M1', 9, 'Last', 1), (2, 'M2', 5, 'Open', 0)");
            db.QueryData("generategoodstrader", new Dictionary<string, object> { { "id", 1 } });
            var open = Harness.Sql("select code, traderid, tradername from wh_material where isextend = 0 order by autoid");
            Assert.Equal(new object[] { "Last", "Last", "Bolt", "Acme" }, open.Select(r => r["tradername"]));
            Assert.Equal(new object[] { 9, 9, 8, 7 }, open.Select(r => r["traderid"]));
            c.CloseClient();
        }

        [Fact]
        public void ReportSumsOpenAndReceivedQuantitiesOfTheDays()
        {
            Harness.Clear();
            Harness.Sql("insert into l_goods (code, name, specs) values ('M1', 'plate', '2mm'), ('M2', 'screw', 'M4')");
            // Orders 1, 2 and 4 are dated today, only order 2 in state 1; order 3 is two days old.
            Harness.Sql("insert into p_order (billid, billdate, billstate) values (1, now(), 0), (2, now(), 1), (3, now() - interval '2 days', 0), (4, now(), 0)");
            Harness.Sql("insert into p_orderdetail (billid, itemno, goodsid, quantity) values (1, 1, 1, 2), (2, 1, 1, 3), (3, 1, 1, 7), (4, 1, 1, 1), (4, 2, 2, 5)");
            var c = Harness.Connect();
            var report = new StoreMaterial(new Form(), "未交数量", c);
            report.Table.SearchClick(null, null);
            var rows = report.Table._WHGrid.GetRows();
            // M1: noqty 2 + 1 = 3 from orders 1 and 4, qty 3 from order 2; the 7 of older order 3
            // is in neither sum.
            Assert.Equal(new object[] { "M1", "plate", "2mm", 3m, 3m }, new[] { "code", "name", "specs", "noqty", "qty" }.Select(k => rows[0][k]));
            // M2 has only its noqty 5; qty shows 0, not null.
            Assert.Equal(new object[] { "M2", 5m, 0m }, new[] { "code", "noqty", "qty" }.Select(k => rows[1][k]));
            c.CloseClient();
        }
    }
}
