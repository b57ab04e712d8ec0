/*
 * Hosts a TreeView inside a form that is placed as a child of another form, and fills the tree
 * from two data sources. LoadTree first looks up goods by the row's componentno and takes the
 * first match's code. That code, together with the row's vsion, then drives the "getbom" query,
 * and WHTreeShow renders the result. Closing the form only hides it, and resizing keeps the tree
 * at fixed margins inside the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VallaVan
{
    public class BaseTreeForm:Form
    {
        TreeView _tree { get; set; }
        WHTreeShow _whtree { get; set; }
        InterFaceDataHelp _whdbbom { get; set; }
        InterFaceDataHelp _whdbgoods { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="f">显示的窗体</param>
        /// <param name="w">窗体宽</param>
        /// <param name="h">窗体高</param>
        public BaseTreeForm(Form f,InterFaceDataHelp dbbom, InterFaceDataHelp dbgoods, int w = 600, int h = 400)
        {
            this.Width = w;
            this.Height = h;
            // TopLevel has to be false before the form can be given a Parent; WinForms rejects a
            // top-level form as a child control.
            TopLevel = false;
            this.Parent = f;
            this.Location = new Point(50, 50);
            _tree = new TreeView();
            _whtree = new WHTreeShow(_tree);
            _whdbbom = dbbom;
            _whdbgoods = dbgoods;

            _tree.Location = new Point(2, 2);
            // The 23 and 45 pixel margins are repeated in FormSizeChanged, so both places must
            // change together; for example, the default 600×400 form gives a 577×355 tree.
            _tree.Width = this.Width-23;
            _tree.Height = this.Height - 45;
            this.Controls.Add(_tree);
            this.FormClosing += new FormClosingEventHandler(this.FormClosingClick);//用作托管的窗体关闭
            this.SizeChanged += new EventHandler(this.FormSizeChanged);//窗体自动适应大小
        }
        //隐藏关闭按钮，防止错误关闭
        public void FormClosingClick(object sender, FormClosingEventArgs e)
        {
            // Cancelling the close keeps the form and its tree alive, so Show and LoadTree can be
            // used again later.
            e.Cancel = true;
            this.Hide();
        }
        //根据父窗体改变大小
        public void FormSizeChanged(object sender, EventArgs e)
        {
            _tree.Width = this.Width-23;
            _tree.Height = this.Height-45;
        }
        //查询树形数据加载
        public bool LoadTree(Dictionary<string, object> row)
        {
            // The tree is cleared before any query, so a failed lookup leaves it empty instead of
            // still showing the previous BOM.
            _whtree.ClearTreeData();
            // The row must contain "componentno" and "vsion", otherwise the dictionary indexer
            // throws KeyNotFoundException.
            var cds = _whdbgoods.QueryData(new List<InterFaceQueryData>()
            {
                new QueryDataRow(){ QueryName="enname", QueryCondition="equals",Queryvalue=row["componentno"].ToString() }
            });
            if (cds.Count == 0)
            {
                MessageBox.Show("图号无对应编码");
                return false;
            }
            // Only the first goods match is used, even if several rows share the same enname.
            var rs = _whdbbom.QueryData("getbom", new Dictionary<string, object>() { { "goodscode", cds[0]["code"] }, { "vsion", row["vsion"] } });
            if (rs.Count == 0)
            {
                MessageBox.Show("无BOM");
                return false;
            }
            _whtree.LoadTree(rs);
            return true;
        }
    }
}
