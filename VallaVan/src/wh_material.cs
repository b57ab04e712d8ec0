/*
 * Data models for material demand, order sequence records and order rows, with view-shaped
 * variants. wh_order and wh_node_order carry the full marks: primary key autoid, reference key
 * codeid, defaults on execqty, vsion and createtime, and DeleteValueIsextendAttribute on isextend.
 * v_wh_order adds billcode and enableqty but keeps only the primary-key and default marks.
 * wh_now_material holds just autoid, the single column DataHelp.GenerateMaterial writes to that
 * table.
 */
using DataSql;
using System;
namespace VallaVan
{
    /// <summary>
    /// 物料需求
    /// </summary>
    public class wh_material : ModelBase
    {
        /// <summary>
        /// Primary key; isextend below carries the same DeleteValueIsextendAttribute mark as on
        /// wh_order.
        /// </summary>
        [PrimaryKeyAttribute]
        public int autoid { get; set; }
        public string billcode { get; set; }
        public int orderautoid { get; set; }
        public string orderbillcode { get; set; }
        public string ordercontract { get; set; }
        public string ordercode { get; set; }
        public string orderenname { get; set; }
        public int goodsid { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public string specs { get; set; }
        public string unitname { get; set; }

        public int traderid { get; set; }
        public string tradername { get; set; }
        public decimal orderqty { get; set; }
        [DeleteValueIsextendAttribute]
        public int isextend { get; set; }
        public string remark1 { get; set; }
        public string remark2 { get; set; }
        /// <summary>
        /// No DefaultValueAttribute here, unlike createtime on wh_ordercode and wh_order.
        /// </summary>
        public DateTime createtime { get; set; }
        public string sdbillcode { get; set; }
    }

    /// <summary>
    /// autoid carries no PrimaryKeyAttribute here.
    /// </summary>
    public class wh_now_material : ModelBase
    {
        public int autoid { get; set; }
    }

    /// <summary>
    /// 订单流水表
    /// </summary>
    public class wh_ordercode : ModelBase
    {
        [PrimaryKeyAttribute]
        public int autoid { get; set; }
        /// <summary>
        /// The only not-null mark in wh_ordercode besides the key.
        /// </summary>
        [NotNullValueAttribute]
        public string billcode { get; set; }
        public string ordername { get; set; }
        /// <summary>
        /// itemcount and outcount are plain ints with no default mark.
        /// </summary>
        public int itemcount { get; set; }
        public int outcount { get; set; }
        public string remark1 { get; set; }
        public string remark2 { get; set; }
        [DefaultValueAttribute]
        public DateTime createtime { get; set; }
    }

    /// <summary>
    /// 订单excel原表
    /// </summary>
    public class wh_order : ModelBase
    {
        [PrimaryKeyAttribute]
        public int autoid { get; set; }
        /// <summary>
        /// Reference key; wh_node_order has the only other codeid marked this way.
        /// </summary>
        [RefeneceKeyAttribute]
        public int codeid { get; set; }
        public string contract { get; set; }
        public string group { get; set; }
        public string material { get; set; }
        public string shorttext { get; set; }
        public string componentno { get; set; }
        public string componenttext { get; set; }
        public decimal childper { get; set; }
        /// <summary>
        /// 已被计划执行的数量
        /// </summary>
        [DefaultValueAttribute] 
        public decimal execqty { get; set; }
        public string boxnumber { get; set; }
        public string notes { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        [DefaultValueAttribute]
        public string vsion { get; set; }
        /// <summary>
        /// 是否扩展
        /// </summary>
        [DeleteValueIsextendAttribute]
        public int isextend { get; set; }
        /// <summary>
        /// 是否有变更
        /// </summary>
        public int ischange { get; set; }
        public string remark { get; set; }
        public string remark1 { get; set; }
        public string remark2 { get; set; }
        [DefaultValueAttribute] 
        public DateTime createtime { get; set; }
    }

    /// <summary>
    /// Same columns as wh_order plus billcode and enableqty; here codeid has no reference mark, and
    /// isextend and execqty carry no marks.
    /// </summary>
    public class v_wh_order : ModelBase
    {
        [PrimaryKeyAttribute]
        public int autoid { get; set; }
        public int codeid { get; set; }
        public string billcode { get; set; }
        public string contract { get; set; }
        public string group { get; set; }
        public string material { get; set; }
        public string shorttext { get; set; }
        public string componentno { get; set; }
        public string componenttext { get; set; }
        public decimal childper { get; set; }
        /// <summary>
        /// 未被计划执行的数量
        /// </summary>
        public decimal enableqty { get; set; }
        /// <summary>
        /// 已被计划执行的数量
        /// </summary>
        public decimal execqty { get; set; }
        public string boxnumber { get; set; }
        public string notes { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        [DefaultValueAttribute]
        public string vsion { get; set; }
        /// <summary>
        /// 是否扩展
        /// </summary>
        public int isextend { get; set; }
        /// <summary>
        /// 是否有变更
        /// </summary>
        public int ischange { get; set; }
        public string remark { get; set; }
        public string remark1 { get; set; }
        public string remark2 { get; set; }
        [DefaultValueAttribute]
        public DateTime createtime { get; set; }
    }

    /// <summary>
    /// Repeats wh_order's columns and marks, adding orderitems.
    /// </summary>
    public class wh_node_order : ModelBase
    {
        [PrimaryKeyAttribute]
        public int autoid { get; set; }
        public int orderitems { get; set; }
        [RefeneceKeyAttribute]
        public int codeid { get; set; }
        public string contract { get; set; }
        public string group { get; set; }
        public string material { get; set; }
        public string shorttext { get; set; }
        public string componentno { get; set; }
        public string componenttext { get; set; }
        public decimal childper { get; set; }
        /// <summary>
        /// 已被计划执行的数量
        /// </summary>
        [DefaultValueAttribute]
        public decimal execqty { get; set; }
        public string boxnumber { get; set; }
        public string notes { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        [DefaultValueAttribute]
        public string vsion { get; set; }
        /// <summary>
        /// 是否扩展
        /// </summary>
        [DeleteValueIsextendAttribute]
        public int isextend { get; set; }
        /// <summary>
        /// 是否有变更
        /// </summary>
        public int ischange { get; set; }
        public string remark { get; set; }
        public string remark1 { get; set; }
        public string remark2 { get; set; }
        [DefaultValueAttribute]
        public DateTime createtime { get; set; }
    }

    /// <summary>
    /// No key or other marks; date_only is held as a string, not a DateTime.
    /// </summary>
    public class v_wh_node_order : ModelBase
    {
        public int orderitems { get; set; }
        public int autoid { get; set; }
        public string billcode { get; set; }
        public string ordername { get; set; }
        public int itemqty { get; set; }
        public string date_only { get; set; }
    }
}
