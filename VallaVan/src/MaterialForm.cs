/*
 * Manages material list entries. It lays out a toolbar, two filter rows and a data grid, and wires
 * each button to a grid or database action. GetQueryData turns the two filter rows into query
 * conditions. The grid operations go through _WHGrid and the database operations through _WHDb.
 * SetGridRows reloads the grid and colours its rows by the "isextend" field. The constructor wires
 * the button handlers, so they exist before the user can click anything.
 */
using DataSql;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System;

namespace VallaVan
{
    /// <summary>
    /// 材料表项目管理
    /// </summary>
	public class MaterialForm:DetailDataForm
	{
		private Button ButtonDel = new Button();
		private Button ButtonSelect = new Button();
		private Button ButtonGenerateMaterial = new Button();
		private Button ButtonSave = new Button();
		
		private Label _label_generate = new Label();
		private CheckBox _checkbox_generate = new CheckBox();
		
		private Button _Button_Refresh = new Button();
		
		
		private Label _label_queryitem = new Label();
		private ComboBox _combobox_item_name = new ComboBox();
		private Label _label_itemname = new Label();
		private ComboBox _combobox_QueryConditions = new ComboBox();
		private Label _label_QueryText = new Label();
		private TextBox _textbox_Query_val = new TextBox();
		
		private Label _label_queryitem1 = new Label();
		private ComboBox _combobox_item_name1 = new ComboBox();
		private Label _label_itemname1 = new Label();
		private ComboBox _combobox_QueryConditions1 = new ComboBox();
		private Label _label_QueryText1 = new Label();
		private TextBox _textbox_Query_val1 = new TextBox();
		
		private Label _label_isShowGeneratedData = new Label();
		private CheckBox _checkbox_GeneratedData = new CheckBox();
		private Button _Button_Query = new Button();
		private Button _Button_GenerateGoodsTrader = new Button();
		
