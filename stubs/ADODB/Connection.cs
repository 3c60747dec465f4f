// Stand-in for the ADODB COM interop: Connection over the SQL Server stand-in (one catalog per connection string).
using System;
using SqlServerStandIn;

namespace ADODB
{
    public interface _Connection
    {
        string ConnectionString { get; set; }
        int State { get; }
        void Open(string ConnectionString = "", string UserID = "", string Password = "", int Options = -1);
        void Close();
    }

    public class Connection : _Connection
    {
        public string ConnectionString { get; set; } = "";
        public int ConnectionTimeout { get; set; } = 15;
        public int CommandTimeout { get; set; } = 30;
        public CursorLocationEnum CursorLocation { get; set; } = CursorLocationEnum.adUseServer;

        /// <summary>The open stand-in connection (null while closed); other stand-ins run their SQL through it.</summary>
        public StandInConnection StandInConnection { get; private set; }

        public int State
        {
            get { return StandInConnection == null ? (int)ObjectStateEnum.adStateClosed : (int)ObjectStateEnum.adStateOpen; }
        }

        public void Open(string ConnectionString = "", string UserID = "", string Password = "", int Options = -1)
        {
            if (StandInConnection != null)
                throw new Exception("Operation is not allowed when the object is open.");
            if (!string.IsNullOrEmpty(ConnectionString))
                this.ConnectionString = ConnectionString;
            var con = new StandInConnection(this.ConnectionString);
            con.Open();
            StandInConnection = con;
        }

        public void Close()
        {
            if (StandInConnection == null)
                throw new Exception("Operation is not allowed when the object is closed.");
            if (StandInConnection.TransactionLevel > 0)
                throw new Exception("Connection object cannot be explicitly closed while in a transaction.");
            StandInConnection.Close();
            StandInConnection = null;
        }

        public int BeginTrans()
        {
            return Live().BeginTrans();
        }

        public void CommitTrans()
        {
            Live().CommitTrans();
        }

        public void RollbackTrans()
        {
            Live().RollbackTrans();
        }

        internal StandInConnection Live()
        {
            if (StandInConnection == null)
                throw new Exception("Operation is not allowed when the object is closed.");
            return StandInConnection;
        }
    }

    public class ConnectionClass : Connection
    {
    }
}
