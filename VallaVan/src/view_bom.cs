using DataSql;
using System;
namespace VallaVan
{
    /// <summary>
    /// BOMth
    /// 成品
    /// </summary>
    public class view_bom_parent : ModelBase
    {
        /// <summary>
        /// Primary key of the finished-product row.
        /// </summary>
        [PrimaryKeyAttribute]
        public int autoid { get; set; }
        /// <summary>
        /// 父ID
        /// </summary>
        public int parentid { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        public string vsion { get; set; }

        //物料编号
        public int goodsid { get; set; }
        //物料编码
        [NotNullValueAttribute]
        public string code { get; set; }
        //物料名称
        public string name { get; set; }
        //物料规格
        public string specs { get; set; }

        /// <summary>
        /// 销售单价
        /// </summary>
        public decimal price { get; set; }
        /// <summary>
        /// 材料单价
        /// </summary>
        public decimal materialprice { get; set; }
        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal costprice { get; set; }
        //备用1
        public string reamrk1 { get; set; }
        //备用2
        public string reamrk2 { get; set; }
        //备用3
        public string reamrk3 { get; set; }
        //备用4
        public string reamrk4 { get; set; }
        //备用5
        public string reamrk5 { get; set; }
        //备用6
        public string reamrk6 { get; set; }
        [DefaultValueAttribute]
        public DateTime createtime { get; set; }
    }

    /// <summary>
    /// Child line of a finished product, joined to the parent by parentid; view columns use the
    /// reamrk spelling, not remark.
    /// </summary>
    public class view_bom_child : ModelBase
    {
        public int autoid { get; set; }
        /// <summary>
        /// 父ID
        /// </summary>
        public int parentid { get; set; }
        public int item { get; set; }
        /// <summary>
        /// 版本
        /// </summary>
        public string vsion { get; set; }

        //物料编号
        public int goodsid { get; set; }
        //物料编码
        [NotNullValueAttribute]
        public string code { get; set; }
        //物料名称
        public string name { get; set; }
        //物料规格
        public string specs { get; set; }

        /// <summary>
        /// Must be set; nqty and dqty are not marked.
        /// </summary>
        [NotNullValueAttribute]
        public decimal qty { get; set; }
        public decimal nqty { get; set; }
        public decimal dqty { get; set; }
        /// <summary>
        /// 销售单价
        /// </summary>
        public decimal price { get; set; }
        /// <summary>
        /// 材料单价
        /// </summary>
        public decimal materialprice { get; set; }
        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal costprice { get; set; }
        //备用1
        public string reamrk1 { get; set; }
        //备用2
        public string reamrk2 { get; set; }
        //备用3
        public string reamrk3 { get; set; }
        //备用4
        public string reamrk4 { get; set; }
        //备用5
        public string reamrk5 { get; set; }
        //备用6
        public string reamrk6 { get; set; }
        /// <summary>
        /// Has no DefaultValue mark, unlike the parent view.
        /// </summary>
        public DateTime createtime { get; set; }
    }

}
