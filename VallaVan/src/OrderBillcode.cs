/*
 * Order-code window: a grid with autoid hidden, a data helper on wh_ordercode, and an
 * OrderBillcodeForm held through its BaseForm type, with one query drop-down over billcode and
 * ordername.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DataSql;
using WSocke2;

namespace VallaVan
{
    public class OrderBillcode : ITable
    {
        public BaseForm Table { get; set; }

        private Dictionary<string, string> column = new Dictionary<string, string>() {
            { "autoid", "id" }, { "billcode", "编码" }
            ,{ "ordername", "名称" } ,{ "remark1", "备注1" } ,{ "remark2", "备注2" } , { "createtime", "创建时间" }
        };
        public OrderBillcode(System.Windows.Forms.Form parentf, string formname, ClientSocket client)
        {

            var maingrid = new WHBaseGrid();
            maingrid.SetColumns(column);
            maingrid.SetColumnsHide(new List<string> { "autoid" });
            InterFaceDataHelp maindb = new DataHelp(client, new wh_ordercode());
            // The field is typed BaseForm, so only BaseForm members such as Text and
            // SetQueryCombobox are used through it.
            Table = new OrderBillcodeForm(parentf, maindb, maingrid);
            Table.Text = formname;
            Table.SetQueryCombobox(new Dictionary<string, string>() { { "billcode", "编码" },{ "ordername", "名称" } }, 0);
        }

        public void Show()
        {
            Table.Show();
            Table.BringToFront();
        }
    }
}
