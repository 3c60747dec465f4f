// Stand-in for the ERP's sales system object (ProgID USSAServer.clsSystem): holds the login and the manual-transaction flag that the sales voucher component reads.
using System.Runtime.InteropServices;

namespace USSAServer
{
    [ComVisible(true), ProgId("USSAServer.clsSystem")]
    public class clsSystem
    {
        internal U8Login.clsLogin Login { get; private set; }

        /// <summary>True: the caller runs the transaction, so the sales voucher component opens none of its own.</summary>
        public bool bManualTrans { get; set; }

        /// <summary>Takes the caller's login; false when it is not logged in.</summary>
        public bool Init(object oLogin)
        {
            U8Login.clsLogin login = oLogin as U8Login.clsLogin;
            Login = login != null && login.LogState == 0 ? login : null;
            return Login != null;
        }

        /// <summary>Loads the account's sales options; the stand-in keeps none, so this only checks that Init has run.</summary>
        public bool INIMySAInfor()
        {
            return Login != null;
        }

        /// <summary>Lets go of the login.</summary>
        public void CloseSys()
        {
            Login = null;
        }
    }
}
