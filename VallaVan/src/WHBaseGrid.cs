/*
 * Wraps a DataGridView with a leading checkbox column and tracks changes against the rows it was
 * loaded with, so callers can fetch the inserts, updates and deletes to store. Rows are identified
 * by the column named in onlyval. SetRows and SetRowsColor load data with the change handler
 * detached and record the given dictionaries in LoadRows. Edits to keyed rows go to UpdRows, and
 * checked keyed rows removed by ActionDelRows go to DelRows. GetChangeRows collects the rows past
 * the loaded count as inserts, and ClearGridData resets the grid and all four lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VallaVan
{
    public class WHBaseGrid : InterFaceWHGrid
    {
        public WHBGrid Grid { get; set; }
        /// <summary>
        /// A null or DBNull value in this column marks a row that is not yet stored, which the
        /// update and delete tracking ignore.
        /// </summary>
        public string onlyval = "autoid";
        //原始加载的值，回忆 增删改 数据
        List<Dictionary<string, object>> LoadRows = new List<Dictionary<string, object>>();
        /// <summary>
        /// Rebuilt by ActionAddRows on every GetChangeRows call.
        /// </summary>
        List<Dictionary<string, object>> AddRows = new List<Dictionary<string, object>>();
        /// <summary>
        /// Holds at most one entry per key value, because ActionUpdRows removes the older snapshot
        /// before adding the new one.
        /// </summary>
        List<Dictionary<string, object>> UpdRows = new List<Dictionary<string, object>>();
        /// <summary>
        /// Only ClearGridData empties this list; SetRows and SetRowsColor leave earlier deletions
        /// in place.
        /// </summary>
        List<Dictionary<string, object>> DelRows = new List<Dictionary<string, object>>();
        public WHBaseGrid()
        {
            Grid = new WHBGrid();
            DataGridViewCheckBoxColumn dc = new DataGridViewCheckBoxColumn();//复选框
            dc.HeaderText = "选择";
            dc.Name = "CheckBoxColumn";
            dc.Width = 40;
            // Added first, so the checkbox is column 0; ActionUpdRows and GetSelectRows rely on
            // that index.
            this.Grid.Columns.Add(dc);
            // Every bulk load and delete removes this handler temporarily, so changes made by code
            // are not recorded as user edits.
            Grid.CellValueChanged += this.ActionUpdRows;
            Grid.Click += (sender, e) => {
                // Assumes the grid has been placed on a parent control before it is clicked.
                this.Grid.Parent.BringToFront();//展示到图层前面
            };
        }
        /// <summary>
        /// 设置列
        /// </summary>
        /// <param name="Col">字段名加排序</param>
        public void SetColumns(Dictionary<string, string> Col)
        {
            foreach (var x in Col)
            {
                // The key becomes the column name used for cell lookups and row keys, and the
                // value becomes the header text.
                this.Grid.Columns.Add(x.Key, x.Value);
            }
        }
        /// <summary>
        /// 设置隐藏列
        /// </summary>
        /// <param name="ls"></param>
        public void SetColumnsHide(List<string> ls)
        {
            foreach (var x in ls)
            {
                if (Grid.Columns.Contains(x))
                {
                    Grid.Columns[x].Visible = false;
                }
            }
        }
        /// <summary>
        /// 设置禁止编辑列
        /// </summary>
        /// <param name="ls"></param>
        public void SetColumnsDisableEdit(List<string> ls)
        {
            foreach (var x in ls)
            {
                if (Grid.Columns.Contains(x))
                {
                    Grid.Columns[x].ReadOnly=true;
                }
            }
        }
        /// <summary>
        /// 设置列宽大小
        /// </summary>
        /// <param name="Col">列名和宽度</param>
        public void SetColumnsWidth(Dictionary<string, int> Col)
        {
            foreach (var x in Col)
            {
                
                if (Grid.Columns.Contains(x.Key))
                {
                    Grid.Columns[x.Key].Width = x.Value;
                }
                
            }
        }
        /// <summary>
        /// 设置行单击按钮
        /// </summary>
        public void SetCellClick(DataGridViewCellEventHandler cellclick)
        {
            // The handler is attached to CellDoubleClick, so it runs on double-click rather than
            // single click.
            Grid.CellDoubleClick += cellclick;
        }
        public void SelectAll()
        {
            foreach (DataGridViewRow x in this.Grid.Rows)
            {
                if (x.IsNewRow)
                {
                    // The placeholder row for new entries is last, so stopping there still covers
                    // every data row.
                    break;
                }
                DataGridViewCheckBoxCell c = (DataGridViewCheckBoxCell)x.Cells["CheckBoxColumn"];
                // Toggles each box: null or false becomes true, and true becomes false, so a
                // second call undoes the first.
                c.Value = c.Value == null || Boolean.Parse(c.Value.ToString()) == false;
            }
        }
        /// <summary>
        /// 取消更新操作事件
        /// 设置加载行
        /// </summary>
        /// <param name="rows"></param>
        public void SetRows(List<Dictionary<string,object>> rows)
        {
            // Detaching the handler keeps the cell writes in SetRow from queueing loaded rows as
            // updates.
            Grid.CellValueChanged -= this.ActionUpdRows;
            SetGridRows(rows);
            this.Grid.CellValueChanged += this.ActionUpdRows;
        }
        public void SetGridRows(List<Dictionary<string, object>> rows)
        {
            foreach (var x in rows)
            {
                SetRow(x);
            }
            // LoadRows is replaced, not appended, so clear the grid before reloading, or rows from
            // the earlier load will count as additions.
            SetLoadRows(rows);
        }
        /// <summary>
        /// 设置一行，为了树形更新和添加功能 -1 为添加一行 不然为修改
        /// 当前代码暂时只考虑添加一行操作
        /// </summary>
        /// <param name="row"></param>
        /// <param name="indexrow">-1 为添加行</param>
        public void SetRow(Dictionary<string, object> row,int indexrow= -1)
        {
            // An index of -1 appends a row and uses the index that Rows.Add returns; any other
            // value overwrites that existing row.
            int index = indexrow == -1 ? Grid.Rows.Add() : indexrow;
            //添加
            foreach (var r in row)
            {
                // Keys without a matching column are dropped, so extra fields are neither shown
                // nor returned by GetRow.
                if (Grid.Columns.Contains(r.Key))
                {
                    Grid.Rows[index].Cells[r.Key].Value = r.Value;
                }
            }
        }
        /// <summary>
        /// 设置加载行并使指定行颜色变色
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="coloritemname"></param>
        public void SetRowsColor(List<Dictionary<string, object>> rows,string coloritemname)
        {
            Grid.CellValueChanged -= this.ActionUpdRows;
            SetRowColor(rows, coloritemname);
            this.Grid.CellValueChanged += this.ActionUpdRows;
        }
        private void SetRowColor(List<Dictionary<string, object>> rows, string coloritemname)
        {
            foreach (var x in rows)
            {
                SetRow(x, Color.LightBlue, coloritemname);
            }
            SetLoadRows(rows);
        }
        private void SetRow(Dictionary<string, object> row,Color color, string coloritemname)
        {
            int i = Grid.Rows.Add();
            foreach (var r in row)
            {
                if (Grid.Columns.Contains(r.Key))
                {
                    Grid.Rows[i].Cells[r.Key].Value = r.Value;
                }
            }
            // The flag field must exist and parse as an int, or this throws; only the value 1
            // colours the row, so "1" gives LightBlue and "0" leaves it plain.
            if (int.Parse(row[coloritemname].ToString()) == 1)
            {
                Grid.Rows[i].DefaultCellStyle.BackColor = color;
            }
        }
        /// <summary>
        /// 初始化一个加载列表字段
        /// </summary>
        /// <param name="rows"></param>
        private void SetLoadRows(List<Dictionary<string, object>> rows)
        {
            // Reset first so LoadRows.Count equals the size of the latest load, which
            // ActionAddRows uses as the first index of new rows.
            LoadRows.Clear();
            foreach (var x in rows)
            {
                // LoadRows keeps the caller's own dictionaries.
                LoadRows.Add(x);
            }
        }
        /// <summary>
        /// 获取所有行
        /// </summary>
        /// <returns></returns>
        public List<Dictionary<string,object>> GetRows()
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            if(Grid==null||Grid.Rows.Count == 0)
            {
                return rows;
            }
            foreach (DataGridViewRow x in this.Grid.Rows)
            {

                if (x.IsNewRow)
                {
                    break;
                }
                rows.Add(this.GetRow(x.Index));
            }
            return rows;
        }
        /// <summary>
        /// 获取指定行的值
        /// </summary>
        /// <param name="index">行下标</param>
        /// <returns></returns>
        public Dictionary<string, object> GetRow(int index)
        {
            Dictionary<string, object> row = new Dictionary<string, object>();

            var dr = this.Grid.Rows[index];
            // The placeholder row yields an empty dictionary.
            if (dr.IsNewRow)
            {
                return row;
            }
            foreach (DataGridViewColumn x in this.Grid.Columns)
            {
                if (x.Name == "CheckBoxColumn")
                {
                    continue;
                }
                // Every column except the checkbox is included, hidden ones too; empty cells
                // become DBNull.Value, which the key checks in this class also test for.
                row.Add(x.Name, dr.Cells[x.Index].Value==null?DBNull.Value: dr.Cells[x.Index].Value);//保留最原始数值
            }
            return row;
        }
        /// <summary>
        /// 获取已经选择的行
        /// </summary>
        /// <returns></returns>
        public List<Dictionary<string, object>> GetSelectRows()
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            foreach (DataGridViewRow x in Grid.Rows)
            {
                // Only a checkbox whose text parses as true counts; the placeholder row's null
                // value is skipped.
                if (x.Cells[0].Value != null && Boolean.Parse(x.Cells[0].Value.ToString()) == true)
                {
                    rows.Add(GetRow(x.Index));
                }
            }
            return rows;
        }
        #region 增删改 操作
        /// <summary>
        /// 添加操作
        /// </summary>
        public void ActionAddRows()
        {
            // Rows past the loaded count are taken as new ones. This assumes new rows are only
            // appended after the loaded rows and that deletions have not shifted them; each call
            // gathers them anew.
            this.AddRows.Clear();
            // For example, with 3 loaded rows and 2 appended, Rows.Count is 6: indexes 3 and 4 are
            // gathered, and index 5 is the placeholder that ends the loop.
            for (int i = LoadRows.Count; i <= this.Grid.Rows.Count; i++)
            {
                if (this.Grid.Rows[i].IsNewRow)
                {
                    break;
                }
                this.AddRows.Add(this.GetRow(i));
            }
        }
        /// <summary>
        /// 删除操作
        /// </summary>
        public void ActionDelRows()
        {
            // Detaching the handler keeps row removal from firing update tracking.
            this.Grid.CellValueChanged -= this.ActionUpdRows;
            ActionDeleteRows();
            this.Grid.CellValueChanged += this.ActionUpdRows;
        }
        private void ActionDeleteRows()
        {
            List<DataGridViewRow> rs = new List<DataGridViewRow>();
            //这里先删除界面的数据
            foreach (DataGridViewRow x in Grid.Rows)
            {
                // Convert.ToBoolean treats a box that was never ticked (null) as false.
                if (Convert.ToBoolean(x.Cells["CheckBoxColumn"].Value))
                {
                    rs.Add(x);
                }
            }
            if (rs.Count == 0) {
                return;
            }
            foreach (var item in rs)
            {
                // Only rows with a key are recorded as deletions; rows that were never stored
                // simply leave the grid.
                if (item.Cells[onlyval].Value != null && item.Cells[onlyval].Value != DBNull.Value)//唯一索引存在
                {
                    var row = GetRow(item.Index);
                    // Dropping the key from LoadRows shrinks the loaded count in step with the
                    // grid, and dropping it from UpdRows keeps a deleted row out of the updates.
                    this.RemoveListRow(this.LoadRows, row[onlyval]);
                    this.RemoveListRow(this.UpdRows, row[onlyval]);
                    this.DelRows.Add(row);
                }
                Grid.Rows.Remove(item);//删除存在
            }
        }
        /// <summary>
        /// Compares with object.Equals, so the stored value must have the same boxed type as the
        /// key (an int 5 does not match a long 5); if several rows match, the last one is removed.
        /// </summary>
        private void RemoveListRow(List<Dictionary<string, object>> rows, object val)
        {
            Dictionary<string, object> rrow = null;
            foreach (var x in rows)
            {
                if (val.Equals(x[onlyval]))
                {
                    rrow = x;
                }
            }
            if (!DBNull.Value.Equals(rrow))
            {
                rows.Remove(rrow);
            }
        }
        /// <summary>
        /// 修改数据
        /// </summary>
        public void ActionUpdRows(object sender, DataGridViewCellEventArgs e)
        {
            // Column 0 is the checkbox, so ticking a row does not count as an edit.
            if (e.ColumnIndex == 0)
            {

                return;
            }
            // Rows without a key value are new and are left to ActionAddRows.
            var val = Grid.Rows[e.RowIndex].Cells[onlyval].Value;
            if (val==null||val==DBNull.Value)
            {
                return;
            }
            var row = GetRow(e.RowIndex);
            // Replacing the earlier snapshot means UpdRows holds only the latest values of each
            // edited row.
            RemoveUpdRow(row[onlyval]);
            UpdRows.Add(row);
            
        }
        /// <summary>
        /// 移除指定的值行
        /// </summary>
        /// <param name="val"></param>
        private void RemoveUpdRow(object val)
        {
            Dictionary<string, object> row = null;
            // Stops at the first row whose key equals val.
            foreach (var x in UpdRows)
            {
                if (val.Equals(x[onlyval]))
                {
                    row = x;
                    break;
                }
            }
            if (DBNull.Value.Equals(row))
            {
                return;
            }
            UpdRows.Remove(row);
        }

        /// <summary>
        /// 获取这个删增修的操作数据
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, List<Dictionary<string, object>>> GetChangeRows()
        {
            ActionAddRows();
            // The lists returned are the class's own fields, not copies, so later edits and
            // ClearGridData change what a caller holds.
            return new Dictionary<string, List<Dictionary<string, object>>>() { { "ins", this.AddRows }, { "upd", this.UpdRows }, { "del", this.DelRows } };
        }
        /// <summary>
        /// 清空列表数据
        /// </summary>
        public void ClearGridData()
        {
            Grid.Rows.Clear();
            LoadRows.Clear();
            AddRows.Clear();
            UpdRows.Clear();
            DelRows.Clear();
        }
        #endregion
    }
    /// <summary>
    /// 自定义带动态样式的Grid
    /// </summary>
    public class WHBGrid : DataGridView
    {
        public WHBGrid()
        {
            // Double buffering reduces flicker when the grid repaints.
            this.DoubleBuffered = true;
            this.MultiSelect = false;
            this.RowHeadersVisible = false;
            // This keeps a trailing placeholder row, which the IsNewRow checks in this class stop
            // at or skip.
            this.AllowUserToAddRows = true;
        }
    }
}
