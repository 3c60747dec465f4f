/*
 * Holds one row of values: int ids and sequence, decimal quantities, and string codes and names,
 * with no logic.
 */
namespace BriroRen.Models
{
    public class MaterialOutInvData
    {
        public int AllocateId { get; set; }
        public int SortSeq { get; set; }
        /// <summary>
        /// BaseQtyN and BaseQtyD are separate decimals; nothing here combines them.
        /// </summary>
        public decimal BaseQtyN { get; set; }
        public decimal BaseQtyD { get; set; }
        public decimal Qty { get; set; }
        public decimal IssQty { get; set; }
        public string mocode { get; set; }
        public int modid { get; set; }
        public string cInvCode { get; set; }
        public string cDepCode { get; set; }
        public string cDepName { get; set; }
    }
}
