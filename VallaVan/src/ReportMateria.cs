/*
 * Shows a report for a date range. When the search button is clicked, the two picker dates are
 * formatted as yyyy-MM-dd and sent as "btime" and "etime" to the "porderstore" query. The rows
 * that come back replace the grid contents. The layout has one row of range controls above the
 * grid, and FormSizeChanged resizes the grid with the form.
 */
using DataSql;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System;

namespace VallaVan
{
    
    // 采购未入明细
    public  class ReportMateria:DetailDataForm
    {
		private Label _label_btime = new Label();
		private  DateTimePicker _datetimepicker_btime = new DateTimePicker();
		
		private Label _label_etime = new Label();
		private  DateTimePicker _datetimepicker_etime  = new DateTimePicker();
		
		private Button _BtnSearch = new Button();
		
        public ReportMateria(System.Windows.Forms.Form f, InterFaceDataHelp db, InterFaceWHGrid whgrid)
            : base(f, db, whgrid, 800, 600)
        {
   			// The click handler is attached once, in the constructor. The layout itself is built
   			// by InItControlsPosion.
   			_BtnSearch.Click += new EventHandler( SearchClick);
        }
        public override void InItControlsPosion()
        {
        	int labelWidth = 53;
        	int rowIndex = _CPosion.AddRow();
        	_CPosion.AddRowItem(rowIndex,new ControlPropetry(_label_btime,"开始时间"));
        	_CPosion.GetControlPropetry(rowIndex,0).SetWidth(labelWidth).SetVerOffset(4);
        	_CPosion.AddRowItem(rowIndex,new ControlPropetry(_datetimepicker_btime,""));
        	_CPosion.GetControlPropetry(rowIndex,1).SetWidth(110);
        	_CPosion.AddRowItem(rowIndex,new ControlPropetry(_label_etime,"截至时间"));
        	_CPosion.GetControlPropetry(rowIndex,2).SetWidth(labelWidth).SetVerOffset(4);
        	_CPosion.AddRowItem(rowIndex,new ControlPropetry(_datetimepicker_etime,""));
        	_CPosion.GetControlPropetry(rowIndex,3).SetWidth(110);
        	_CPosion.AddRowItem(rowIndex,new ControlPropetry(_BtnSearch,"查询数据"));
        	_CPosion.GetControlPropetry(rowIndex,4).SetVerOffset(-1);
       	
        	rowIndex = _CPosion.AddRow();
            _CPosion.AddRowItem(rowIndex, new ControlPropetry(_WHGrid.Grid, ""));
               // The grid takes the form size minus 28 pixels of width and 75 pixels of height,
               // leaving space for the single control row at y = 5.
               _CPosion.GetControlPropetry(rowIndex, 0).SetWidth(this.Width-28)
               .SetHeight(this.Height-75);
               
            _CPosion.SetControlLocation(0, new Point(3, 5));
            _CPosion.SetControlLocation(1, new Point(3, 32));
        }

        /// <summary>
        /// Row 1, item 0 is the grid, the second row added in InItControlsPosion. The sizes here
        /// must match those used there.
        /// </summary>
        public override void FormSizeChanged(object sender, EventArgs e)
        {
            _CPosion.GetControlPropetry(1, 0).SetWidth(this.Width - 28)
            .SetHeight(this.Height - 75);
        }
        
        /// <summary>
        /// The "yyyy-MM-dd" format drops the time of day from each picker value. No check is made
        /// that the start date comes before the end date. The query result is passed to SetRows
        /// after the grid is cleared, so it replaces rather than adds to the current rows.
        /// </summary>
        public void SearchClick( Object sender, EventArgs e)
        {
        	Dictionary<string,object> _temp = new Dictionary<string,object>();
        	_temp.Add("btime",_datetimepicker_btime.Value.ToString("yyyy-MM-dd") );
        	_temp.Add("etime",_datetimepicker_etime.Value.ToString("yyyy-MM-dd") );
        	
        	List<Dictionary<string,object>> _rows = _WHDb.QueryData("porderstore",_temp);
			_WHGrid.ClearGridData();
			_WHGrid.SetRows(_rows);
        }
    }
}
