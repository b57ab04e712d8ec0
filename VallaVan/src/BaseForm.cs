/*
 * Base class for the child windows that sit inside a parent form. The constructor stores the data
 * helper and the grid wrapper, then Init sets up the form and calls the virtual InItControlsPosion
 * so each subclass can lay out its controls. A query runs as QueryLoadData, then QueryData, then
 * GetQueryData, then _WHDb.QueryData, then SetGridRows, and subclasses override the query builder
 * and the way rows fill the grid. Closing the window only hides it, so the same instance can be
 * shown again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DataSql;
namespace VallaVan
{
    public class BaseForm : Form
    {
        protected InterFaceDataHelp _WHDb { get; set; }
        public InterFaceWHGrid _WHGrid { get; set; }
        protected ControlPosion _CPosion { get; private set; }

        /// <summary>
        /// Maps each condition key sent to the data layer to the text shown in the condition
        /// dropdown.
        /// </summary>
        protected Dictionary<string, string> condition = new Dictionary<string, string> {
            { "like","包含"},
            {"equals","等于" },
        };

        protected List<ComboBox> _lcs = new List<ComboBox>();


        public BaseForm(Form parentForm, InterFaceDataHelp _db, InterFaceWHGrid _whgrid, int w, int h) 
        {

            _WHDb = _db;
            _WHGrid = _whgrid;
            
            // Init calls the virtual InItControlsPosion before the subclass constructor body runs,
            // so overrides can use field-initialized controls and _WHGrid but nothing their own
            // constructor sets.
            Init(parentForm, w, h); 
        }

        //初始化
        public void Init(Form pf, int w, int h)
        {
            Width = w;
            Height = h;
            TopLevel = false;
            Parent = pf;
            
            Location = new Point(50, 50);
            _CPosion = new ControlPosion(Controls);
            InItControlsPosion();
            FormClosing += FormClosingClick;
            SizeChanged += FormSizeChanged;

            Click += (sender, e) =>
            {
                BringToFront();
            };
        }
        
        public void FormClosingClick(object sender, FormClosingEventArgs e)
        {
            // Cancelling the close and hiding keeps the instance alive for reuse.
            e.Cancel = true;
            Hide();
        }
        public virtual void FormSizeChanged(object sender, EventArgs e)
        {
            
        }
        //设置 查询下拉列表
        public void SetQueryCombobox(Dictionary<string, string> columns, int comboboxindex)
        {
            var r = new List<string>();
            foreach (var c in columns)
            {
                // Display text goes into Items and the key goes into the Tag list at the same
                // position, so SelectedIndex maps back to a key. With condition, index 1 maps to
                // "equals". An empty dictionary makes the SelectedIndex assignment throw.
                _lcs[comboboxindex].Items.Add(c.Value);
                r.Add(c.Key);
            }
            _lcs[comboboxindex].SelectedIndex = 0;
            _lcs[comboboxindex].Tag = r;
        }
        //初始化控件
        public virtual void InItControlsPosion() { }
        //数据查询
        public void QueryLoadData()
        {
            SetGridRows(this.QueryData());
        }
        public virtual void SetGridRows(List<Dictionary<string, object>> rows)
        {
            // A null result leaves the current rows in the grid.
            if (rows != null)
            {
                _WHGrid.ClearGridData();
                _WHGrid.SetRows(rows);
            }
        }
        public virtual List<Dictionary<string, object>> QueryData()
        {
            List<InterFaceQueryData> Query = GetQueryData();
            return _WHDb.QueryData(Query);
        }

        protected virtual List<InterFaceQueryData> GetQueryData()
        {
            return new List<InterFaceQueryData>() {};
        }
        //提示信息
        public void Ms(string ms)
        {
            MessageBox.Show(ms);
        }
    }
}
