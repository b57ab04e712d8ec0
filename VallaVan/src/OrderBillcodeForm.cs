/*
 * Search and edit screen with a single condition. It has a delete button, a save button, one row
 * of query fields and the grid below them. The query button builds at most one condition from the
 * dropdown Tags and the text box and hands it to the shared query path in BaseForm. Delete and
 * save go through the grid wrapper and through DetailDataForm.SaveData. Layout runs from the base
 * constructor, before this constructor fills the condition dropdown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using DataSql;

namespace VallaVan
{
    public class OrderBillcodeForm : DetailDataForm
    {
        //删除
        Button ButtonDel = new Button();
        //保存更新
        Button ButtonSave = new Button();

        Label _label_queryitem = new Label();
        ComboBox _combobox_item_name = new ComboBox();
        Label _label_itemname = new Label();
        ComboBox _combobox_QueryConditions = new ComboBox();
        Label _label_QueryText = new Label();
        TextBox _textbox_Query_val = new TextBox();
        //查询数据
        Button _Button_Query = new Button();

        public OrderBillcodeForm(Form p, InterFaceDataHelp _whdb, InterFaceWHGrid _whgrid) : base(p, _whdb, _whgrid)
        {
            _lcs.Add(_combobox_item_name);
            _lcs.Add(_combobox_QueryConditions);
            // Only the condition dropdown is filled here. GetQueryData casts the item dropdown's
            // Tag to a list, so SetQueryCombobox(columns, 0) must run before any query.
            SetQueryCombobox(condition, 1);
        }
        public override void InItControlsPosion()
        {
            _combobox_item_name.DropDownStyle = ComboBoxStyle.DropDownList;
            _combobox_QueryConditions.DropDownStyle = ComboBoxStyle.DropDownList;

            // Rows are numbered in AddRow order and items in AddRowItem order within a row.
            // Because of this, FormSizeChanged's GetControlPropetry(2, 0) refers to the grid, and
            // adding a row above the grid means changing that index.
            int row = _CPosion.AddRow();//第一行
            _CPosion.AddRowItem(row, new ControlPropetry(ButtonDel, "删除数据"));
            _CPosion.AddRowItem(row, new ControlPropetry(ButtonSave, "保存更新"));

            row = _CPosion.AddRow();
            int labelWidth = 53;

            _CPosion.AddRowItem(row, new ControlPropetry(_label_queryitem, "查询项目"));
            _CPosion.GetControlPropetry(row, 0).SetWidth(labelWidth).SetVerOffset(4);
            _CPosion.AddRowItem(row, new ControlPropetry(_combobox_item_name, ""));
            _CPosion.GetControlPropetry(row, 1).SetWidth(90);
            _CPosion.AddRowItem(row, new ControlPropetry(_label_itemname, "查询条件"));
            _CPosion.GetControlPropetry(row, 2).SetWidth(labelWidth).SetVerOffset(4);
            _CPosion.AddRowItem(row, new ControlPropetry(_combobox_QueryConditions, ""));
            _CPosion.GetControlPropetry(row, 3).SetWidth(90);
            _CPosion.AddRowItem(row, new ControlPropetry(_label_QueryText, "查询数值"));
            _CPosion.GetControlPropetry(row, 4).SetWidth(labelWidth).SetVerOffset(4);
            _CPosion.AddRowItem(row, new ControlPropetry(_textbox_Query_val, ""));
            _CPosion.AddRowItem(row, new ControlPropetry(_Button_Query, "查询"));
            _CPosion.GetControlPropetry(row, 5).SetVerOffset(1);

            //-----------------------
            row = _CPosion.AddRow();//表格
            _CPosion.AddRowItem(row, new ControlPropetry(_WHGrid.Grid, ""));
            // At the default 800×600 size this gives a 770×495 grid. FormSizeChanged must repeat
            // the same 30 and 105 offsets so a resize keeps the layout.
            _CPosion.GetControlPropetry(row, 0).SetWidth(Width - 30).SetHeight(Height - 105);


            // Gives rows 0, 1 and 2 their top-left positions. The grid's top, at y 62, is part of
            // why 105 is taken off the height.
            _CPosion.SetControlLocation(0, new Point(5, 5));
            _CPosion.SetControlLocation(1, new Point(5, 34));
            _CPosion.SetControlLocation(2, new Point(5, 62));

            //查询
            _Button_Query.Click += (sender, e) => { QueryLoadData(); };

            //删除数据
            ButtonDel.Click += (sender, e) => { _WHGrid.ActionDelRows(); };

            //保存数据到数据库
            ButtonSave.Click += (sender, e) => { SaveData(); };
        }
        public override void FormSizeChanged(object sender, EventArgs e)
        {
            _CPosion.GetControlPropetry(2, 0).SetWidth(Width - 30).SetHeight(Height - 105);
        }

        protected override List<InterFaceQueryData> GetQueryData()
        {
            List<InterFaceQueryData> Query = new List<InterFaceQueryData>();
            QueryDataRow qr = new QueryDataRow();
            // The selected position indexes the key list that SetQueryCombobox stored in Tag, so
            // the query gets the key rather than the display text.
            qr.QueryName = ((List<string>)_combobox_item_name.Tag)[_combobox_item_name.SelectedIndex];
            qr.QueryCondition = ((List<string>)_combobox_QueryConditions.Tag)[_combobox_QueryConditions.SelectedIndex];
            qr.Queryvalue = _textbox_Query_val.Text;
            // An empty value adds no condition, so the data layer receives an empty list.
            if (!string.IsNullOrEmpty(qr.Queryvalue))
                Query.Add(qr);
            return Query;
        }
    }
}
