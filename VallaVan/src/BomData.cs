/*
 * Builds the BOM window: two data helpers over the same bom type, one with the parent view and one
 * with the child view, go to a BomForm together with a configured grid. Two lookup forms, for
 * goods and for BOMs, are then stored on that form under the keys "goods" and "bom". Show brings
 * that one form forward on every call.
 */
using DataSql;
using OfficeOpenXml;
using System.Collections.Generic;
using System.Windows.Forms;
using WSocke2;

namespace VallaVan
{
    public class BomData : ITable
    {
        public BomForm table { get; set; }
        private Dictionary<string, string> head = new Dictionary<string, string>(){ { "autoid", "id" }, { "goodsid", "货品id" } , { "code", "货品编码" } , {"name","货品名称" } ,{ "specs", "规格" }, { "vsion","版本" } , { "createtime" , "创建时间"} };
        private Dictionary<string, string> columns = new Dictionary<string, string>(){  { "autoid", "id" }, { "parentid", "parentid" }, { "goodsid", "货品id" } ,{ "code", "编码" }, { "name", "名称" }  , { "specs", "规格" } , { "qty", "用量" } };

        private List<string> hidecolumns = new List<string>() { "goodsid","autoid","parentid" };
        public BomData(System.Windows.Forms.Form f, string text, WSocke2.InterFaceClientSocket client)
        {
            // The parent and child helpers differ only in the view passed second, and BomForm
            // receives them in this order.
            InterFaceDataHelp db = new DataHelp(client, new bom(), new view_bom_parent());
            InterFaceDataHelp dbchild = new DataHelp(client, new bom (), new view_bom_child());
            var g = new WHBaseGrid();
         
            g.SetColumns(columns);
            g.SetColumnsHide(hidecolumns);
            // The grid hides autoid, parentid and goodsid, so among the visible columns only qty
            // is left editable.
            g.SetColumnsDisableEdit(new List<string>() { "code", "name", "specs" });
            table = new BomForm(f,db, dbchild, g);

            table.Text = text;

            table.QueryForm.Add("goods", new QueryGoods(table, client));
            table.QueryForm.Add("bom", new QueryBom(table, client));
           
        }


        public void Show()
        {
            table.Show();
            table.BringToFront();
        }
    }
}
