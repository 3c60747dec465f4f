/*
 * Plain data holder for one user record, with only auto-properties and no behavior. It covers
 * identity and login fields, organization and company, contact and bank details, and a set of
 * per-user defaults. UserType, OrgID and IsActive are nullable ints, so a missing value stays null
 * rather than becoming 0. Every other field is a string that defaults to null.
 */
using System;
using System.Web;

namespace BriroRen.Models
{
    public class SysUser
    {
        public String UserID { get; set; }
        public String UserName { get; set; }
        public String UserPassWord { get; set; }
        public String IC { get; set; }
        public Nullable<int> UserType { get; set; }
        public Nullable<int> OrgID { get; set; }
        public String OrgCode { get; set; }
        public String OrgName { get; set; }
        public String OrgPIDPath { get; set; }
        public String StationCode { get; set; }
        public String CompanyID { get; set; }
        public String CompanyName { get; set; }
        public String Sex { get; set; }
        public String Addr { get; set; }
        public String Tel { get; set; }
        public String Email { get; set; }
        public String QQ { get; set; }
        public String WeChart { get; set; }
        public String DepositBank { get; set; }
        public String BankAccount { get; set; }
        public Nullable<int> IsActive { get; set; }
        public String Remark { get; set; }
        /// <summary>
        /// Warehouse and position settings come as code and name pairs for the Default, 1, Product
        /// and Choose slots, and this class does nothing to keep a code and its name consistent.
        /// </summary>
        public string cWhCode_Default { get; set; }
        public string cWhName_Default { get; set; }
        public string cWhCode1 { get; set; }
        public string cWhName1 { get; set; }
        public string cPosCode_Default { get; set; }
        public string cPosName_Default { get; set; }
        public string cPosCode1 { get; set; }
        public string cPosName1 { get; set; }
        /// <summary>
        /// The four device codes are held as separate properties rather than as a list.
        /// </summary>
        public string DeviceCode1 { get; set; }
        public string DeviceCode2 { get; set; }
        public string DeviceCode3 { get; set; }
        public string DeviceCode4 { get; set; }
        public string cWhCode_Product { get; set; }
        public string cWhName_Product { get; set; }
        public string cWhCode_Choose { get; set; }
        public string cWhName_Choose { get; set; }
        public string cDepName_Default { get; set; }
        public string cDepCode_Default { get; set; }
        public string cRdCode { get; set; }
        public string cRdName { get; set; }
        public string cPosCode_Choose { get; set; }
        public string cPosName_Choose { get; set; }
        public string cPosCode_Product { get; set; }
        public string cPosName_Product { get; set; }
    }
}
