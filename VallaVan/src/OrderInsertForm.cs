/*
 * Order import and maintenance screen. The user picks an order through the "orderbillcode" query
 * form, whose callback fills the read-only order box. The user then loads rows from an .xlsx file,
 * creates the order with AddOrderClick, or compares the rows against the stored order with
 * UpdateOrderClick. Queries take up to two conditions, and the results are coloured by their
 * change flag. Clicking grid column 7 opens the "tree" form. Other buttons refresh flags, expand
 * the BOM of the selected rows, and open the "ordernode" form for the first row's bill code. The
 * QueryForm entries must be registered before these buttons are used.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using DataSql;

namespace VallaVan
{
    //订单导入
    public class OrderInsertForm : DetailDataForm
    {

        //查找
        Button ButtonSelect = new Button();
        //删除
        Button ButtonDel = new Button();
        //展算
        Button ButtonExtendOrder = new Button();

        //保存更新
        Button ButtonSave = new Button();
        //导入文件
        Button ButtonInsert = new Button();
        //填入订单编号
        Label labelcodeid = new Label();
        /// <summary>
        /// Read-only, and written together with its Tag by CallBackSetTextBoxValue. The Text shows
        /// the chosen order and the Tag holds its autoid, which every order action uses as codeid.
        /// </summary>
        TextBox textboxcodeid = new TextBox();

        //订单新增
        Button ButAddOrder = new Button();
        //订单变更
        Button ButUpOrder = new Button();
        //返回
        Button ButBackOrder = new Button();
        
        Label _label_queryitem = new Label();
        ComboBox _combobox_item_name = new ComboBox();
        Label _label_itemname = new Label();
        ComboBox _combobox_QueryConditions = new ComboBox();
        Label _label_QueryText = new Label();
        TextBox _textbox_Query_val = new TextBox();

        Label _label_queryitem1 = new Label();
        ComboBox _combobox_item_name1 = new ComboBox();
        Label _label_itemname1 = new Label();
        ComboBox _combobox_QueryConditions1 = new ComboBox();
        Label _label_QueryText1 = new Label();
        TextBox _textbox_Query_val1 = new TextBox();

        //查询数据
        Button _Button_Query = new Button();
        Button _Button_Refresh = new Button();

        /// <summary>
        /// ButtonClick runs here rather than in InItControlsPosion, so the handlers are attached
        /// once, after the base constructor has laid out the controls.
        /// </summary>
        public OrderInsertForm(Form p, InterFaceDataHelp _whdb, InterFaceWHGrid _whgrid) : base(p, _whdb, _whgrid)
        {
            _lcs.Add(_combobox_item_name);
            _lcs.Add(_combobox_QueryConditions);
            _lcs.Add(_combobox_item_name1);
            _lcs.Add(_combobox_QueryConditions1);

            // Fills only the two condition dropdowns, at _lcs positions 1 and 3. GetQueryData also
            // reads the item dropdowns at positions 0 and 2, so those need SetQueryCombobox with a
            // column map before a query runs.
            SetQueryCombobox(condition, 1);
            SetQueryCombobox(condition, 3);
            //设置按钮点击事件
            ButtonClick();
        }
        //设置
        public override void InItControlsPosion()
        {
            int labelWidth = 53;

            _combobox_item_name.DropDownStyle = ComboBoxStyle.DropDownList;
            _combobox_QueryConditions.DropDownStyle = ComboBoxStyle.DropDownList;
            _combobox_item_name1.DropDownStyle = ComboBoxStyle.DropDownList;
            _combobox_QueryConditions1.DropDownStyle = ComboBoxStyle.DropDownList;

            int row = _CPosion.AddRow();//第一行


            _CPosion.AddRowItem(row, new ControlPropetry(ButtonSelect, "全选/取消"));
            _CPosion.AddRowItem(row, new ControlPropetry(ButtonDel, "删除"));
            _CPosion.AddRowItem(row, new ControlPropetry(ButtonExtendOrder, "展算BOM"));
            _CPosion.AddRowItem(row, new ControlPropetry(_Button_Refresh, "刷新数据"));
            _CPosion.AddRowItem(row, new ControlPropetry(ButtonSave, "保存更新"));

            row = _CPosion.AddRow();
            _CPosion.AddRowItem(row, new ControlPropetry(labelcodeid, "订单编号"));
            _CPosion.GetControlPropetry(row, 0).SetWidth(labelWidth).SetVerOffset(4);
            _CPosion.AddRowItem(row, new ControlPropetry(textboxcodeid, ""));
            _CPosion.GetControlPropetry(row, 1).SetWidth(140);
            _CPosion.AddRowItem(row, new ControlPropetry(ButtonInsert, "Excel订单导入"));
            _CPosion.GetControlPropetry(row, 2).SetWidth(95);
            _CPosion.AddRowItem(row, new ControlPropetry(ButAddOrder, "订单新增"));
            _CPosion.AddRowItem(row, new ControlPropetry(ButUpOrder, "订单变更"));
            _CPosion.AddRowItem(row, new ControlPropetry(ButBackOrder, "返回"));

            row = _CPosion.AddRow();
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

            row = _CPosion.AddRow();
            _CPosion.AddRowItem(row, new ControlPropetry(_label_queryitem1, "查询项目"));
            _CPosion.GetControlPropetry(row, 0).SetWidth(labelWidth).SetVerOffset(4);
            _CPosion.AddRowItem(row, new ControlPropetry(_combobox_item_name1, ""));
            _CPosion.GetControlPropetry(row, 1).SetWidth(90);
            _CPosion.AddRowItem(row, new ControlPropetry(_label_itemname1, "查询条件"));
            _CPosion.GetControlPropetry(row, 2).SetWidth(labelWidth).SetVerOffset(4);
            _CPosion.AddRowItem(row, new ControlPropetry(_combobox_QueryConditions1, ""));
            _CPosion.GetControlPropetry(row, 3).SetWidth(90);
            _CPosion.AddRowItem(row, new ControlPropetry(_label_QueryText1, "查询数值"));
            _CPosion.GetControlPropetry(row, 4).SetWidth(labelWidth).SetVerOffset(4);
            _CPosion.AddRowItem(row, new ControlPropetry(_textbox_Query_val1, ""));
            _CPosion.AddRowItem(row, new ControlPropetry(_Button_Query, "查询"));
            _CPosion.GetControlPropetry(row, 5).SetVerOffset(1);

            //-----------------------
            row = _CPosion.AddRow();//表格
            _CPosion.AddRowItem(row, new ControlPropetry(_WHGrid.Grid, ""));
            // At the default 800×600 size the grid is 770×435. The 165 covers the four control
            // rows above it, down to the grid's top at y 125.
            _CPosion.GetControlPropetry(row, 0).SetWidth(Width - 30).SetHeight(Height - 165);


            _CPosion.SetControlLocation(0, new Point(5, 5));
            _CPosion.SetControlLocation(1, new Point(5, 34));
            _CPosion.SetControlLocation(2, new Point(5, 62));
            _CPosion.SetControlLocation(3, new Point(5, 92));
            // Row 4 is the grid, which FormSizeChanged looks up as GetControlPropetry(4, 0).
            // Inserting a row above the grid changes that index.
            _CPosion.SetControlLocation(4, new Point(5, 125));


        }
        public override void FormSizeChanged(object sender, EventArgs e)
        {
            // Repeats the layout offsets so the grid follows the form size.
            _CPosion.GetControlPropetry(4, 0).SetWidth(Width - 30).SetHeight(Height - 165);


        }
        public void ButtonClick()
        {
            //全选
            ButtonSelect.Click += (sender, e) =>
            {
                _WHGrid.SelectAll();
            };
            //删除数据
            ButtonDel.Click += (sender, e) =>
            {
                _WHGrid.ActionDelRows();
            };
            //保存数据到数据库
            ButtonSave.Click += (sender, e) =>
            {
                SaveData();
            };
            //查询数据
            _Button_Query.Click += (sender, e) =>
            {
                QueryLoadData();
            };
            //刷新数据
            _Button_Refresh.Click += RefreshDataClick;
            //展算订单
            ButtonExtendOrder.Click += ExtendOrderClick;
            //导入Excel订单
            ButtonInsert.Click += InsertDataClick;
            //新增订单
            ButAddOrder.Click += AddOrderClick;
            //订单变更
            ButUpOrder.Click += UpdateOrderClick;
            //返回
            ButBackOrder.Click += ButBackClick;
            // Blocks typing, so the order can only be set through the picker that this box's click
            // opens.
            textboxcodeid.ReadOnly = true;
            //生成订单编号点击
            textboxcodeid.Click += TextBoxOrderCodeidClick;
            _WHGrid.SetCellClick((s, e) =>
            {
                // Column 7 acts as a button that opens the tree form for that row's component
                // number. Moving or adding columns shifts this index.
                if (e.ColumnIndex == 7) //绑定数据
                {
                    Dictionary<string, object> row = _WHGrid.GetRow(e.RowIndex);
                    // A missing key, null or DBNull all stop the action before the tree form
                    // loads.
                    if (!row.ContainsKey("componentno") || row["componentno"] == null || row["componentno"] == DBNull.Value)
                    {
                        Ms("图号不能为空");
                        return;
                    }
                    // The tree form opens only when LoadTreeData reports that it loaded data.
                    if (QueryForm["tree"].LoadTreeData(row))
                    {
                        QueryForm["tree"].ShowHideForm();
                    }
                }
            });
        }


        //刷新数据
        public void RefreshDataClick(object sender, EventArgs e)
        {
            // Works on the selected rows only, and each row must contain an "autoid" key.
            List<Dictionary<string, object>> rows = _WHGrid.GetSelectRows();
            if (rows.Count == 0) { Ms("请选中需要刷新的项"); return; }
            foreach (Dictionary<string, object> r in rows)
            {
                // Sends one "updateflg" request for each row, naming the wh_order table and that
                // row's autoid.
                _WHDb.QueryData("updateflg", new Dictionary<string, object> { { "tablename", "wh_order" }, { "autoid", r["autoid"] } });
            }
            // Empties the grid after the updates, so the user queries again to see the refreshed
            // flags.
            _WHGrid.ClearGridData();

            Ms("数据刷新成功！");
        }
        //展算订单
        public void ExtendOrderClick(object sender, EventArgs e)
        {
            string msg = _WHDb.ExtendOrder(_WHGrid.GetSelectRows());
            // The data layer returns "success" on success and an error text otherwise, and that
            // text is shown unchanged.
            Ms(msg == "success" ? "展算订单成功!" : msg);
        }
        //数据保存
        public override void SaveData()
        {
            var changeRows = _WHGrid.GetChangeRows();
            // Rows added in the grid cannot be saved here, because new orders go through
            // AddOrderClick. Only edits and deletions reach SaveChanges.
            if (changeRows["ins"].Count > 0) //只支持修改原始订单 不能新建
            {
                Ms("新增 数据在excel上改动");
                return;
            }
            string msg = _WHDb.SaveChanges(changeRows);
            Ms(msg == "保存成功" ? "修改成功！" : msg);

        }

        public void InsertDataClick(object sender, EventArgs e)
        {
            string filePath = GetFilePath();
            if (filePath == null) return;

            // The grid is emptied before the file is read, so a failed read leaves it empty.
            _WHGrid.ClearGridData();
            // The 8 is passed to GetExcelOrderData unchanged. A null result means the file could
            // not be read.
            List<Dictionary<string, object>> rows = _WHDb.GetExcelOrderData(filePath, 8);

            if (rows == null)
            {
                Ms("文件已经打开 或文件不存在！");
                return;
            }
            //判断是否为excel文档 防止选择其他文档出错
            if (rows.Count > 0)
            {
                // Only the first key of the first row is checked. The reader signals a bad file
                // with a single "error" entry, and the loop breaks after one pass.
                foreach (var item in rows[0])
                {
                    if (item.Key == "error")
                    {
                        MessageBox.Show(item.Value.ToString());
                        return;
                    }
                    break;
                }
            }
            _WHGrid.SetRows(rows);
        }
        public void AddOrderClick(object sender, EventArgs e)
        {

            // The Text only becomes non-empty through CallBackSetTextBoxValue, which sets Tag in
            // the same call, so Tag is used as the order id.
            if (string.IsNullOrEmpty(textboxcodeid.Text))
            {
                Ms("新增数据 单号不能为空");
                return;
            }
            //检查单号是否存在
            string codeid = textboxcodeid.Tag.ToString();
            // A new order needs an unused codeid, while UpdateOrderClick needs the opposite.
            if (CodeidIsExists(codeid))
            {
                Ms("单号已经被使用");
                return;
            }
            var changeRows = _WHGrid.GetChangeRows();
            // Every grid row is treated as a new row, whatever its edit state, so an Excel import
            // can be saved as a whole.
            changeRows["ins"] = _WHGrid.GetRows();
            if (changeRows["ins"].Count == 0)
            {
                Ms("无新增数据");
                return;
            }
            foreach (var item in changeRows["ins"])
            {
                // Stamps each row with the chosen order's autoid before saving.
                item["codeid"] = codeid;
            }
            string msg = _WHDb.SaveChanges(changeRows);
            // A failed save keeps the grid and creates no change record.
            if (msg != "保存成功")
            {
                Ms(msg);
                return;
            }
            // These follow-up steps run only after a successful save. The grid is then cleared and
            // the "addordernodes" request is sent for the new codeid.
            _WHDb.CheckOrderItem(codeid);
            _WHGrid.ClearGridData();
            _WHDb.QueryData("addordernodes", new Dictionary<string, object> { { "codeid", codeid } });
            Ms(msg == "success" ? "保存成功" : msg);
        }
        //订单变更
        public void UpdateOrderClick(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(textboxcodeid.Text))
            {
                Ms("请选择单号!");
                return;
            }
            string codeid = textboxcodeid.Tag.ToString();
            // A change needs an order that already has rows. An unknown codeid stops before any
            // comparison.
            if (CodeidIsExists(codeid) == false)
            {
                Ms("选择的单号无记录");
                return;
            }
            List<Dictionary<string, object>> dbrows = _WHGrid.GetRows();
            if (dbrows.Count == 0)
            {
                Ms("数据为空无法比对");
                return;
            }
            foreach (Dictionary<string, object> dic in dbrows)
            {
                // Every compared row gets the codeid, so the data layer can match it against the
                // stored order.
                dic["codeid"] = codeid;
            }
            // An empty string means the new data was accepted, and any other text is an error
            // message.
            string msg = _WHDb.UpdateOrderNewData(dbrows);
            if (msg != "")
            {
                Ms(msg);
                return;
            }
            _WHDb.GetCData();
            //显示数据表格
            OrderDataChange table = new OrderDataChange(this.ParentForm);
            // Opens a separate change window filled with the comparison rows from GetCData.
            table.Table._WHGrid.SetRows(this._WHDb.GetCData());
            table.Table.BtnSave.Click += (oo, ee) =>
            {
                // The changes are applied only when the user confirms in that window. The codeid
                // must parse as an int, or int.Parse throws.
                _WHDb.UpdateOrderData(int.Parse(codeid));
                table.Table.Hide();
            };
            table.Show();
        }

        //打开下个界面
        public void ButBackClick(object sender, EventArgs e)
        {
            // Uses the grid's first row, and an empty dictionary means the grid has no rows.
            Dictionary<string, object> row = _WHGrid.GetRow(0);

            if (row.Count != 0)
            {
                object val;
                // Opens the "ordernode" form and gives it this row's bill code as its fixed query
                // value. A row without "billcode" does nothing.
                if (row.TryGetValue("billcode", out val) && QueryForm["ordernode"] != null)
                {
                    QueryForm["ordernode"].ShowHideForm();
                    QueryForm["ordernode"].SetControlValue(val.ToString());
                    return;
                }
            }
            else
                MessageBox.Show("数据表格第一行无数据");
        }

        //查询单号是否存在
        bool CodeidIsExists(string codeid)
        {
            List<InterFaceQueryData> R1 = new List<InterFaceQueryData>();
            QueryDataRow QR1 = new QueryDataRow();
            QR1.QueryName = "codeid";
            QR1.Queryvalue = codeid;
            QR1.QueryCondition = "equals";
            R1.Add(QR1);
            // Runs a single "codeid equals" query and treats any returned row as meaning the order
            // exists.
            if (_WHDb.QueryData(R1).Count > 0)
                return true;
            return false;
        }
        public void TextBoxOrderCodeidClick(object sender, EventArgs e)
        {
            if (QueryForm["orderbillcode"] != null)
            {
                QueryForm["orderbillcode"].ShowHideForm();
            }
        }
        //回调设置 textboxcodeid文本值
        public void CallBackSetTextBoxValue(Dictionary<string, object> row)
        {
            // For example, billcode "A1" and ordername "Box" display as "A1 Box". The autoid goes
            // into Tag because the action methods read the id from there.
            textboxcodeid.Text = row["billcode"].ToString() + " " + row["ordername"].ToString();
            textboxcodeid.Tag = row["autoid"];
        }
        //搜索节点
        public void CallBackSearchNodes(Dictionary<string, object> row)
        {
            List<Dictionary<string, object>> dataList = _WHDb.QueryData("ordernodes", new Dictionary<string, object>
            {
                { "orderitems", row["orderitems"] },
                { "autoid", row["autoid"] }
            });
            // The default stays "error" when the query returns no rows. Otherwise the first row's
            // "flg" value is shown, and "success" becomes a confirmation message.
            object val = "error";
            if (dataList.Count > 0)
                dataList[0].TryGetValue("flg", out val);
            MessageBox.Show(val.ToString() == "success" ? "切换成功" : val.ToString());
        }




        private string GetFilePath()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Multiselect = false;
            ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // Returns null when the dialog is cancelled, and callers treat null as "do nothing".
            if (ofd.ShowDialog() != DialogResult.OK) return null;
            if (string.IsNullOrEmpty(ofd.FileName))
            {
                Ms("未选择文件");
                return null;
            }

            var extension = System.IO.Path.GetExtension(ofd.FileName);
            // The comparison ignores case, so ".XLSX" is accepted and ".xls" rejected.
            if (extension.ToLower() != ".xlsx")
            {
                Ms("当前文件为低版本excel文件(*.xls); 将文件保存为高版本文件(*.xlsx)");
                return null;
            }
            return ofd.FileName;
        }
        //按变更标记着色显示
        public override void SetGridRows(List<Dictionary<string, object>> rows)
        {
            // Rows are coloured by their "ischange" value instead of being added plainly. Null
            // leaves the grid unchanged.
            if (rows != null)
            {
                _WHGrid.ClearGridData();
                _WHGrid.SetRowsColor(rows, "ischange");
            }
        }
        protected override List<InterFaceQueryData> GetQueryData()
        {
            List<InterFaceQueryData> Query = new List<InterFaceQueryData>();
            QueryDataRow qr = new QueryDataRow();
            qr.QueryName = ((List<string>)_combobox_item_name.Tag)[_combobox_item_name.SelectedIndex];
            qr.QueryCondition = ((List<string>)_combobox_QueryConditions.Tag)[_combobox_QueryConditions.SelectedIndex];
            qr.Queryvalue = _textbox_Query_val.Text;
            QueryDataRow qr2 = new QueryDataRow();
            qr2.QueryName = ((List<string>)_combobox_item_name1.Tag)[_combobox_item_name1.SelectedIndex];
            qr2.QueryCondition = ((List<string>)_combobox_QueryConditions1.Tag)[_combobox_QueryConditions1.SelectedIndex];
            qr2.Queryvalue = _textbox_Query_val1.Text;

            // Each condition is added only when its text box has a value. Both empty gives an
            // empty list, and one filled gives a single condition.
            if (!string.IsNullOrEmpty(qr.Queryvalue))
                Query.Add(qr);
            if (!string.IsNullOrEmpty(qr2.Queryvalue))
                Query.Add(qr2);
            return Query;
        }
    }
}
