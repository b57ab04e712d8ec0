/*
 * Drives the BOM window against the live server and database. Open clears the tables, seeds goods
 * and one BOM tree for P1, connects, and builds the window. Load then brings that tree in through
 * the BOM lookup. The tests press buttons, tree nodes and grid cells through Raise, which calls
 * the controls' protected event methods by reflection. They save or delete through DataHelp and
 * check the bom table directly with Harness.Sql and Harness.One.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VallaVan;
using WSocke2;
using Xunit;

namespace Tests
{
    /// <summary>bom资料: the BOM window with its BOM and goods lookups.</summary>
    [Collection("server")]
    public class BomTest
    {
        /// <summary>Goods P1 with BOM version A: a part S1 of two M2, and three M1.</summary>
        static (ClientSocket, BomData) Open()
        {
            Harness.Clear();
            Harness.Sql("insert into l_goods (code, name, specs, enname) values ('P1', 'product', 'big', 'DRW-1'), ('M1', 'plate', '2mm', 'DRW-M1'), ('M2', 'screw', 'M4', null), ('S1', 'frame', 'x', null)");
            // The numbers below assume that after Clear this head gets autoid 1 and that goods P1,
            // M1, M2 and S1 get ids 1 to 4 in insert order.
            Harness.Sql("insert into bom (parentid, goodsid, vsion, qty) values (0, 1, 'A', 1)");
            // Rows: S1 (goods 4) with qty 2 and M1 (goods 2) with qty 3 hang under the head. M2
            // (goods 3) with qty 5 hangs under autoid 2, the S1 row, which gives a two-level tree.
            Harness.Sql("insert into bom (parentid, goodsid, qty) values (1, 4, 2), (1, 2, 3), (2, 3, 5)");
            var c = Harness.Connect();
            return (c, new BomData(new Form(), "bom资料", c));
        }

        static void Raise(Control control, string method, object args)
        {
            // Finds the non-public instance method whose single parameter type matches the
            // argument's runtime type, so a click runs the same event path without showing the
            // window.
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { args.GetType() }, null).Invoke(control, new[] { args });
        }

        /// <summary>The 查询BOM lookup: query it for P1 and double-click its first row.</summary>
        static void Load(BomData bd)
        {
            // The search button is pressed first, and only then is the "bom" lookup read from
            // QueryForm.
            Raise(Harness.Field<Button>(bd.table, "_but_search"), "OnClick", System.EventArgs.Empty);
            var lookup = (QueryData)bd.table.QueryForm["bom"];
            lookup.SetControlValue("P1");
            lookup.Table.QueryLoadData();
            Assert.Equal("big", lookup.Table._WHGrid.GetRow(0)["specs"]);
            // Double-clicking row 0 picks the P1 BOM, which fills the header, the tree and the
            // parts grid.
            lookup.Table.CellDoubleClickAction(null, new DataGridViewCellEventArgs(1, 0));
        }

        [Fact]
        public void LookupLoadsTreeHeaderAndPartsAndANodeShowsItsOwn()
        {
            var (c, bd) = Open();
            Load(bd);
            var tree = Harness.Field<TreeView>(bd.table, "treeview");
            // The root node has two children, S1 and M1, which are the head's direct parts; M2
            // sits one level lower, under S1.
            Assert.Equal(2, tree.Nodes[0].Nodes.Count);
            Assert.Equal("big", Harness.Field<TextBox>(bd.table, "_textbox_specs").Text);
            // The grid holds only the root's direct parts. They are sorted before comparing
            // because their order is not asserted.
            Assert.Equal(new object[] { "M1", "S1" }, bd.table._WHGrid.GetRows().Select(r => r["code"]).OrderBy(x => x));

            var part = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text.StartsWith("S1"));
            // Clicking S1 switches the header to S1 and the grid to S1's own single part, M2.
            Raise(tree, "OnNodeMouseClick", new TreeNodeMouseClickEventArgs(part, MouseButtons.Left, 1, 0, 0));
            Assert.Equal("S1", Harness.Field<TextBox>(bd.table, "_textbox_code").Text);
            Assert.Equal(new object[] { "M2" }, bd.table._WHGrid.GetRows().Select(r => r["code"]));
            c.CloseClient();
        }

        [Fact]
        public void GoodsLookupFillsAPartWithItsSpecs()
        {
            var (c, bd) = Open();
            var grid = bd.table._WHGrid;
            // A grid row holding only qty 4; double-clicking its cell 5 opens the goods lookup.
            grid.SetRows(new List<Dictionary<string, object>> { new Dictionary<string, object> { { "qty", 4 } } });
            Raise(grid.Grid, "OnCellDoubleClick", new DataGridViewCellEventArgs(5, 0));
            var lookup = (QueryData)bd.table.QueryForm["goods"];
            lookup.SetControlValue("M1");
            lookup.Table.QueryLoadData();
            Assert.Equal("DRW-M1", lookup.Table._WHGrid.GetRow(0)["enname"]);
            // Picking M1 copies goodsid 2, code, name and specs into the row, and qty 4 is kept.
            lookup.Table.CellDoubleClickAction(null, new DataGridViewCellEventArgs(2, 0));
            var part = grid.GetRow(0);
            Assert.Equal(new object[] { 2, "M1", "plate", "2mm", 4 }, new[] { "goodsid", "code", "name", "specs", "qty" }.Select(k => part[k]));
            c.CloseClient();
        }

        [Fact]
        public void NewBomIsSavedThroughTheStagingTable()
        {
            var (c, bd) = Open();
            bd.table.AddbomClick(null, null);
            var db = new DataHelp(c, new bom(), new view_bom_parent());
            // The head is sent with an empty autoid and parentid 999, yet it is stored with
            // parentid 0.
            var head = new Dictionary<string, object> { { "autoid", "" }, { "parentid", 999 }, { "goodsid", "1" }, { "code", "P1" }, { "vsion", "B" } };
            var part = new Dictionary<string, object> { { "autoid", System.DBNull.Value }, { "parentid", System.DBNull.Value }, { "goodsid", 3 }, { "qty", "6" } };
            // A non-numeric qty makes AddBom fail, and no version B row is left, so the head's
            // insert is not kept either.
            part["qty"] = "six";
            Assert.NotEqual("success", db.AddBom(new List<Dictionary<string, object>> { head, part }));
            Assert.Equal(0L, Harness.One("select count(*) from bom where vsion = 'B'"));
            part["qty"] = "6";
            Assert.Equal("success", db.AddBom(new List<Dictionary<string, object>> { head, part }));
            var rows = Harness.Sql("select autoid, parentid, goodsid, vsion, qty from bom where vsion = 'B' order by autoid");
            Assert.Equal(new object[] { 0, 1, "B" }, new[] { "parentid", "goodsid", "vsion" }.Select(k => rows[0][k]));
            // The part was sent with a DBNull parentid but is stored under the new head's autoid,
            // and qty "6" comes back as numeric 6m.
            Assert.Equal(new object[] { rows[0]["autoid"], 3, "B", 6m }, new[] { "parentid", "goodsid", "vsion", "qty" }.Select(k => rows[1][k]));
            // The staging table bom_now is empty again after a successful save.
            Assert.Equal(0L, Harness.One("select count(*) from bom_now"));
            c.CloseClient();
        }

        [Fact]
        public void PartsOfALoadedBomAreAddedEditedAndDeleted()
        {
            var (c, bd) = Open();
            Load(bd);
            var grid = bd.table._WHGrid;
            var head = Harness.Field<WHHead>(bd.table, "_whhead").GetHeadRow();
            foreach (DataGridViewRow r in grid.Grid.Rows)
            {
                if ("M1".Equals(r.Cells["code"].Value)) r.Cells["qty"].Value = 8;
                if ("S1".Equals(r.Cells["code"].Value)) r.Cells["CheckBoxColumn"].Value = true;
            }
            // Removes the checked S1 row; the next line adds a new part, M2 with qty 1.
            grid.ActionDelRows();
            grid.SetRow(new Dictionary<string, object> { { "goodsid", 3 }, { "qty", 1 } });
            var changes = grid.GetChangeRows();
            // The new grid row has no parentid, so each inserted row takes the loaded head's
            // autoid.
            foreach (var r in changes["ins"]) r["parentid"] = head["autoid"];
            Assert.Equal("保存成功", new DataHelp(c, new bom(), new view_bom_child()).SaveChanges(changes));
            var parts = Harness.Sql("select goodsid, qty from bom where parentid = 1 order by goodsid");
            // After saving, S1 (goods 4) is gone, M1 (goods 2) now has qty 8, and the new M2
            // (goods 3) sits under parent 1.
            Assert.Equal(new object[] { 2, 3 }, parts.Select(r => r["goodsid"]));
            Assert.Equal(8m, parts[0]["qty"]);
            c.CloseClient();
        }

        [Fact]
        public void DeleteBomRemovesTheWholeTree()
        {
            var (c, bd) = Open();
            // A second version B of P1, without parts, which must survive deleting version A.
            Harness.Sql("insert into bom (parentid, goodsid, vsion) values (0, 1, 'B')");
            Load(bd);
            var root = Harness.Field<WHTree>(bd.table, "_whtree").GetBomParentRow();
            Assert.Equal("success", new DataHelp(c, new bom(), new view_bom_parent()).DelBom(root));
            // Only B's head remains: A's head, S1, M1 and the M2 below S1 are all deleted.
            Assert.Equal(new object[] { "B" }, Harness.Sql("select vsion from bom").Select(r => r["vsion"]));
            c.CloseClient();
        }
    }
}
