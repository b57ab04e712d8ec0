/*
 * Edits a bill of materials: a tree on the left shows the whole BOM, the head text boxes show one
 * row, and the grid holds the children of that row. A search fills the head, rebuilds the tree
 * from the getbom query and loads the chosen BOM's children into the grid through the child data
 * helper. Clicking a tree node swaps the head and grid to that node and its direct children.
 * Saving either creates a new BOM from the head plus all grid rows, or sends the grid's inserted,
 * updated and deleted rows through the child helper; a successful save or any delete attempt
 * clears everything back to a blank BOM.
 */
using DataSql;
using VallaVan;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VallaVan
{
    /// <summary>
    /// The grid, layout helper, parent data helper and query forms come from DetailDataForm; this
    /// class adds the tree and the head fields around them.
    /// </summary>
    public class BomForm : DetailDataForm
    {
        /// <summary>
        /// Wraps treeview; created in InitTree.
        /// </summary>
        private WHTree _whtree { get; set; }
        /// <summary>
        /// Binds head keys to the text boxes; created in InitHead.
        /// </summary>
        private WHHead _whhead { get; set; }

        /// <summary>
        /// Child row helper, used to query a BOM's children by parentid and to save grid changes;
        /// the dbparent helper goes to the base class instead.
        /// </summary>
        private InterFaceDataHelp _dbchild { get; set; }

        //树形结构
        TreeView treeview = new TreeView();

        //添加BOM
        private Button _but_addbom = new Button();
        //删除子项
        private Button _but_child_del = new Button();
        //删除BOM
        private Button _but_delete = new Button();
        //保存变更
        private Button _but_save = new Button();
        //查找BOM
        private Button _but_search = new Button();

        //bom头内容，查询提交
        private Label _label_autoid = new Label();
        private TextBox _textbox_autoid = new TextBox();

        private Label _label_goodsid = new Label();
        private TextBox _textbox_goodsid = new TextBox();

        private Label _label_code = new Label();
        private TextBox _textbox_code = new TextBox();

        private Label _label_name = new Label();
        private TextBox _textbox_name = new TextBox();

        private Label _label_specs = new Label();
        private TextBox _textbox_specs = new TextBox();

        private Label _label_vsion = new Label();
        private TextBox _textbox_vsion = new TextBox();

        private Label _label_createtime = new Label();
        private TextBox _textbox_createtime = new TextBox();

        /// <summary>
        /// Never placed in the layout; it only carries the head's parentid value, whose emptiness
        /// tells SavebomClick whether the BOM is new.
        /// </summary>
        private TextBox _textbox_parentid = new TextBox();


        /// <summary>
        /// The tree is wired before _whhead exists, which is harmless because the node click
        /// handler looks _whhead up only when it fires.
        /// </summary>
        public BomForm(Form f,InterFaceDataHelp dbparent, InterFaceDataHelp dbchild, InterFaceWHGrid whgrid)
                :base(f, dbparent, whgrid, 800, 600)
        {
            _dbchild = dbchild;
            InitTree();
            InitHead();
        }

        public override void InItControlsPosion()
        {

            treeview.Location = new Point(3, 3);
            treeview.Height = Height - 45;
            treeview.Width = 250;


            this.Controls.Add(treeview);

            // These head fields are filled only from query results, while the version box is left
            // editable.
            _textbox_autoid.ReadOnly = true;
            _textbox_code.ReadOnly = true;
            _textbox_createtime.ReadOnly = true;
            _textbox_goodsid.ReadOnly = true;
            _textbox_name.ReadOnly = true;
            _textbox_specs.ReadOnly = true;

            int labelwidth = 55;
            int offver = 5;

            // Rows are added top to bottom (buttons, two rows of head fields, then the grid), and
            // the indexes 0 to 3 used below refer to this order.
            int rindex = _CPosion.AddRow();

            _CPosion.AddRowItem(rindex, new ControlPropetry(_but_addbom, "新增BOM"));
            _CPosion.AddRowItem(rindex, new ControlPropetry(_but_child_del, "删除子项"));
            _CPosion.AddRowItem(rindex, new ControlPropetry(_but_delete, "删除BOM"));
            _CPosion.AddRowItem(rindex, new ControlPropetry(_but_save, "保存变更"));
            _CPosion.AddRowItem(rindex, new ControlPropetry(_but_search, "查询BOM"));

            rindex = _CPosion.AddRow();

            _CPosion.AddRowItem(rindex, new ControlPropetry(_label_autoid, "自增编号")).SetWidth(labelwidth).SetVerOffset(offver);
            _CPosion.AddRowItem(rindex, new ControlPropetry(_textbox_autoid, ""));
            _CPosion.AddRowItem(rindex, new ControlPropetry(_label_code, "货品编码")).SetWidth(labelwidth).SetVerOffset(offver);
            _CPosion.AddRowItem(rindex, new ControlPropetry(_textbox_code, ""));
            _CPosion.AddRowItem(rindex, new ControlPropetry(_label_name, "货品名称")).SetWidth(labelwidth).SetVerOffset(offver);
            _CPosion.AddRowItem(rindex, new ControlPropetry(_textbox_name, "")).SetWidth(120);

            rindex = _CPosion.AddRow();

            _CPosion.AddRowItem(rindex, new ControlPropetry(_label_specs, "货品规格")).SetWidth(labelwidth).SetVerOffset(offver);
            _CPosion.AddRowItem(rindex, new ControlPropetry(_textbox_specs, ""));
            _CPosion.AddRowItem(rindex, new ControlPropetry(_label_vsion, "版本编号")).SetWidth(labelwidth).SetVerOffset(offver);
            _CPosion.AddRowItem(rindex, new ControlPropetry(_textbox_vsion, ""));
            _CPosion.AddRowItem(rindex, new ControlPropetry(_label_createtime, "录入时间")).SetWidth(labelwidth).SetVerOffset(offver);
            _CPosion.AddRowItem(rindex, new ControlPropetry(_textbox_createtime, "")).SetWidth(120);

            rindex = _CPosion.AddRow();

            _CPosion.AddRowItem(rindex, new ControlPropetry(_WHGrid.Grid, ""));

            // Every row starts just right of the tree: with the tree 250 wide, x is 255, and the
            // rows sit at y 3, 29, 55 and 83.
            _CPosion.SetControlLocation(0, new Point(treeview.Width + 5, 3));
            _CPosion.SetControlLocation(1, new Point(treeview.Width + 5, 29));
            _CPosion.SetControlLocation(2, new Point(treeview.Width + 5, 55));
            _CPosion.SetControlLocation(3, new Point(treeview.Width + 5, 83));

            // The grid (row 3, item 0) fills the remaining space; a form 800 by 600 gives it 800 -
            // 250 - 28 = 522 by 600 - 125 = 475.
            _CPosion.GetControlPropetry(3, 0)
                    .SetWidth(Width - treeview.Width - 28)
                    .SetHeight(Height - 125);

            ButtonClick();

        }

        public override void FormSizeChanged(object sender, EventArgs e)
        {
            // Same sizing rule as InItControlsPosion, so resizing stretches only the tree height
            // and the grid.
            treeview.Height = Height - 44;

            _CPosion.GetControlPropetry(3, 0)
                .SetWidth(Width - treeview.Width - 28)
                .SetHeight(Height - 125);
        }

        //初始化事件
        public void ButtonClick()
        {
            //新增bom
            _but_addbom.Click += new EventHandler(AddbomClick);
            //删除子件
            _but_child_del.Click += new EventHandler((sender,e)=>
            {
                _WHGrid.ActionDelRows();
            });
            //删除bom
            _but_delete.Click += new EventHandler(DelbomClick);
            //保存详情变更
            _but_save.Click += new EventHandler(SavebomClick);

            // The picked BOM row goes to SearchbomCallBack, which reads its code, vsion and
            // autoid.
            _but_search.Click += new EventHandler((sender, e) =>
            {
                QueryForm["bom"].SetCallBack(SearchbomCallBack);
                QueryForm["bom"].ShowHideForm();
            });           

            _textbox_code.Click += new EventHandler((sender, e) =>
            {
                // The goods query form is shared with the grid cell click, so its callback is
                // replaced before every show; here the picked goods row fills the head, and
                // LoadHeadVal blanks any head key missing from that row.
                QueryForm["goods"].SetCallBack(_whhead.LoadHeadVal);
                QueryForm["goods"].ShowHideForm();
            });

            _WHGrid.SetCellClick(new DataGridViewCellEventHandler((object sender, DataGridViewCellEventArgs e) =>
            {
                // Only a click in the column at index 5 opens the goods search; the picked row is
                // written into the clicked grid row, captured from e.RowIndex.
                if (e.ColumnIndex==5)
                {
                    QueryForm["goods"].SetCallBack((row) =>
                    {
                        _WHGrid.SetRow(row, e.RowIndex);
                    });
                    QueryForm["goods"].ShowHideForm();
                }
                               
            }));

        }

        public void InitTree()
        {
            _whtree = new WHTree(treeview);

            // The click supplies the clicked node's row and the rows of its direct children only,
            // so the grid always shows one level of the BOM.
            _whtree.SetNodeClick((Dictionary<string, object> row, List<Dictionary<string, object>> rows) =>
            {
                _whhead.ClearHeadData();
                _whhead.LoadHeadVal(row);
                _WHGrid.ClearGridData();
                _WHGrid.SetRows(rows);
            });
        }

        public void InitHead()
        {
            _whhead = new WHHead();

            // Head keys must match the column names of rows given to LoadHeadVal and the keys
            // SavebomClick reads. The creation time box is not registered, so head loads and
            // clears leave it untouched.
            _whhead.AddHead("autoid", _textbox_autoid);
            _whhead.AddHead("parentid", _textbox_parentid);
            _whhead.AddHead("goodsid", _textbox_goodsid);
            _whhead.AddHead("code", _textbox_code);
            _whhead.AddHead("name", _textbox_name);
            _whhead.AddHead("specs", _textbox_specs);
            _whhead.AddHead("vsion", _textbox_vsion);

        }

        /// <summary>
        /// Resets to a blank BOM; with parentid emptied, the next save takes the new-BOM path.
        /// DelbomClick and SavebomClick reuse it with null arguments, which it ignores.
        /// </summary>
        public void AddbomClick(object sender, EventArgs e)
        {
            _whhead.ClearHeadData();
            _whtree.ClearTreeData();
            _WHGrid.ClearGridData();
        }

        public void DelbomClick(object sender, EventArgs e)
        {
            if (DialogResult.OK == MessageBox.Show("是否删除全部bom", "", MessageBoxButtons.OKCancel))
            {
                // The root node's row stands for the whole BOM; with an empty tree nothing is
                // deleted and the form is left as it is.
                Dictionary<string, object> ld = _whtree.GetBomParentRow();

                if (ld!=null)
                {
                    // The DelBom result only chooses the message; the form is cleared afterwards
                    // whether the delete worked or not.
                    Ms(_WHDb.DelBom(ld)=="success"?"删除成功":"删除失败");
                    
                    AddbomClick(null,null);
                }

            }
        }

        public void SavebomClick(object sender, EventArgs e)
        {
            Dictionary<string, object> head = _whhead.GetHeadRow();

            // An empty parentid marks a BOM not yet saved; a head loaded from a row with a
            // parentid value takes the change path below.
            if (string.IsNullOrEmpty(head["parentid"].ToString()))
            {
                // A new BOM needs a goods code in the head and at least one child row in the grid.
                if (string.IsNullOrEmpty(head["code"].ToString()))
                {
                    MessageBox.Show("数据异常!");
                    return;
                }

                if (_WHGrid.GetRows().Count == 0)
                {
                    MessageBox.Show("无子部件资料！");
                    return;
                }

                head["parentid"] = 999;

                // The head goes first in lrows, followed by every grid row, and the whole list is
                // saved in one AddBom call.
                List<Dictionary<string, object>> lrows = new List<Dictionary<string, object>>();
                lrows.Add(head);

                foreach (var item in _WHGrid.GetRows())
                {
                    lrows.Add(item);
                }

                // Only the exact text "success" counts; otherwise the message is shown and the
                // form is kept.
                string msg = _WHDb.AddBom(lrows);
                Ms(msg=="success"?"保存成功":"异常");
                if (msg != "success") return;
            }
            else
            {
                // The grid reports its changes as three lists under the keys ins, upd and del.
                Dictionary<string, List<Dictionary<string, object>>> cld = _WHGrid.GetChangeRows();

                if (cld["ins"].Count == 0 && cld["upd"].Count == 0 && cld["del"].Count == 0)
                {
                    Ms("数据无变动");
                    return;
                }

                if (cld["ins"].Count > 0)
                {
                    foreach (var item in cld["ins"])
                    {
                        // New child rows take the head's autoid so they hang under the BOM shown;
                        // for example, head autoid 12 sets each inserted row's parentid to the
                        // text "12".
                        item["parentid"] = head["autoid"];
                    }

                }

                string msg = _dbchild.SaveChanges(cld);
                Ms(msg);
                // Success here is judged by the exact message text SaveChanges returns, not by the
                // "success" check used for new BOMs.
                if (msg != "保存成功") return;
            }

            // The form is cleared after a save that worked; a failed one keeps it for another try.
            AddbomClick(null, null);
        }

        public void SearchbomCallBack(Dictionary<string, object> row)
        {
            _whhead.LoadHeadVal(row);

            // The getbom query, keyed by goods code and version, returns the tree rows; LoadTree
            // takes the first as the root, so the result must not be empty.
            List<Dictionary<string, object>> lr = _WHDb.QueryData("getbom",
                new Dictionary<string, object>() { { "goodscode", row["code"] }, { "vsion", row["vsion"] } });

            _whtree.LoadTree(lr);

            // Children are fetched separately through the child helper with parentid equal to the
            // picked row's autoid, which gives the grid one level of the BOM.
            QueryDataRow query = new QueryDataRow();
            query.QueryName = "parentid";
            query.QueryCondition = "equals";
            query.Queryvalue = row["autoid"].ToString();

            List<Dictionary<string, object>> lrc = _dbchild.QueryData(new List<InterFaceQueryData>() { query });

            _WHGrid.ClearGridData();

            _WHGrid.SetRows(lrc);
        }
    }

}
