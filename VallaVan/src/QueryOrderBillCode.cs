/*
 * Pop-up lookup windows. QueryBom, QueryOrderNodes, QueryOrderBillcode and QueryGoods each build a
 * data helper on one type, a grid, and a 600 by 300 QueryDataForm with a drop-down. They store
 * that form in the Table of their base QueryData, which forwards showing, the callback and
 * SetControlValue to it. BomShow instead wraps a BaseTreeForm fed by bom and l_goods helpers and
 * supports only showing and loading a tree.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DataSql;
using WSocke2;
using VallaVan.Properties;

namespace VallaVan
{
    public class QueryBom : QueryData
    {
        private Dictionary<string, string> columns = new Dictionary<string, string>(){ { "autoid", "autoid" },{ "parentid", "parentid" }, { "vsion", "版本" }, { "goodsid", "goodsid" }, { "code", "货品编码" }, { "name", "货品名称" }, { "specs", "货品规格" }  };
        public QueryBom(Form f, InterFaceClientSocket client)
        {
            InterFaceDataHelp db = new DataHelp(client, new view_bom_parent());

            var g = new WHBaseGrid();     
         
            g.SetColumns(columns);
            // autoid, parentid and goodsid are hidden, so only vsion, code, name and specs show.
            g.SetColumnsHide(new List<string>() { "autoid", "parentid", "goodsid" });
            // Fixed widths are set for three columns; specs is left to the grid.
            g.SetColumnsWidth(new Dictionary<string, int>() { { "vsion", 50 }, { "code", 100 }, { "name", 180 } });
            Table= new QueryDataForm(f,db, g, 600, 300);


            Table.SetQueryCombobox(new Dictionary<string, string>() { { "code", "编码" }, { "name", "名称" } }, 0);
        }
    }

    public class QueryOrderNodes : QueryData
    {
        private Dictionary<string, string> column = new Dictionary<string, string>() { { "orderitems", "变更记录" } , { "autoid", "单号id" }, { "billcode", "单据编码" }, { "ordername", "单据名称" }, { "itemqty", "项数" }, { "date_only", "录入时间" } };
        public QueryOrderNodes(Form f, InterFaceClientSocket client)
        {
            InterFaceDataHelp db = new DataHelp(client, new v_wh_node_order());
            var g = new WHBaseGrid();     
         
           g.SetColumns(column);
            // Only autoid is hidden, so orderitems and itemqty show.
            g.SetColumnsHide(new List<string>() { "autoid" });
            Table = new QueryDataForm(f, db, g, 600, 300);
            Table.SetQueryCombobox(new Dictionary<string, string>() { { "billcode", "编码" }  }, 0);
        }
    }


    public class QueryOrderBillcode : QueryData
    {

        private Dictionary<string, string> column = new Dictionary<string, string>() {
            { "autoid", "id" }, { "billcode", "编码" }
            ,{ "ordername", "名称" } ,{ "itemcount", "总项目" },{ "outcount", "已出数量" } ,{ "remark1", "备注1" } ,{ "remark2", "备注2" } , { "createtime", "创建时间" }
        };
        public QueryOrderBillcode(Form f, InterFaceClientSocket client)
        {
            InterFaceDataHelp db = new DataHelp(client, new wh_ordercode());

            var g = new WHBaseGrid();
            g.SetColumns(column);
            g.SetColumnsHide(new List<string>() { "autoid"} );
            Table = new QueryDataForm(f,db, g, 600, 300);
            Table.SetQueryCombobox(new Dictionary<string, string>() { { "billcode", "编码" }, { "ordername", "名称" } }, 0);
        }

    }

    public class QueryGoods : QueryData
    {

        private Dictionary<string, string> columns = new Dictionary<string, string>(){ { "goodsid", "goodsid" },{ "code", "货品编码" }, { "name", "货品名称" },{ "specs", "货品规格" } , { "enname", "图号" } };
        public QueryGoods(Form f, InterFaceClientSocket client)
        {
            InterFaceDataHelp db = new DataHelp(client, new l_goods());
            InterFaceWHGrid g = new WHBaseGrid() ;
            // Set on the grid control itself, before the columns are added. No column is hidden
            // here, so goodsid shows.
            g.Grid.ReadOnly = true;
            g.SetColumns(columns);
           
            Table = new QueryDataForm(f, db, g, 600, 300);

            Table.SetQueryCombobox(new Dictionary<string, string>() { { "code", "编码" }, { "name", "名称" } }, 0);

        }
    }
    public class QueryData : InterFaceQueryForm
    {
        /// <summary>
        /// Each subclass constructor sets this. The base constructor leaves it null, so the methods
        /// below need a subclass that assigns it.
        /// </summary>
        public QueryDataForm Table { get; set; }

        public QueryData()
        {
        }


       

        public void ShowHideForm()
        {
            Table.Show();
            Table.BringToFront();
            
        }

        /// <summary>
        /// A plain assignment, so a later call replaces any earlier callback.
        /// </summary>
        public void SetCallBack(Action<Dictionary<string, object>> cb)
        {
            Table.CallBack = cb;
        }

        /// <summary>
        /// Returns true without loading anything; only BomShow loads a tree.
        /// </summary>
        public bool LoadTreeData(Dictionary<string, object> row)
        {
            return true;
        }

        public void SetControlValue(string val)
        {
            Table.SetControlValue(val);
        }
    }

   


    public class BomShow : InterFaceQueryForm
    {
        private BaseTreeForm Table { get; set; }
        public BomShow(Form f, InterFaceClientSocket client)
        {
            InterFaceDataHelp db = new DataHelp(client, new bom());
            InterFaceDataHelp cdb= new DataHelp(client, new l_goods());

            // db over bom and cdb over l_goods go to the tree form in that order, with a size of
            // 600 by 400.
            Table = new BaseTreeForm(f, db, cdb, 600, 400);

        }

        /// <summary>
        /// The result is whatever LoadTree returns for the row.
        /// </summary>
        public bool LoadTreeData(Dictionary<string, object> row)
        {
           return Table.LoadTree(row);
        }

        /// <summary>
        /// Does nothing, so registering a callback here has no effect.
        /// </summary>
        public void SetCallBack(Action<Dictionary<string, object>> cb)
        {
        }

        public void ShowHideForm()
        {
            Table.Show();
            Table.BringToFront();
        }

        /// <summary>
        /// Also does nothing.
        /// </summary>
        public void SetControlValue(string val)
        {
        }
    }
}
