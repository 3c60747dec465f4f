/*
 * A null iQuantity means no quantity was given, which is distinct from zero.
 */
namespace BriroRen.Models
{
    /// <summary>
    /// 来源行数据(形态转换单表体的来源行、数量与行键)
    /// </summary>
    public class SourceData
    {
        public int SourceDID { get; set; }
        public decimal? iQuantity { get; set; }
        public string LineKey { get; set; }
    }
}
