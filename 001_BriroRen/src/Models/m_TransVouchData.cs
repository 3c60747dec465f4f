using System;

namespace BriroRen.Models
{
    /// <summary>
    /// 转库单详情信息
    /// </summary>
    public class m_TransVouchData
    {
        /// <summary>
        /// 转库单单号
        /// </summary>
        public string cTVCode { get; set; }

        /// <summary>
        /// 转入仓库编码
        /// </summary>
        public string cIWhCode { get; set; }
        /// <summary>
        /// 转入仓库名称
        /// </summary>
        public string cIWhName { get; set; }
        /// <summary>
        /// 存货编码
        /// </summary>
        public string cInvCode { get; set; }

        /// <summary>
        /// 存货名称
        /// </summary>
        public string cInvName { get; set; }
        /// <summary>
        /// 部门编码
        /// </summary>
        public string cIDepCode { get; set; }

        /// <summary>
        /// 存货档次
        /// </summary>
        public string cInvAddCode { get; set; }

         /// <summary>
        /// 部门名称
        /// </summary>
        public string cDepName { get; set; }


        /// <summary>
        /// 签字人
        /// </summary>
        public string cVerifyPerson { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public int? iverifystate { get; set; }

        /// <summary>
        /// 转库单anm
        /// </summary>
        public string cAMNo { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string cMaker { get; set; }

        /// <summary>
        /// 转库autid
        /// </summary>
        public Int64? AutoID { get; set; }

        /// <summary>
        /// 转库行号
        /// </summary>
        public int irowno { get; set; }

        /// <summary>
        /// 转库数量
        /// </summary>
        public double? iTVQuantity { get; set; }

        /// <summary>
        /// 转库数量累计
        /// </summary>
        public double? iTvSumQuantity { get; set; }

        /// <summary>
        /// 转库后数量
        /// </summary>
        public double? LastTransQuantity { get; set; }

        /// <summary>
        /// 转库后数量累计
        /// </summary>
        public double? LastTransSumQuantity { get; set; }

        /// <summary>
        /// 转库件数
        /// </summary>
        public double iTVNum { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string cFree1 { get; set; }

        /// <summary>
        /// free2
        /// </summary>
        public string cFree2 { get; set; }

        /// <summary>
        /// free3
        /// </summary>
        public string cFree3 { get; set; }

        /// <summary>
        /// free4
        /// </summary>
        public string cFree4 { get; set; }

        /// <summary>
        /// free5
        /// </summary>
        public string cFree5 { get; set; }

        /// <summary>
        /// free6
        /// </summary>
        public string cFree6 { get; set; }

        /// <summary>
        /// free7
        /// </summary>
        public string cFree7 { get; set; }

        /// <summary>
        /// free8
        /// </summary>
        public string cFree8 { get; set; }

        /// <summary>
        /// free9
        /// </summary>
        public string cFree9 { get; set; }

        /// <summary>
        /// free10
        /// </summary>
        public string cFree10 { get; set; }

        /// <summary>
        /// 转换率
        /// </summary>
        public double iChangRate { get; set; }

        /// <summary>
        /// 计量单位编码
        /// </summary>
        public string cComUnitCode { get; set; }

        /// <summary>
        /// 计量单位名
        /// </summary>
        public string cComUnitName { get; set; }
    }
}
