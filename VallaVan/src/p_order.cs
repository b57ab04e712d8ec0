/*
 * Three plain models: a purchase order header, its detail lines and a stock summary. None of their
 * properties carries a DataSql attribute, so no key, default or not-null marks are declared.
 */
using DataSql;
using System;
namespace VallaVan
{
    /// <summary>
    /// 采购订单
    /// </summary>
    public class p_order:ModelBase
    {
        /// <summary>
        /// billid also appears on p_orderdetail and is the only column the two models share.
        /// </summary>
        public int billid { get; set; }
        public string billcode { get; set; }
        public DateTime  billdate { get; set; }
        public int billstate { get; set; }
        public int traderid { get; set; }
        public int ctraderid { get; set; }
        public int empid { get; set; }
        public int opid { get; set; }
        public string remark { get; set; }
        public string userdef2 { get; set; }

    }

    public class p_orderdetail : ModelBase
    {
        public int billid { get; set; }
        /// <summary>
        /// 明细行
        /// </summary>
        public int itemno { get; set; }
        public int disc { get; set; }
        public int goodsid { get; set; }
        public int unitid { get; set; }
        public int storeid { get; set; }
        public decimal price { get; set; }
        public decimal quantity { get; set; }
        /// <summary>
        /// taxrate is an int while the money and quantity columns around it are decimal.
        /// </summary>
        public int taxrate { get; set; }
        public decimal amount { get; set; }
        public decimal lcprice { get; set; }
        public decimal lcunitprice { get; set; }
        public decimal lctaxprice { get; set; }
        public decimal lctaxamt { get; set; }
        public decimal lcgoodsamt { get; set; }
        public decimal lcamount { get; set; }
        public decimal unitquantity { get; set; }
        public decimal unitprice { get; set; }
        public decimal unitqty1 { get; set; }
        public decimal taxamt { get; set; }
        public decimal goodsamt { get; set; }
        public decimal taxprice { get; set; }
        public decimal origprice { get; set; }
        public decimal origtaxprice { get; set; }
    }

    /// <summary>
    /// 采购订单库存表
    /// </summary>
    public class porderstore : ModelBase
    {
        /// <summary>
        /// Text columns code, name and specs plus two decimal quantities; the model has no id
        /// column.
        /// </summary>
        public string code { get; set; }
        public string name { get; set; }
        public string specs { get; set; }
        public decimal noqty { get; set; }
        public decimal qty { get; set; }
    }
}
