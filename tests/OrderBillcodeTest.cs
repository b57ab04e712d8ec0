using System.Collections.Generic;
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
            var grid = new OrderBillcode(new Form(), "单号录入", client).Table._WHGrid;
            var db = new DataHelp(client, new wh_ordercode());
            grid.SetRow(new Dictionary<string, object> { { "billcode", "SO-1" }, { "ordername", "first" } });
            grid.SetRow(new Dictionary<string, object> { { "billcode", "SO-2" }, { "ordername", "second" } });
            grid.SetRow(new Dictionary<string, object> { { "billcode", "X-3" }, { "ordername", "third" } });
            Assert.Equal("保存成功", db.SaveChanges(grid.GetChangeRows()));
            grid.ClearGridData();

            grid.SetRows(db.QueryData(Harness.Where("billcode", "like", "SO-")));
            Assert.Equal(2, grid.GetRows().Count);
            Assert.Single(db.QueryData(Harness.Where("ordername", "equals", "third")));

            grid.Grid.Rows[0].Cells["ordername"].Value = "changed";
            grid.Grid.Rows[1].Cells["CheckBoxColumn"].Value = true;
            grid.ActionDelRows();
            Assert.Equal("保存成功", db.SaveChanges(grid.GetChangeRows()));

            var rows = Harness.Sql("select billcode, ordername from wh_ordercode order by billcode");
            Assert.Equal(2, rows.Count);
            Assert.Equal("changed", rows[0]["ordername"]);
            Assert.Equal("X-3", rows[1]["billcode"]);
            client.CloseClient();
        }
    }
}