        /// <summary>
        /// The four combo boxes are added to _lcs before SetQueryCombobox runs. ButtonClick is
        /// called only here, and each extra call would attach a second handler to every button, so
        /// one click would run its action twice.
        /// </summary>
        public MaterialForm(System.Windows.Forms.Form f, InterFaceDataHelp _db, InterFaceWHGrid _whgrid)
            : base(f, _db, _whgrid, 800, 600)
        {
            _lcs.Add(_combobox_item_name);
            _lcs.Add(_combobox_item_name1);
            _lcs.Add(_combobox_QueryConditions);
            _lcs.Add(_combobox_QueryConditions1);
            SetQueryCombobox(condition, 2);
            SetQueryCombobox(condition, 3);

            ButtonClick();
        }
        /// <summary>
        /// Builds four rows in order: the toolbar, the first filter row, the second filter row with
        /// the query buttons, and the grid. GetControlPropetry(row, item) counts items in the order
        /// AddRowItem added them, so inserting a control shifts the index of every later
        /// SetWidth/SetVerOffset target in that row.
        /// </summary>
        public override void InItControlsPosion()
        {
        	int labelWidth = 53;
        	
        	// DropDownList stops free typing. GetQueryData reads SelectedIndex and needs it to
        	// point into the list held in each combo box's Tag.
        	_combobox_item_name.DropDownStyle = ComboBoxStyle.DropDownList;	
        	_combobox_QueryConditions.DropDownStyle = ComboBoxStyle.DropDownList;
        	
        	_combobox_item_name1.DropDownStyle = ComboBoxStyle.DropDownList;	
        	_combobox_QueryConditions1.DropDownStyle = ComboBoxStyle.DropDownList;
        	
        	
            int rowIndex = _CPosion.AddRow();

            _CPosion.AddRowItem(rowIndex, new ControlPropetry(ButtonSelect, "全选/取消"));
            _CPosion.AddRowItem(rowIndex, new ControlPropetry(ButtonDel, "删除"));
            _CPosion.AddRowItem(rowIndex, new ControlPropetry(_Button_Refresh, "刷新数据"));
            _CPosion.AddRowItem(rowIndex, new ControlPropetry(ButtonGenerateMaterial, "生成采购订单"));
            
            _CPosion.AddRowItem(rowIndex, new ControlPropetry(_label_generate, "按明细生成"));
            // The literal row 0 refers to the toolbar row. Item 4 is the "按明细生成" label, the fifth
            // control added above.
            _CPosion.GetControlPropetry(0,4).SetWidth(65).SetVerOffset(4);
            
            _CPosion.AddRowItem(rowIndex, new ControlPropetry(_checkbox_generate, ""));
            _CPosion.GetControlPropetry(0,5).SetVerOffset(-2).SetWidth(15);
            
            _CPosion.AddRowItem(rowIndex, new ControlPropetry(ButtonSave, "保存更新"));

            rowIndex = _CPosion.AddRow();
			
            _CPosion.AddRowItem(rowIndex,new  ControlPropetry(_label_queryitem, "查询项目"));
            _CPosion.GetControlPropetry(rowIndex,0).SetWidth(labelWidth).SetVerOffset(4);
            
            _CPosion.AddRowItem(rowIndex,new ControlPropetry(_combobox_item_name,""));
            _CPosion.GetControlPropetry(rowIndex,1).SetWidth(90);
            
            _CPosion.AddRowItem(rowIndex,new ControlPropetry(_label_itemname,"查询条件"));
            _CPosion.GetControlPropetry(rowIndex,2).SetWidth(labelWidth).SetVerOffset(4);
            
       
            _CPosion.AddRowItem(rowIndex,new ControlPropetry(_combobox_QueryConditions,""));
            _CPosion.GetControlPropetry(rowIndex,3).SetWidth(90);
            
            _CPosion.AddRowItem(rowIndex,new ControlPropetry(_label_QueryText,"查询数值"));
            _CPosion.GetControlPropetry(rowIndex,4).SetWidth(labelWidth).SetVerOffset(4);
            
       
            
            _CPosion.AddRowItem(rowIndex,new ControlPropetry(_textbox_Query_val,""));
            _CPosion.AddRowItem(rowIndex,new ControlPropetry(_label_isShowGeneratedData,"不显示生成"));
            _CPosion.GetControlPropetry(rowIndex,6).SetVerOffset(4).SetWidth(65);
            _CPosion.AddRowItem(rowIndex,new ControlPropetry(_checkbox_GeneratedData,""));
            _CPosion.GetControlPropetry(rowIndex,7).SetVerOffset(-2).SetWidth(15);

            rowIndex = _CPosion.AddRow();
            
            
            _CPosion.AddRowItem(rowIndex,new  ControlPropetry(_label_queryitem1, "查询项目"));
            _CPosion.GetControlPropetry(rowIndex,0).SetWidth(labelWidth).SetVerOffset(4);
            
            _CPosion.AddRowItem(rowIndex,new ControlPropetry(_combobox_item_name1,""));
            _CPosion.GetControlPropetry(rowIndex,1).SetWidth(90);
            
            _CPosion.AddRowItem(rowIndex,new ControlPropetry(_label_itemname1,"查询条件"));
            _CPosion.GetControlPropetry(rowIndex,2).SetWidth(labelWidth).SetVerOffset(4);
            
       
            _CPosion.AddRowItem(rowIndex,new ControlPropetry(_combobox_QueryConditions1,""));
            _CPosion.GetControlPropetry(rowIndex,3).SetWidth(90);
            
            _CPosion.AddRowItem(rowIndex,new ControlPropetry(_label_QueryText1,"查询数值"));
            _CPosion.GetControlPropetry(rowIndex,4).SetWidth(labelWidth).SetVerOffset(4);
            
       
            
            _CPosion.AddRowItem(rowIndex,new ControlPropetry(_textbox_Query_val1,""));
            
            
            _CPosion.AddRowItem(rowIndex,new ControlPropetry(_Button_Query,"查询"));
            // This is item 7 of the third row, after the label, combo, label, combo, label, text
            // box and query button. The horizontal offset separates it from the query button.
            _CPosion.AddRowItem(rowIndex,new  ControlPropetry(_Button_GenerateGoodsTrader,"更新最后采购厂商(每天执行一次即可)"));
            _CPosion.GetControlPropetry(rowIndex,7).SetWidth(220).SetHorOffset(15);
            

            rowIndex = _CPosion.AddRow();
            _CPosion.AddRowItem(rowIndex, new ControlPropetry(_WHGrid.Grid, ""));
            // The grid fills the form minus 30 pixels of width and 135 pixels of height, which
            // leaves room for the three control rows above it.
            _CPosion.GetControlPropetry(rowIndex, 0).SetWidth(this.Width-30)
                .SetHeight(this.Height-135);

            // The row tops at 5, 34, 62 and 92 pixels stack the rows at about 28–30 pixel spacing.
            // The grid row starts at 92.
            _CPosion.SetControlLocation(0, new Point(5, 5));
            _CPosion.SetControlLocation(1,new Point(5,34));
            _CPosion.SetControlLocation(2,new Point(5,62));
            _CPosion.SetControlLocation(3, new Point(5, 92));
        }
        
	
        /// <summary>
        /// Hard-codes row 3, item 0 as the grid. This must stay equal to the grid's position in
        /// InItControlsPosion, or resizing will stretch some other control.
        /// </summary>
        public override void FormSizeChanged(object sender, EventArgs e)
        {

            _CPosion.GetControlPropetry(3, 0).SetWidth(this.Width-30)
                .SetHeight(this.Height-135);
        }
        //按钮事件
        public void ButtonClick()
        {
            ButtonSelect.Click += new EventHandler((object sender, EventArgs e)=>{ _WHGrid.SelectAll(); });

            ButtonDel.Click += new EventHandler( (object sender, EventArgs e)=> {
                _WHGrid.ActionDelRows();
            });

            ButtonSave.Click += new EventHandler( (object sender,EventArgs e)=>{
                SaveData();
            }) ;
            
            ButtonGenerateMaterial.Click += new EventHandler(GenerateMaterial);
            
            _Button_Query.Click += new EventHandler((object sender, EventArgs e)=>{
            	QueryLoadData();
            });
            
            _Button_GenerateGoodsTrader.Click += new EventHandler(GenerateGoodsTrader);
            _Button_Refresh.Click += new EventHandler(RefreshDataClick );
        }


        
        /// <summary>
        /// Sends one "updateflg" query per selected row, with the fixed table name "wh_material"
        /// and that row's "autoid". Then it empties the grid instead of reloading it. Each selected
        /// row must contain an "autoid" key. With nothing selected, the user gets a message and no
        /// query runs.
        /// </summary>
        public void RefreshDataClick( Object sender, EventArgs e)
        {
        	List<Dictionary<string, object>> SelectRows = _WHGrid.GetSelectRows();
        	if( SelectRows.Count == 0 )
        	{
        		Ms("请选中需要刷新的项");
        		return;
        	}
        	foreach (var row in SelectRows) 
        	{
				_WHDb.QueryData("updateflg", new Dictionary<string, object>{{"tablename","wh_material"},{"autoid",row["autoid"]}});
        	}
        	_WHGrid.ClearGridData();
        	Ms("数据刷新成功！");
        }

