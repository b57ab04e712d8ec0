/*
 * Exercises the customer-order window and DataHelp on wh_order and its view: queries, Excel
 * import, the order-number lookup, new orders, order changes, edits, BOM extension, the BOM tree
 * and change records. Open empties the tables and seeds orders SO-1 and SO-2 with four lines, and
 * Bom adds goods and a BOM where a test needs one. Each test acts through the window, its grid or
 * direct DataHelp calls over a client of the shared server, then checks the tables with SQL.
 * Dialogs the window shows are closed through ClosingDialogs so the test doesn't block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OfficeOpenXml;
using VallaVan;
using WSocke2;
using Xunit;

namespace Tests
{
    /// <summary>客户订单: the customer-order window's jobs, as the window calls DataHelp and its grid.</summary>
    [Collection("server")]
    public class OrderTest
    {
        static Dictionary<string, object> Line(string contract, string componentno, object childper)
        {
            // codeid is the string "1"; childper is kept as passed, so tests can feed numbers,
            // numeric strings or words.
            return new Dictionary<string, object> { { "contract", contract }, { "componentno", componentno }, { "childper", childper }, { "codeid", "1" } };
        }

        /// <summary>Order SO-1 with three lines, as a window opens it.</summary>
        static (ClientSocket, OrderInsert, DataHelp) Open()
        {
            Harness.Clear();
            Harness.Sql("insert into wh_ordercode (billcode, ordername) values ('SO-1', 'first'), ('SO-2', 'second')");
            // SO-1 is autoid 1 with DRW-1 ×10 (version A), D2 ×3 marked changed and D3 ×4 of
            // contract C2; SO-2 is autoid 2 with D4 ×5.
            Harness.Sql("insert into wh_order (codeid, contract, componentno, childper, vsion, ischange) values " +
                        "(1, 'C1', 'DRW-1', 10, 'A', 0), (1, 'C1', 'D2', 3, null, 1), (1, 'C2', 'D3', 4, null, 0), (2, 'C1', 'D4', 5, null, 0)");
            var c = Harness.Connect();
            // The DataHelp is bound to wh_order and to v_wh_order.
            return (c, new OrderInsert(new Form(), "客户订单", c), new DataHelp(c, new wh_order(), new v_wh_order()));
        }

        /// <summary>A goods DRW-1 whose BOM (version A) has a part S1 of two M2 and three M1.</summary>
        static void Bom()
        {
            Harness.Sql("insert into l_goods (code, name, specs, enname) values ('P1', 'product', 'big', 'DRW-1'), ('M1', 'plate', '2mm', null), ('M2', 'screw', 'M4', null), ('S1', 'frame', 'x', null)");
            // Goods autoids are P1 1, M1 2, M2 3, S1 4. BOM row 1 is the version-A root for P1;
            // rows 2–4 put S1 ×2 and M1 ×3 under it and M2 ×5 under S1.
            Harness.Sql("insert into bom (parentid, goodsid, vsion, qty) values (0, 1, 'A', 1)");
            Harness.Sql("insert into bom (parentid, goodsid, qty) values (1, 4, 2), (1, 2, 3), (2, 3, 5)");
        }

        static int Id(string componentno)
        {
            // autoid is an integer column, so the boxed value unboxes as int.
            return (int)Harness.One("select autoid from wh_order where componentno = @p0", componentno);
        }

        [Fact]
        public void QueryOnTwoConditionsColoursChangedLines()
        {
            var (c, oi, _) = Open();
            Harness.Field<TextBox>(oi.Table, "_textbox_Query_val").Text = "SO-1";
            // The second condition's field and operator are picked by index; the expected rows
            // show it keeps contract C1 lines.
            Harness.Field<ComboBox>(oi.Table, "_combobox_item_name1").SelectedIndex = 1;
            Harness.Field<ComboBox>(oi.Table, "_combobox_QueryConditions1").SelectedIndex = 1;
            Harness.Field<TextBox>(oi.Table, "_textbox_Query_val1").Text = "C1";
            oi.Table.QueryLoadData();
            var rows = oi.Table._WHGrid.Grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).ToList();
            // D3 of contract C2 and SO-2's D4 are filtered out.
            Assert.Equal(new object[] { "DRW-1", "D2" }, rows.Select(r => r.Cells["componentno"].Value));
            // D2 has ischange 1 and is coloured; DRW-1 has 0 and isn't.
            Assert.Equal(Color.LightBlue, rows[1].DefaultCellStyle.BackColor);
            Assert.NotEqual(Color.LightBlue, rows[0].DefaultCellStyle.BackColor);
            c.CloseClient();
        }

        [Fact]
        public void ExcelImportRefusesNonNumericQuantitiesAndZeroesStruckRows()
        {
            var path = Path.Combine(Path.GetTempPath(), "order-import.xlsx");
            void Write(string quantity)
            {
                // The file is deleted first because an ExcelPackage over an existing file loads it
                // instead of starting empty.
                File.Delete(path);
                using (var p = new ExcelPackage(new FileInfo(path)))
                {
                    var ws = p.Workbook.Worksheets.Add("order");
                    var head = new[] { "Contract", "Group", "Material", "Component No", "ComponentText", "ChildPer", "BoxNumber", "Notes" };
                    for (int j = 0; j < 8; j++) ws.Cells[1, j + 1].Value = head[j];
                    ws.Cells[2, 1].Value = "C1"; ws.Cells[2, 4].Value = "D1"; ws.Cells[2, 6].Value = "5";
                    // Row 3 has its component number struck through and a quantity chosen per run.
                    ws.Cells[3, 1].Value = "C1"; ws.Cells[3, 4].Value = "D2"; ws.Cells[3, 6].Value = quantity;
                    ws.Cells[3, 4].Style.Font.Strike = true;
                    p.Save();
                }
            }
            // No client is given: reading the sheet needs no server.
            var db = new DataHelp(null, new wh_order(), new v_wh_order());

            Write("2");
            var rows = db.GetExcelOrderData(path, 8);
            // Row 2's quantity stays the string "5"; the struck row 3 gets the int 0.
            Assert.Equal(new object[] { "5", 0 }, rows.Select(r => r["childper"]));
            Assert.Equal("D1", rows[0]["componentno"]);

            Write("two");
            // A non-numeric quantity is refused even on the struck row: one row comes back holding
            // the error for sheet row 3, and that row is filled solid in the saved file.
            Assert.Equal("excel行: 3 数量值异常\n", Assert.Single(db.GetExcelOrderData(path, 8))["error"]);
            using (var p = new ExcelPackage(new FileInfo(path)))
            {
                Assert.Equal(OfficeOpenXml.Style.ExcelFillStyle.Solid, p.Workbook.Worksheets[1].Cells[3, 1].Style.Fill.PatternType);
            }

            File.Delete(path);
            using (var p = new ExcelPackage(new FileInfo(path)))
            {
                p.Workbook.Worksheets.Add("empty");
                p.Save();
            }
            // A workbook with only an empty sheet yields null, after a dialog that ClosingDialogs
            // closes.
            Harness.ClosingDialogs(() => Assert.Null(db.GetExcelOrderData(path, 8)));
        }

        [Fact]
        public void OrderNumberLookupFillsTheBox()
        {
            var (c, oi, _) = Open();
            var lookup = (QueryData)oi.Table.QueryForm["orderbillcode"];
            // Searches the lookup for SO-2, then double-clicks its first row.
            lookup.SetControlValue("SO-2");
            lookup.Table.QueryLoadData();
            lookup.Table.CellDoubleClickAction(null, new DataGridViewCellEventArgs(2, 0));
            var box = Harness.Field<TextBox>(oi.Table, "textboxcodeid");
            Assert.Equal("SO-2 second", box.Text);
            // The box shows code and name, and its Tag holds SO-2's autoid 2.
            Assert.Equal(2, box.Tag);
            c.CloseClient();
        }

        [Fact]
        public void NewOrderSavesTheLinesAndItsFirstChangeRecord()
        {
            var (c, oi, db) = Open();
            Harness.Sql("insert into wh_ordercode (billcode) values ('SO-3')");
            // Picks order SO-3, autoid 3, as the lookup would fill the code box.
            oi.Table.CallBackSetTextBoxValue(new Dictionary<string, object> { { "billcode", "SO-3" }, { "ordername", "" }, { "autoid", 3 } });
            var grid = oi.Table._WHGrid;
            grid.SetRows(new List<Dictionary<string, object>> { Line("C1", "D1", "five"), Line("C1", "D2", 0) });
            // The non-numeric "five" makes the add fail: both rows stay and no change record is
            // written.
            Harness.ClosingDialogs(() => oi.Table.AddOrderClick(null, null));
            Assert.Equal(2, grid.GetRows().Count);
            Assert.Equal(0L, Harness.One("select count(*) from wh_node_order"));

            grid.Grid.Rows[0].Cells["childper"].Value = "5";
            // With 5 the add succeeds, clears the grid, sets itemcount to 2 and writes change
            // record 1 with one row per line.
            Harness.ClosingDialogs(() => oi.Table.AddOrderClick(null, null));
            Assert.Empty(grid.GetRows());
            Assert.Equal(2, Harness.One("select itemcount from wh_ordercode where autoid = 3"));
            Assert.Equal(2L, Harness.One("select count(*) from wh_node_order where codeid = 3 and orderitems = 1"));
            Assert.NotEmpty(db.QueryData(Harness.Where("codeid", "equals", "3")));
            c.CloseClient();
        }

        [Fact]
        public void OrderChangeStagesTheNewVersionAndItsSaveAppliesIt()
        {
            var (c, _, db) = Open();
            // An empty list is refused with a message before anything is staged.
            Assert.Equal("数据为空无法比对", db.UpdateOrderNewData(new List<Dictionary<string, object>>()));
            // Staged against order 1: DRW-1 ×10 is unchanged, D2 goes from 3 to 7, and D9 of
            // contract C3 is new.
            db.UpdateOrderNewData(new List<Dictionary<string, object>> { Line("C1", "DRW-1", "10"), Line("C1", "D2", "7"), Line("C3", "D9", "1") });
            var change = new OrderDataChange(new Form());
            // GetCData reads the staged rows back for the change window.
            change.Table._WHGrid.SetRows(db.GetCData());
            var staged = change.Table._WHGrid.GetRows();
            Assert.Equal(new object[] { 0, 1, 1 }, new[] { "DRW-1", "D2", "D9" }.Select(k => staged.Single(r => k.Equals(r["componentno"]))["ischange"]));

            // Applying to codeid 1 updates D2, appends D9, keeps D3 though the input lacked it,
            // and empties the staging table.
            db.UpdateOrderData(1);
            var lines = Harness.Sql("select componentno, childper, ischange from wh_order where codeid = 1 order by autoid");
            Assert.Equal(new object[] { "DRW-1", "D2", "D3", "D9" }, lines.Select(r => r["componentno"]));
            Assert.Equal(7m, lines[1]["childper"]);
            Assert.Equal(new object[] { 0, 1, 0, 1 }, lines.Select(r => r["ischange"]));
            Assert.Equal(0L, Harness.One("select count(*) from wh_now_order"));
            c.CloseClient();
        }

        [Fact]
        public void UpdateOrderStagesAndAppliesAtOnce()
        {
            var (c, _, db) = Open();
            Assert.Equal("数据为空无法比对", db.UpdateOrder(new List<Dictionary<string, object>>()));
            // A word as quantity fails and leaves D3 at 4 and unchanged; 8 then applies at once
            // and marks it changed.
            Assert.NotEqual("success", db.UpdateOrder(new List<Dictionary<string, object>> { Line("C2", "D3", "eight") }));
            Assert.Equal(new object[] { 4m, 0 }, Harness.Sql("select childper, ischange from wh_order where componentno = 'D3'")[0].Values);
            Assert.Equal("success", db.UpdateOrder(new List<Dictionary<string, object>> { Line("C2", "D3", "8") }));
            Assert.Equal(new object[] { 8m, 1 }, Harness.Sql("select childper, ischange from wh_order where componentno = 'D3'")[0].Values);
            c.CloseClient();
        }

        [Fact]
        public void EditAndDeleteLinesButNotAnExtendedOne()
        {
            var (c, oi, db) = Open();
            // D2 is marked extended, so it must survive deletion.
            Harness.Sql("update wh_order set isextend = 1 where componentno = 'D2'");
            var grid = oi.Table._WHGrid;
            oi.Table.SetGridRows(db.QueryData(Harness.Where("codeid", "equals", "1")));
            // SelectAll toggles: the first call checks all three lines, the second clears them.
            grid.SelectAll();
            Assert.Equal(3, grid.GetSelectRows().Count);
            grid.SelectAll();
            Assert.Empty(grid.GetSelectRows());

            DataGridViewRow Row(string componentno) => grid.Grid.Rows.Cast<DataGridViewRow>().First(r => componentno.Equals(r.Cells["componentno"].Value));
            Row("D3").Cells["notes"].Value = "urgent";
            Row("DRW-1").Cells["CheckBoxColumn"].Value = true;
            Row("D2").Cells["CheckBoxColumn"].Value = true;
            grid.ActionDelRows();
            // DRW-1 is deleted, D2 is kept because it is extended, and D3 saves its new notes.
            Assert.Equal("保存成功", db.SaveChanges(grid.GetChangeRows()));
            // Rows without an autoid, sent as update and delete, change no line: D3 keeps "urgent"
            // and nothing more is removed.
            var keyless = new List<Dictionary<string, object>> { new Dictionary<string, object> { { "notes", "every" } } };
            db.SaveChanges(new Dictionary<string, List<Dictionary<string, object>>> { { "ins", new List<Dictionary<string, object>>() }, { "upd", keyless }, { "del", keyless } });
            var lines = Harness.Sql("select componentno, notes from wh_order where codeid = 1 order by autoid");
            Assert.Equal(new object[] { "D2", "D3" }, lines.Select(r => r["componentno"]));
            Assert.Equal("urgent", lines[1]["notes"]);
            c.CloseClient();
        }

        [Fact]
        public void ExtendingALineMultipliesTheBomDownToItsLeaves()
        {
            var (c, _, db) = Open();
            Bom();
            var rows = db.QueryData(Harness.Where("componentno", "equals", "DRW-1"));
            // DRW-1 ×10 is matched to goods P1 by its enname; only leaves are written: M1 10 × 3 =
            // 30 and M2 10 × 2 × 5 = 100 through S1.
            Assert.Equal("success", db.ExtendOrder(rows));
            var material = Harness.Sql("select orderbillcode, ordercontract, ordercode, orderenname, code, name, orderqty from wh_material order by code");
            Assert.Equal(new object[] { "SO-1", "C1", "P1", "DRW-1", "M1", "plate", 30m }, material[0].Values);
            Assert.Equal(new object[] { "M2", 100m }, new[] { material[1]["code"], material[1]["orderqty"] });
            // The line is marked extended, with execqty set to its 10.
            Assert.Equal(new object[] { 1, 10m }, Harness.Sql("select isextend, execqty from wh_order where componentno = 'DRW-1'")[0].Values);
            c.CloseClient();
        }

        [Fact]
        public void ALineIsExtendedOnceAndOneWithoutGoodsStays()
        {
            var (c, _, db) = Open();
            Bom();
            var rows = db.QueryData(Harness.Where("codeid", "equals", "1"));
            db.ExtendOrder(rows);
            // The second call adds nothing: DRW-1 is already extended, and D2 and D3 match no
            // goods.
            db.ExtendOrder(rows);
            // Two material rows, the leaves M1 and M2 of the single extension.
            Assert.Equal(2L, Harness.One("select count(*) from wh_material"));
            Assert.Equal(0L, Harness.One("select count(*) from wh_order where codeid = 1 and isextend = 1 and componentno <> 'DRW-1'"));
            c.CloseClient();
        }

        [Fact]
        public void RefreshLetsALineBeExtendedAgain()
        {
            var (c, _, db) = Open();
            // Every line is marked extended first, so only the reset line is found open.
            Harness.Sql("update wh_order set isextend = 1");
            db.QueryData("updateflg", new Dictionary<string, object> { { "tablename", "wh_order" }, { "autoid", Id("D2") } });
            Assert.Equal(new object[] { "D2" }, Harness.Sql("select componentno from wh_order where isextend = 0").Select(r => r["componentno"]));
            c.CloseClient();
        }

        [Fact]
        public void DrawingNumberShowsItsBomTree()
        {
            var (c, oi, db) = Open();
            Bom();
            oi.Table.SetGridRows(db.QueryData(Harness.Where("componentno", "equals", "DRW-1")));
            // The tree window is filled from the grid's first row, DRW-1.
            Assert.True(oi.Table.QueryForm["tree"].LoadTreeData(oi.Table._WHGrid.GetRow(0)));
            // Reaches the tree window's private Table, then that form's private tree control.
            var tree = Harness.Field<TreeView>(Harness.Field<BaseTreeForm>(oi.Table.QueryForm["tree"], "Table"), "_tree");
            var root = Assert.Single(tree.Nodes.Cast<TreeNode>());
            Assert.StartsWith("P1", root.Text);
            // Root P1 holds S1, with one node (M2), and M1, with none; the M2 node ends with its
            // quantity 5.
            Assert.Equal(new[] { 1, 0 }, root.Nodes.Cast<TreeNode>().Select(n => n.Nodes.Count));
            Assert.EndsWith("用量：5", root.Nodes[0].Nodes[0].Text);
            c.CloseClient();
        }

        [Fact]
        public void BackSwitchesTheOrderToAChangeRecord()
        {
            var (c, oi, db) = Open();
            // Change record 1 snapshots order 1's three lines; after two are deleted, record 2
            // snapshots the one left.
            db.QueryData("addordernodes", new Dictionary<string, object> { { "codeid", 1 } });
            Harness.Sql("delete from wh_order where componentno <> 'DRW-1'");
            db.QueryData("addordernodes", new Dictionary<string, object> { { "codeid", 1 } });
            oi.Table.SetGridRows(db.QueryData(Harness.Where("codeid", "equals", "1")));

            // Back opens the change-record lookup with its query box disabled.
            oi.Table.ButBackClick(null, null);
            var lookup = (QueryData)oi.Table.QueryForm["ordernode"];
            Assert.False(Harness.Field<TextBox>(lookup.Table, "_textbox_Query_val").Enabled);
            lookup.Table.QueryLoadData();
            var records = lookup.Table._WHGrid.GetRows();
            Assert.Equal(new object[] { 3, 1 }, records.OrderBy(r => r["orderitems"]).Select(r => r["itemqty"]));

            var first = records.Single(r => (int)r["orderitems"] == 1);
            // Going back to record 1 restores order 1 to its three lines.
            var reply = db.QueryData("ordernodes", new Dictionary<string, object> { { "orderitems", first["orderitems"] }, { "autoid", first["autoid"] } });
            Assert.Equal("success", reply[0]["flg"]);
            Assert.Equal(3L, Harness.One("select count(*) from wh_order where codeid = 1"));
            // A record number that doesn't match the autoid fails and leaves order 1 as it is.
            reply = db.QueryData("ordernodes", new Dictionary<string, object> { { "orderitems", 9 }, { "autoid", first["autoid"] } });
            Assert.NotEqual("success", reply[0]["flg"]);
            Assert.Equal(3L, Harness.One("select count(*) from wh_order where codeid = 1"));
            c.CloseClient();
        }
    }
}
