namespace EVVIVO.Api.Model.AS
{
    /// <summary>
    /// 账套(Master..SysDatabases 与 UFSystem..UA_Account)
    /// </summary>
    public class UA_Account
    {
        public string DbName { get; set; }
        public string cAcc_Name { get; set; }
        /// <summary>
        /// smallint and tinyint in UA_Account, so short and byte here: rows are filled without conversion.
        /// </summary>
        public short iYear { get; set; }
        public byte iMonth { get; set; }
        public string cAcc_Id { get; set; }
        public string cUnitName { get; set; }
        public string cUnitAbbre { get; set; }
    }
}