        /// <summary>
        /// Passes the inverse of the "按明细生成" checkbox: when the box is checked, false is sent. The
        /// string returned by GenerateMaterial is shown to the user as is. With no selection the
        /// method returns without any message.
        /// </summary>
        public void GenerateMaterial(object sender, EventArgs e)
        {
            List<Dictionary<string, object>> SelectRows = _WHGrid.GetSelectRows();
            if( SelectRows.Count == 0)
            {
            	return;
            }
            string str = _WHDb.GenerateMaterial(SelectRows, !_checkbox_generate.Checked);
            Ms(str);
        }
        
        /// <summary>
        /// The "generategoodstrader" query gets a constant id of 1. Its return value is not
        /// inspected, so the success message appears whenever the call returns without throwing.
        /// </summary>
        public  void GenerateGoodsTrader( Object sender , EventArgs e)
        {
        	_WHDb.QueryData("generategoodstrader", new Dictionary<string, object>{{"id",1}});
        	Ms("更新成功");
        }


        /// <summary>
        /// A null list leaves the current grid contents in place. Otherwise the grid is cleared
        /// first, so the new rows replace the old ones rather than being appended to them.
        /// </summary>
        public override void SetGridRows(List<Dictionary<string, object>> rows)
        {
            if (rows == null){ return; }
            _WHGrid.ClearGridData();
      		_WHGrid.SetRowsColor(rows,"isextend");
        }
        
        /// <summary>
        /// Each filter row becomes a condition only if its value text box is non-empty. The field
        /// name and operator come from the Tag list at the selected index. The extra "isextend
        /// noequals 1" condition is added only when the checkbox is ticked and at least one filter
        /// was added. For example, if both values are empty and the box is ticked, the result is an
        /// empty list.
        /// </summary>
        protected override List<InterFaceQueryData> GetQueryData()
        {
        	List<InterFaceQueryData> _querydata = new List<InterFaceQueryData>();

            QueryDataRow _tempquerydata = new QueryDataRow();
            
            _tempquerydata.QueryName = ((List<string>)(_combobox_item_name.Tag))[_combobox_item_name.SelectedIndex];
            _tempquerydata.QueryCondition = ((List<string>)(_combobox_QueryConditions.Tag))[_combobox_QueryConditions.SelectedIndex];
            _tempquerydata.Queryvalue = _textbox_Query_val.Text;
            
            QueryDataRow _tempquerydata1 = new QueryDataRow();
            
            _tempquerydata1.QueryName = ((List<string>)(_combobox_item_name1.Tag))[_combobox_item_name1.SelectedIndex];
            _tempquerydata1.QueryCondition = ((List<string>)(_combobox_QueryConditions1.Tag))[_combobox_QueryConditions1.SelectedIndex];
            _tempquerydata1.Queryvalue = _textbox_Query_val1.Text;
            
            QueryDataRow _tempquerydata2 = new QueryDataRow();
            _tempquerydata2.QueryName = "isextend";
            _tempquerydata2.QueryCondition = "noequals";
            _tempquerydata2.Queryvalue = "1";
            
            if (!string.IsNullOrEmpty(_tempquerydata.Queryvalue))
            {
            	_querydata.Add(_tempquerydata);	
            }
            
            if (!string.IsNullOrEmpty(_tempquerydata1.Queryvalue))
            {
            	_querydata.Add(_tempquerydata1);	
            }
            
            if(_checkbox_GeneratedData.Checked && _querydata.Count>0)
            {
           		_querydata.Add(_tempquerydata2); 
            }
            
            return _querydata;
        }
	}
}
