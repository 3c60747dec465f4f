using EVVIVO.Api.Model.ST;
using System;
using System.Collections.Generic;
using System.Web;

namespace BriroRen.Models
{
    /// <summary>
    /// 检验单数据对象
    /// </summary>
    public  class CheckVouchData
    {
       /// <summary>
       /// Keeps the passed head and body list as given. Neither argument is checked for null.
       /// </summary>
       public CheckVouchData(Head head,List<Body> bodies)
        {
            // iHead and iBody are public fields, not properties, so the serializer includes them
            // only because Json.NET serializes public fields by default.
            this.iHead = head;
            this.iBody = bodies;
        }
        /// <summary>
        /// 检验单抬头
        /// </summary>
        public Head iHead;
        /// <summary>
        /// 检验单子表
        /// </summary>
        public List<Body> iBody;
        /// <summary>
        /// 检验单抬头
        /// </summary>
     public   class Head
        {
            /// <summary>
            /// 检验单号
            /// </summary>
            public string cCVCode { get; set; }

            /// <summary>
            /// 仓库Code
            /// </summary>
            public string cWhCode { get; set; }

            /// <summary>
            /// 制单人
            /// </summary>
            public string cMaker { get; set; }
            /// <summary>
            /// 检验单条码
            /// </summary>
            public List<ALLBarCode> ALLBarCodes { get; set; }
        }

       /// <summary>
       /// 检验单子表
       /// </summary>
        public  class Body
        {
          /// <summary>
          /// 检验单自增序号
          /// </summary>
            public int AutoID { get; set; }

            /// <summary>
            /// 批号
            /// </summary>
            public string cBatch { get; set; }

            /// <summary>
            /// 货位
            /// </summary>
            public  string cPosition { get; set; }
            /// <summary>
            /// 自由项1
            /// </summary>
            public string cFree1 { get; set; }
            /// <summary>
            /// 项目号
            /// </summary>
            public string cFree10 { get; set; }
            /// <summary>
            /// 自由项2
            /// </summary>
            public string cFree2 { get; set; }
            /// <summary>
            /// 自由项3
            /// </summary>
            public string cFree3 { get; set; }
            /// <summary>
            /// 自由项4
            /// </summary>
            public string cFree4 { get; set; }
            /// <summary>
            /// 自由项5
            /// </summary>
            public string cFree5 { get; set; }
            /// <summary>
            /// 自由项6
            /// </summary>
            public string cFree6 { get; set; }
            /// <summary>
            /// 自由项7
            /// </summary>
            public string cFree7 { get; set; }
            /// <summary>
            /// 自由项8
            /// </summary>
            public string cFree8 { get; set; }
            /// <summary>
            /// 自由项9
            /// </summary>
            public string cFree9 { get; set; }
            /// <summary>
            /// 存货编码
            /// </summary>
            public string cInvCode { get; set; }
            /// <summary>
            /// 检验件数
            /// </summary>
            public decimal iNum { get; set; }
            /// <summary>
            /// 行号
            /// </summary>
            public int iRowNo { get; set; }

            /// <summary>
            /// 数量
            /// </summary>
            public decimal iQuantity { get; set; }

            /// <summary>
            ///说明：条码配置的过程中,用其进行唯一性关联。用户不能修改并更新，行键
            /// </summary>
            public  string LineKey { get; set; }
            /// <summary>
            /// 失效日期
            /// </summary>
            public DateTime? dDisDate { get; set; }
            /// <summary>
            /// 生产日期
            /// </summary>
            public DateTime? dMadeDate { get; set; }
        }
    }
}
