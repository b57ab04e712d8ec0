/*
 * Runs the order-number window's grid and DataHelp on wh_ordercode through one add, query, edit,
 * delete and save cycle, checking the table after the saves.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VallaVan;
using Xunit;

namespace Tests
{
    [Collection("server")]
    public class OrderBillcodeTest
    {
        [Fact]
        public void QueriesAddsEditsAndDeletesOrderNumbers()
        {
            Harness.Clear();
            var client = Harness.Connect();
            // Table is cast to DetailDataForm so SaveData can be called directly.
            var form = (DetailDataForm)new OrderBillcode(new Form(), "单号录入", client).Table;
            var grid = form._WHGrid;
            var db = new DataHelp(client, new wh_ordercode());
            grid.SetRow(new Dictionary<string, object> { { "billcode", "SO-1" }, { "ordername", "first" } });
            grid.SetRow(new Dictionary<string, object> { { "billcode", "SO-2" }, { "ordername", "second" } });
            grid.SetRow(new Dictionary<string, object> { { "billcode", "X-3" }, { "ordername", "third" } });
            // Three new rows are saved as inserts through DataHelp.
            Assert.Equal("保存成功", db.SaveChanges(grid.GetChangeRows()));
            grid.ClearGridData();

            // The like search on SO- loads two of the three; X-3 stays out of the grid, so later
            // steps leave it untouched.
            grid.SetRows(db.QueryData(Harness.Where("billcode", "like", "SO-")));
            Assert.Equal(2, grid.GetRows().Count);
            Assert.Single(db.QueryData(Harness.Where("ordername", "equals", "third")));

            grid.Grid.Rows[0].Cells["ordername"].Value = "changed";
            grid.Grid.Rows[1].Cells["CheckBoxColumn"].Value = true;
            grid.SetRow(new Dictionary<string, object> { { "billcode", "SO-9" } });
            grid.SetRow(new Dictionary<string, object> { { "billcode", "SO-10" }, { "CheckBoxColumn", true } });
            // Only SO-2, a saved row, becomes a delete; SO-10 is new, so deleting it just drops
            // it.
            grid.ActionDelRows();
            Assert.Single(grid.GetChangeRows()["del"]);

            // A save that fails keeps the rows; saved again, each new row goes in once.
            grid.Grid.Rows[0].Cells["createtime"].Value = "soon";
            // An unparseable createtime makes SaveData fail; its dialog is closed and SO-1 and
            // SO-9 stay in the grid.
            Harness.ClosingDialogs(form.SaveData);
            Assert.Equal(2, grid.GetRows().Count);
            grid.Grid.Rows[0].Cells["createtime"].Value = "2026-01-02";
            Harness.ClosingDialogs(form.SaveData);
            Assert.Empty(grid.GetRows());

            var rows = Harness.Sql("select billcode, ordername from wh_ordercode order by billcode");
            // SO-2 is gone, SO-10 never reached the table, and SO-1 keeps its edit.
            Assert.Equal(new object[] { "SO-1", "SO-9", "X-3" }, rows.Select(r => r["billcode"]));
            Assert.Equal("changed", rows[0]["ordername"]);
            client.CloseClient();
        }
    }
}
