namespace BriroRen.Models
{
    /// <summary>
    /// 工序数据提交返回
    /// </summary>
    public class m_Proc_setProcedureDatas
    {
        /// <summary>
        /// 执行标志(1成功,0失败)
        /// </summary>
        public string MSG { get; set; }

        /// <summary>
        /// 返回消息(失败原因)
        /// </summary>
        public string EMG { get; set; }
    }

    
}
