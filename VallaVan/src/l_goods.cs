using DataSql;
namespace VallaVan
{
    /// <summary>
    /// 产品号档案类
    /// </summary>
    public class l_goods : ModelBase
    {
        /// <summary>
        /// Primary key; bom, bom_now and wh_material refer to it through goodsid.
        /// </summary>
        [PrimaryKeyAttribute]
        public int goodsid { get; set; }
        /// <summary>
        /// 产品码
        /// </summary>
        [UniqueValueAttribute]
        public string code { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        [NotNullValueAttribute]
        public string name { get; set; }
        /// <summary>
        /// 产品规则
        /// </summary>
        public string specs { get; set; }
        /// <summary>
        /// 产品英文名称
        /// </summary>
        public string enname { get; set; }
    }
}
