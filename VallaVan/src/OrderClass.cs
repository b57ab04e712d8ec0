/*
 * Two order-line windows share the same column map. OrderInsert builds an OrderInsertForm on a
 * helper over wh_order and v_wh_order. It then stores three lookups on that form: an order-code
 * picker whose chosen row goes to CallBackSetTextBoxValue, an order-node picker whose row goes to
 * CallBackSearchNodes, and a BOM tree. OrderDataChange builds an OrderDataChangeForm with no data
 * helper and only the grid.
 */
using DataSql;
using WSocke2;
using System.Collections.Generic;
using System.Windows.Forms;

namespace VallaVan
{
    public class OrderInsert : ITable
    {
        public OrderInsertForm Table { get; set; }

        //订单录单
        private Dictionary<string, string> columns = new Dictionary<string, string>(){ { "autoid", "id" }, { "codeid", "订单id" }, { "billcode", "订单单号" }, { "contract", "整机号" }, { "material", "k值" }, { "shorttext", "k值名称" }, { "componentno", "图号" }, { "componenttext", "英文名称" }, { "childper", "数量" }, { "boxnumber", "分箱代号" }, { "notes", "notes" }, { "enableqty", "未展算数量" }, { "execqty", "展算数量" }, { "isextend", "是否下单" }, { "remark1", "备注1" }, { "vsion", "版本" }, { "remark", "备注" },{ "remark2", "备注2" }, { "ischange", "订单是否变更" }, { "createtime", "生成时间" } };

        /// <summary>
        /// Only the two ids are hidden; ischange and every other column stay visible.
        /// </summary>
        private List<string> columnshide = new List<string>() { "autoid", "codeid" };

        //下拉框
        private Dictionary<string, string> comboxdropdata = new Dictionary<string, string>() { { "billcode", "订单单号" }, { "contract", "整机号" }, { "material", "material" }, { "shorttext", "shorttext" }, { "componentno", "图号" }, { "componenttext", "componenttext" } };
        public OrderInsert(System.Windows.Forms.Form f,string text,ClientSocket client)
        {
            // The table type comes first and the v_wh_order view second, matching the order used
            // for the BOM helpers.
            InterFaceDataHelp db = new DataHelp(client, new wh_order(), new v_wh_order());

            var g = new WHBaseGrid();     
         
            g.SetColumns(columns);
            g.SetColumnsHide(columnshide);
            Table = new OrderInsertForm(f,db,g);

            Table.Text = text;
            Table.SetQueryCombobox(comboxdropdata, 0);
            // The same six-field map fills slots 0 and 2; slot 1 is not set here.
            Table.SetQueryCombobox(comboxdropdata, 2);

            //查询单号
            QueryOrderBillcode ordercode = new QueryOrderBillcode(Table, client);
            ordercode.SetCallBack(Table.CallBackSetTextBoxValue);
            //查询自制结构
            QueryOrderNodes queryordernode = new QueryOrderNodes(Table, client);
            queryordernode.SetCallBack(Table.CallBackSearchNodes);
            
            Table.QueryForm.Add("orderbillcode", ordercode);
            Table.QueryForm.Add("ordernode", queryordernode);
            BomShow bomshow = new BomShow(Table, client);
            // BomShow is stored under "tree" without a callback, since its SetCallBack is empty.
            Table.QueryForm.Add("tree", bomshow);
            
        }


        public void Show()
        {
            Table.Show();
            Table.BringToFront();
        }
    }


    public class OrderDataChange : ITable
    {
        public OrderDataChangeForm Table { get; set; }

        //订单录单
        private Dictionary<string, string> columns = new Dictionary<string, string>(){  { "autoid", "id" }, { "codeid", "订单id" }, { "billcode", "订单单号" }, { "contract", "整机号" }, { "material", "k值" }, { "shorttext", "k值名称" }, { "componentno", "图号" }, { "componenttext", "英文名称" }, { "childper", "数量" }, { "boxnumber", "分箱代号" }, { "notes", "notes" }, { "enableqty", "未展算数量" }, { "execqty", "展算数量" }, { "isextend", "是否下单" }, { "remark1", "备注1" }, { "vsion", "版本" }, { "remark", "备注" },{ "remark2", "备注2" }, { "ischange", "订单是否变更" }, { "createtime", "生成时间" } };

        private List<string> columnshide = new List<string>() { "autoid", "codeid"  };

        //下拉框
        private Dictionary<string, string> comboxdropdata = new Dictionary<string, string>() { { "billcode", "订单单号" }, { "contract", "整机号" }, { "material", "material" }, { "shorttext", "shorttext" }, { "componentno", "图号" }, { "componenttext", "componenttext" } };
        /// <summary>
        /// Takes only the parent form, and no title is set, unlike the other windows.
        /// </summary>
        public OrderDataChange(System.Windows.Forms.Form p)
        {

            var g = new WHBaseGrid();     
         
            g.SetColumns(columns);
            g.SetColumnsHide(columnshide);
            // The data helper is null, so this window holds only the grid and is not tied to the
            // client.
            Table = new OrderDataChangeForm(p,null, g);
        }


        public void Show()
        {
            Table.Show();
            Table.BringToFront();
        }
    }
}
