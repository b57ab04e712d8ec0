/*
 * Builds two windows the same way: a data helper bound to one table type, a grid set up from a
 * key-to-label map, and a form that receives both. StoreMaterial feeds a ReportMateria form from
 * porderstore. Material feeds a MaterialForm from wh_material and also fills its query drop-downs.
 * Each Show reuses the single form made in the constructor.
 */
using DataSql;
using WSocke2;
using System.Collections.Generic;
using System.Windows.Forms;
namespace VallaVan
{
    public class StoreMaterial : ITable
    {
        public ReportMateria Table { get; set; }

        /// <summary>
        /// Static, so every StoreMaterial shares this one map; no key is hidden from it.
        /// </summary>
        public static Dictionary<string, string> columns = new Dictionary<string, string>(){  { "code", "货品编码" }, { "name", "货品名称" }, { "specs", "货品规格" },{ "noqty", "未交数量" } ,
            { "qty", "库存数量" } };

        public StoreMaterial(System.Windows.Forms.Form f, string text, InterFaceClientSocket client)
        {

             // Only one type is given here, unlike the helpers for orders and BOMs, which take a
             // table type and a view.
             InterFaceDataHelp db = new DataHelp(client, new porderstore());
            var g = new WHBaseGrid();

            g.SetColumns(columns);
      
            Table = new ReportMateria(f, db, g);
            Table.Text = text;

        }


        public void Show()
        {
            Table.Show();
            Table.BringToFront();
        }
    }

    public class Material : ITable
    {
        public MaterialForm Table { get; set; }

        private Dictionary<string, string> columns = new Dictionary<string, string>(){  { "orderenname", "成品图号" },{ "code", "材料编码" }, { "name", "材料名称" }  , { "specs", "材料规格" } ,
            { "unitname", "单位" }, { "orderqty","数量"  },{ "price","单价"  },{ "tradername","厂商名称"},{"isextend","是否生成采购单" },{ "sdbillcode", "速达单号" },{ "traderid", "厂商id" }
            ,{ "goodsid", "材料id" },{ "storeid", "仓库id" },{ "autoid", "采购id" },{ "unitid", "单位id" },{ "billcode", "采购单号" },{ "orderautoid", "订单id" },{ "orderbillcode", "订单编码" },{ "ordercontract", "整机号" }
            ,{ "ordercode", "成品编码" },{ "remark2", "备注2" },{ "remark1", "备注1" }, { "createtime", "生成时间" } };

        private Dictionary<string, string> querycolumns = new Dictionary<string, string>() { { "orderbillcode", "订单单号" }, { "billcode", "采购单号" },{ "ordercontract", "整机号" }, { "code", "货品编码" }, { "name", "货品名称" }, { "specs", "货品规格" }, { "ordercode", "成品编码" }, { "tradername", "厂商名称" } , { "sdbillcode", "速达单号" }};
        /// <summary>
        /// The hidden keys are the ids plus the order billcode and contract, all present in the map
        /// above.
        /// </summary>
        private List<string> columnshide = new List<string>() { "autoid", "orderautoid", "orderbillcode", "ordercontract", "goodsid", "storeid", "unitid", "traderid" };
        public Material(System.Windows.Forms.Form f, string text, InterFaceClientSocket client )
        {

            var db = new DataHelp(client, new wh_material());
            var g = new WHBaseGrid();
            g.SetColumns(columns);
             g.SetColumnsHide(columnshide);
            Table = new MaterialForm(f, db, g);
            Table.Text = text;
            // The same query map fills both drop-down slots, 0 and 1, so both offer the same nine
            // fields.
            Table.SetQueryCombobox(querycolumns, 0);
           
            Table.SetQueryCombobox(querycolumns, 1);
        }


        public void Show()
        {
            Table.Show();
            Table.BringToFront();
        }
    }
}
