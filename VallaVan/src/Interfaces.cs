/*
 * Contracts shared by the windows: ITable for anything the main menu can show, a data helper that
 * moves rows as lists of key-to-value dictionaries, a query field triple, a pop-up lookup form,
 * and a grid that reads and writes rows in that same dictionary shape.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace VallaVan
{
    public interface ITable
    {
        void Show();
    }

    public interface InterFaceDataHelp
    {
        List<Dictionary<string, object>> QueryData(List<InterFaceQueryData> Lquerydata);
        List<Dictionary<string, object>> QueryData(string spname, Dictionary<string, object> param);
        /// <summary>
        /// Takes the same shape that GetChangeRows returns, so a grid's changes can be passed
        /// straight in.
        /// </summary>
        string SaveChanges(Dictionary<string, List<Dictionary<string, object>>> changeRows);
        string ExtendOrder(List<Dictionary<string, object>> rows);
        List<Dictionary<string, object>> GetExcelOrderData(string filepath, int columnscount = 0);
        string UpdateOrder(List<Dictionary<string, object>> rows);
        string UpdateOrderNewData(List<Dictionary<string, object>> rows);
        List<Dictionary<string, object>> GetCData();
        string UpdateOrderData(int codeid);
        void CheckOrderItem(string codeid);
        string GenerateMaterial(List<Dictionary<string, object>> rows, bool merge = false);
        string DelBom(Dictionary<string, object> row);
        string AddBom(List<Dictionary<string, object>> rows);
    }

    public interface InterFaceQueryData
    {
        string QueryName { get; set; }
        string QueryCondition { get; set; }
        string Queryvalue { get; set; }
    }

    /// <summary>
    /// Implemented by QueryData and BomShow. BomShow leaves SetCallBack and SetControlValue empty,
    /// and QueryData's LoadTreeData returns true without loading anything.
    /// </summary>
    public interface InterFaceQueryForm
    {
        void ShowHideForm();
        void SetCallBack(Action<Dictionary<string, object>> cb);
        bool LoadTreeData(Dictionary<string, object> row);
        void SetControlValue(string val);
    }

    public interface InterFaceWHGrid
    {
        void SelectAll();
        /// <summary>
        /// Exposes the underlying grid control, as QueryGoods does when it sets ReadOnly.
        /// </summary>
        WHBGrid Grid { get; set; }
        void SetCellClick(DataGridViewCellEventHandler cellclick);
        void SetColumnsDisableEdit(List<string> ls);
        void SetRows(List<Dictionary<string, object>> lrs);
        /// <summary>
        /// The default colour key is "ischange", which is a column of the order grids.
        /// </summary>
        void SetRowsColor(List<Dictionary<string, object>> rows, string coloritemname = "ischange");
        void SetRow(Dictionary<string, object> row, int indexrow = -1);
        void ClearGridData();
        void SetColumns(Dictionary<string, string> Col);
        void SetColumnsHide(List<string> ls);
        void SetColumnsWidth(Dictionary<string, int> Col);
        List<Dictionary<string, object>> GetRows();
        Dictionary<string, object> GetRow(int index);
        List<Dictionary<string, object>> GetSelectRows();
        void ActionDelRows();
        Dictionary<string, List<Dictionary<string, object>>> GetChangeRows();
    }
}
