namespace KLBarCodeAPI.Models
{
    /// <summary>
    /// Result row for a proposed stock-transfer document. cFlag holds the two-digit status codes
    /// listed below, and callers compare it as a string, so keep the leading zero.
    /// </summary>
    public class m_TransVouchLeftData
    { 
        /// <summary>
        /// 00-空 
        /// 01-库存为零 
        /// 组织拒绝此零值单据增加进入,如果需要请组织手工增加即可 
        /// 02-单据出库为零 
        /// 组织拒绝此零值单据增加进入,如果需要请组织手工增加即可 
        /// 03-单据入库为零 
        /// 组织拒绝此零值单据增加进入,如果需要请组织手工增加即可 
        /// 04-已存在此条单据  
        /// 05-库存不会产生变更,此单据不一定需要生成,请确认之后增加此 
        /// 单据 
        /// </summary> 
        public string cFlag { get; set; }

        /// <summary>
        /// 04-已存在此条单据 
        /// </summary> 
        public string cResult { get; set; }

        /// <summary>
        /// 单据号  
        /// </summary> 
        public string cTVCode { get; set; }

        /// <summary>
        /// 入库仓库编号 
        /// </summary>
        public string cIWhCode { get; set; }

        /// <summary>
        /// Display name for cIWhCode. Only the code is likely to be written back to the document.
        /// </summary>
        public string cIWhName { get; set; }

        /// <summary>
        /// 出库仓库 
        /// </summary>
        public string cOWhCode { get; set; }

        /// <summary>
        /// Display name for cOWhCode, paired with it the same way as the inbound warehouse name.
        /// </summary>
        public string cOWhName { get; set; }

        /// <summary>
        /// 存货编码 
        /// </summary>
        public string cInvCode { get; set; }

        /// <summary>
        /// 存货名称 
        /// </summary>
        public string cInvName { get; set; }

        /// <summary>
        /// 入库部门  
        /// </summary>
        public string cIDepCode { get; set; }


        /// <summary>
        /// 批号 
        /// </summary>
        public string cInvAddCode { get; set; }


        /// <summary>
        /// 审核人 
        /// </summary>
        public string cVerifyPerson { get; set; }


        /// <summary>
        /// 入库处理方式 
        /// </summary>
        public string OtherInHandler { get; set; }


        /// <summary>
        /// 出库处理方式 
        /// </summary>
        public string OtherOutHandler { get; set; }
        /// <summary>
        /// 数量 
        /// </summary>
        public double? iTVQuantity { get; set; }

        /// <summary>
        /// 累计数量 
        /// </summary>
        public double? iTvSumQuantity { get; set; }

    }

}
