/*
 * Search window with one condition. It lays out one row of query controls above the grid and runs
 * the shared BaseForm query path from its query button. Double-clicking a data row hands that
 * row's values to the CallBack delegate and hides the window, which makes the form usable as a
 * picker. SetControlValue lets the caller fix the query value beforehand.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

using DataSql;

namespace VallaVan
{
    //订单编号查询界面
    public class QueryDataForm : BaseForm
    {
        Label _label_queryitem = new Label();
        ComboBox _combobox_item_name = new ComboBox();
        Label _label_itemname = new Label();
        ComboBox _combobox_QueryConditions = new ComboBox();
        Label _label_QueryText = new Label();
        TextBox _textbox_Query_val = new TextBox();
        //查询数据
        Button _Button_Query = new Button();

        //回调函数 双击返回行
        public Action<Dictionary<string, object>> CallBack { get; set; }//回调

        public QueryDataForm(Form f, InterFaceDataHelp _db, InterFaceWHGrid _whgrid, int w = 600, int h = 300) : base(f, _db, _whgrid, w, h)
        {
            // MinimizeBox is turned off, so the window can only be hidden, either by the close
            // button or by choosing a row.
            MinimizeBox = false;
            _lcs.Add(_combobox_item_name);
            _lcs.Add(_combobox_QueryConditions);
            // Only the condition dropdown at position 1 is filled here. GetQueryData also casts
            // the item dropdown's Tag, so SetQueryCombobox(columns, 0) must run before a query.
            SetQueryCombobox(condition, 1);

        }
        public override void InItControlsPosion()
        {
            int labelWidth = 53;

            int row = _CPosion.AddRow();         

            _CPosion.AddRowItem(row, new ControlPropetry(_label_queryitem, "查询项目"));
            _CPosion.GetControlPropetry(row, 0).SetWidth(labelWidth).SetVerOffset(4);
            _CPosion.AddRowItem(row, new ControlPropetry(_combobox_item_name, ""));
            _CPosion.GetControlPropetry(row, 1).SetWidth(80);
            _CPosion.AddRowItem(row, new ControlPropetry(_label_itemname, "查询条件"));
            _CPosion.GetControlPropetry(row, 2).SetWidth(labelWidth).SetVerOffset(4);
            _CPosion.AddRowItem(row, new ControlPropetry(_combobox_QueryConditions, ""));
            _CPosion.GetControlPropetry(row, 3).SetWidth(65);
            _CPosion.AddRowItem(row, new ControlPropetry(_label_QueryText, "查询数值"));
            _CPosion.GetControlPropetry(row, 4).SetWidth(labelWidth).SetVerOffset(4);
            _CPosion.AddRowItem(row, new ControlPropetry(_textbox_Query_val, ""));
            _CPosion.AddRowItem(row, new ControlPropetry(_Button_Query, "查询"));
            _CPosion.GetControlPropetry(row, 5).SetVerOffset(1);

            //-----------------------
            row = _CPosion.AddRow();//表格
            _CPosion.AddRowItem(row, new ControlPropetry(_WHGrid.Grid, ""));
            // At the default 600×300 size the grid is 574×228. FormSizeChanged repeats the 26 and
            // 72 offsets on row 1.
            _CPosion.GetControlPropetry(row, 0).SetWidth(Width - 26).SetHeight(Height - 72);


            _CPosion.SetControlLocation(0, new Point(2, 3));
            // Puts row 1, the grid, just below the query row. The 72 in the height offset accounts
            // for this top position.
            _CPosion.SetControlLocation(1, new Point(2, 30));

            //查询
            _Button_Query.Click += (sender, e) => { QueryLoadData(); };
            // Attached here, not in the constructor body, so the double-click handler is added
            // once as part of the layout.
            _WHGrid.Grid.CellDoubleClick += CellDoubleClickAction;


        }
        public override void FormSizeChanged(object sender, EventArgs e)
        {
            // GetControlPropetry(1, 0) is the grid because it was the first item in the second row
            // added.
            _CPosion.GetControlPropetry(1, 0).SetWidth(Width-26).SetHeight(Height-72);
        }
        //双击返回一行
        public void CellDoubleClickAction(object sender, DataGridViewCellEventArgs e)
        {
            // A double-click on the column header gives a negative row index, which is ignored.
            if (e.RowIndex < 0) return;
            Dictionary<string, object> row = _WHGrid.GetRow(e.RowIndex);
            //判断回调是否为空
            if (CallBack != null)
            {
                // Passes the whole row dictionary to the caller, who chooses which values to read.
                CallBack(row);
            }
            // The window hides after a selection even when no CallBack is set.
            Hide();
        }

        protected override List<InterFaceQueryData> GetQueryData()
        {
            List<InterFaceQueryData> Query = new List<InterFaceQueryData>();
            QueryDataRow qr = new QueryDataRow();
            qr.QueryName = ((List<string>)_combobox_item_name.Tag)[_combobox_item_name.SelectedIndex];
            qr.QueryCondition = ((List<string>)_combobox_QueryConditions.Tag)[_combobox_QueryConditions.SelectedIndex];
            qr.Queryvalue = _textbox_Query_val.Text;
            // An empty value sends an empty condition list to the data layer.
            if(!string.IsNullOrEmpty(qr.Queryvalue))
                Query.Add(qr);
            return Query;
        }
        public void SetControlValue(string val)
        {
            _textbox_Query_val.Text = val;
            // Disabling the box keeps the preset value fixed, so every later query uses it.
            _textbox_Query_val.Enabled = false;
        }

    }
}
