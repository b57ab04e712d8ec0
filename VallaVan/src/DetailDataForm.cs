using System.Windows.Forms;
using System.Collections.Generic;

using DataSql;

namespace VallaVan
{
    //明细界面
    public class DetailDataForm : BaseForm
    {
        //查询的form数据的界面
        public Dictionary<string, InterFaceQueryForm> QueryForm { get; set; }
        public DetailDataForm(Form p, InterFaceDataHelp _whdb, InterFaceWHGrid _whgrid, int w = 800, int h = 600) : base(p, _whdb, _whgrid, w, h)
        {
            QueryForm = new Dictionary<string, InterFaceQueryForm>();
        }

        public virtual void SaveData()
        {
            // Clears the grid only when the save worked, so rows that were not saved stay in view.
            string msg = _WHDb.SaveChanges(_WHGrid.GetChangeRows());
            if (msg == "保存成功") _WHGrid.ClearGridData();
            Ms(msg);
        }
    }


    public class QueryDataRow : InterFaceQueryData
    {
        public string QueryName { get ; set ; }
        public string QueryCondition { get; set; }
        public string Queryvalue { get; set; }
    }
}
