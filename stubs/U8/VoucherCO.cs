// Stand-in for the ERP's stock voucher component (ProgID USERPCO.VoucherCO): saves, approves and deletes vouchers in the database stand-in.
using System.Runtime.InteropServices;

namespace USERPCO
{
    [ComVisible(true), ProgId("USERPCO.VoucherCO")]
    public partial class VoucherCO
    {
        /// <summary>The login object handed in by IniLogin.</summary>
        public object Login { get; private set; }

        /// <summary>Takes the caller's login (U8Login.clsLogin); false with the reason when it is not logged in.</summary>
        public bool IniLogin(object oLogin, ref string errMsg)
        {
            U8Login.clsLogin login = oLogin as U8Login.clsLogin;
            if (login == null || login.LogState != 0)
            {
                errMsg = "登录对象无效(not logged in)";
                return false;
            }
            Login = login;
            return true;
        }
    }
}
