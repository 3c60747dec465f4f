/*
 * Plain data holder with six string properties and no logic; each is null until set, so readers
 * must allow for a missing department or warehouse.
 */
namespace EVVIVO.Api.Model.AS
{
    /// <summary>
    /// 操作员(UFSystem..UA_User 与 SysUser 的默认部门、仓库)
    /// </summary>
    public class UA_User
    {
        public string cUser_Id { get; set; }
        public string cUser_Name { get; set; }
        public string cDepCode { get; set; }
        public string cDepName { get; set; }
        public string cWhCode_Default { get; set; }
        public string cWhName_Default { get; set; }
    }
}
