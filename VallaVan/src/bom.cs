/*
 * Two data models for bill-of-materials rows. On bom, autoid is the primary key, parentid a
 * reference key, goodsid and vsion are marked not-null, and createtime carries a default mark.
 * bom_now repeats the other columns without autoid and keeps only goodsid's not-null mark.
 * DataHelp.AddBom maps rows through bom_now before inserting into the bom_now table.
 */
using DataSql;
using System;
namespace VallaVan
{
    /// <summary>
    /// BOM表
    /// </summary>
    public class bom : ModelBase
    {
        /// <summary>
        /// The only primary key here; bom_now has no autoid column at all.
        /// </summary>
        [PrimaryKeyAttribute]
        public int autoid { get; set; }
        /// <summary>
        /// 父ID
        /// </summary>
        [RefeneceKeyAttribute]
        public int parentid { get; set; }
        public int item { get; set; }
        //物料编号
        [NotNullValueAttribute]
        public int goodsid { get; set; }
        /// <summary>
        /// 版本
        /// </summary>
        [NotNullValueAttribute]
        public string vsion { get; set; }
        /// <summary>
        /// 加工码
        /// </summary>
        public string makecode { get; set; }

        /// <summary>
        /// bom_now declares the same three decimal quantity columns.
        /// </summary>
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
        public string remark1 { get; set; }
        //备用2
        public string remark2 { get; set; }
        //备用3
        public string remark3 { get; set; }
        //备用4
        public string remark4 { get; set; }
        //备用5
        public string remark5 { get; set; }
        //备用6
        public string remark6 { get; set; }
        [DefaultValueAttribute]
        public DateTime createtime { get; set; }
    }

    /// <summary>
    /// Has no PrimaryKeyAttribute or RefeneceKeyAttribute, unlike bom.
    /// </summary>
    public class bom_now: ModelBase
    {
        public int parentid { get; set; }
        public int item { get; set; }
        //物料编号
        [NotNullValueAttribute]
        public int goodsid { get; set; }
        /// <summary>
        /// Not marked NotNullValueAttribute here, unlike vsion on bom.
        /// </summary>
        public string vsion { get; set; }
        /// <summary>
        /// 加工码
        /// </summary>
        public string makecode { get; set; }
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
        public string remark1 { get; set; }
        //备用2
        public string remark2 { get; set; }
        //备用3
        public string remark3 { get; set; }
        //备用4
        public string remark4 { get; set; }
        //备用5
        public string remark5 { get; set; }
        //备用6
        public string remark6 { get; set; }
        /// <summary>
        /// Carries the same default mark as createtime on bom.
        /// </summary>
        [DefaultValueAttribute]
        public DateTime createtime { get; set; }
    }

}
