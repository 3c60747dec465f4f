namespace BriroRen.Models
{
    /// <summary>
    /// 通用执行结果实体
    /// </summary>
    public class m_ProcCommonResult
    {
        /// <summary>
        /// 执行标志(1成功,0失败)
        /// </summary>
        public string cFlag { get; set; }

        /// <summary>
        /// 返回消息(失败原因)
        /// </summary>
        public string cResult { get; set; }
    }
}
