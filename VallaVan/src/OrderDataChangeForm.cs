/*
 * Lays out a cancel button and a save button in row 0 and the grid in row 1, and resizes the grid
 * when the window size changes.
 */
using System;
using System.Windows.Forms;

namespace VallaVan
{
    public class OrderDataChangeForm : DetailDataForm
    {
        public EventHandler ActionSave { get; set; }
        private Button BtnQuit = new Button(); 
        public Button BtnSave = new Button(); 
        public OrderDataChangeForm(System.Windows.Forms.Form p, InterFaceDataHelp _whdb, InterFaceWHGrid _whgrid) : base(p,  _whdb, _whgrid, 800, 600)
        {

            int rowsindex = _CPosion.AddRow();
            _CPosion.AddRowItem(rowsindex, new ControlPropetry(BtnQuit, "取消"));
            _CPosion.AddRowItem(rowsindex, new ControlPropetry(BtnSave, "保存"));

            rowsindex = _CPosion.AddRow();
            _CPosion.AddRowItem(rowsindex, new ControlPropetry(_WHGrid.Grid, ""));
            // The grid fills the window less 30 in width and 75 in height. If Width and Height are
            // 800 and 600, the grid is 770 by 525.
            _CPosion.GetControlPropetry(rowsindex, 0).SetWidth(this.Width - 30).SetHeight(this.Height - 75);
            _CPosion.SetControlLocation(0, new System.Drawing.Point(5, 5));
            _CPosion.SetControlLocation(1, new System.Drawing.Point(5, 34));
            ButtonClick();
        }


        public override  void FormSizeChanged(object sender, EventArgs e)
        {
            // Indices 1, 0 reach the grid only while the constructor adds the button row first.
            _CPosion.GetControlPropetry(1, 0).SetWidth(this.Width - 30).SetHeight(this.Height - 75);
        }

        public void ButtonClick()
        {
            // Cancel hides the form instead of closing it, so the same instance can be shown
            // again.
            BtnQuit.Click += (object o, EventArgs e) => { Hide(); };
        }
      
        
    }
}
