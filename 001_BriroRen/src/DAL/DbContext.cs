/*
 * Generic data-access base for one entity type, using SqlSugar against SQL Server. The constructor
 * builds a client that closes its connection after each operation, takes keys from entity
 * attributes and times commands out after 30 seconds. GetList, Delete and Update each go through a
 * SimpleClient over that client, and they are virtual so subclasses can override them.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Web;

namespace BriroRen.DAL
{
    public class DbContext<T> where T : class, new()
    {
        public SqlSugarClient Db;
        public DbContext(string strConnectionString)
        {
            this.Db = new SqlSugarClient(new ConnectionConfig()
            {
                ConnectionString = strConnectionString,
                DbType = DbType.SqlServer,
                IsAutoCloseConnection = true,
                InitKeyType = InitKeyType.Attribute
            });
            //设置超时时间
            Db.Ado.CommandTimeOut = 30;
        }

        public SimpleClient<T> CurrentDb
        {
            get
            {
                // A new SimpleClient is created on each access, but every one of them wraps the
                // same shared Db client.
                return new SimpleClient< T>(Db) ;
            }
        }
        public virtual List<T> GetList()
        {
            return CurrentDb.GetList();
        }
        public virtual bool Delete(dynamic id)
        {
            return CurrentDb.Delete(id);
        }
        public virtual bool Update(T obj)
        {
            return CurrentDb.Update(obj);
        }
    }
}
