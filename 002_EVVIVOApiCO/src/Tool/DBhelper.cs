/*
 * Runs SQL text and stored procedures through ADODB connections and turns the recordsets into
 * DataTables, DataSets, MSXML documents or lists of model objects. ExecuteReturnDt and
 * ExecuteReturnT both go through ExecuteReturnDs: BindSQLParams rewrites named parameters into
 * positional '?' markers and appends ADODB parameters, the command runs, and ConvertRs2Ds copies
 * each result set into a table through FillFromRecordset. ExecuteReturnT and ExecuteProc<T> map
 * rows onto properties with ConvertDtToModel. ExecuteProc also copies output and return values
 * back into the caller's parameter list. The caller owns the connection, and ExecuteReturnDs,
 * ExecuteProc and ExecuteAdodbXML set its CursorLocation to client-side, which stays set
 * afterwards.
 */
using ADODB;
using EVVIVO.Model;
using MSXML2;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace EVVIVO.Api.CO.Tool
{
     /// <summary>
     /// 通用数据执行
     /// </summary>
     public static class DBhelper
     {
         #region ADODB
         /// <summary>
         /// RecordSet类型转换为DataTable
         /// </summary>
         /// <param name="recordsetData"></param> 
         /// <returns></returns>
         private static DataTable ConvertRs2DTb(Recordset recordsetData)
         {
             try{
                     DataTable dtb = FillFromRecordset(recordsetData, "Table");
                     bool isEmpty = dtb.Rows.Count <= 0 ? false : true;
                     return dtb;
             }
             catch (Exception err){
                 throw err;
             }
         }
         /// <summary>
         /// 由记录集的字段填充DataTable(Mono 未实现 OleDb,代替 OleDbDataAdapter.Fill),列类型取自字段值
         /// </summary>
         private static DataTable FillFromRecordset(Recordset recordsetData, string tableName)
         {
             DataTable dtb = new DataTable(tableName);
             List<object[]> rows = new List<object[]>();
             // A recordset with no fields gives an empty table without touching EOF, because the
             // loop checks count first.
             int count = recordsetData.Fields.Count;
             // Every row is buffered before any column is created, because column types are chosen
             // afterwards from the data; the cursor is left at EOF.
             while (count > 0 && !recordsetData.EOF)
             {
                 object[] row = new object[count];
                 for (int i = 0; i < count; i++)
                     row[i] = recordsetData.Fields[i].Value ?? DBNull.Value;
                 rows.Add(row);
                 recordsetData.MoveNext();
             }
             for (int i = 0; i < count; i++)
             {
                 // Unnamed fields are named Column1, Column2 and so on by their 1-based position.
                 string name = string.IsNullOrEmpty(recordsetData.Fields[i].Name) ? "Column" + (i + 1) : recordsetData.Fields[i].Name;
                 // The column type is the runtime type of the first non-DBNull value in that
                 // column, and an all-null or empty column falls back to string; later values must
                 // convert to that type when the rows are added.
                 object sample = rows.Select(r => r[i]).FirstOrDefault(v => v != DBNull.Value);
                 // A repeated name gets its zero-based position appended, so a second field named
                 // Id at position 3 becomes Id3.
                 dtb.Columns.Add(dtb.Columns.Contains(name) ? name + i : name, sample == null ? typeof(string) : sample.GetType());
             }
             foreach (object[] row in rows)
                 dtb.Rows.Add(row);
             return dtb;
         }
         /// <summary>
         /// 执行SQL返回DataTable
         /// </summary>
         /// <param name="Connection"></param>
         /// <param name="safesql"></param>
         /// <returns></returns>
         public static DataTable ExecuteAdodb(Connection Connection, string safesql)
         {
             object recaffected = new object();
             Command cmd = new CommandClass();
             cmd.ActiveConnection = Connection;
             cmd.CommandType = CommandTypeEnum.adCmdText;
             cmd.CommandText = safesql;
             try
             {
                 // Options -1 is adOptionUnspecified, and recaffected receives the
                 // records-affected count.
                 Recordset recordset = cmd.Execute(out recaffected, Missing.Value, -1);
                 int iresult = (int)recaffected;

                 // Only the first result set is converted; the recordset is closed afterwards
                 // because the DataTable already holds every value.
                 DataTable dt = ConvertRs2DTb(recordset);
                 recordset.Close();

                 return dt;
             }
             catch (Exception err)
             {
                 throw err;
             }
         }

         /// <summary>
         /// Recordset类型转换为DataSet
         /// </summary>
         /// <param name="recordsetData">记录集</param>
         /// <returns></returns>
         private static DataSet ConvertRs2Ds(Recordset recordsetData)
         {
             try
             {
                     DataSet ds = new DataSet();
                     object recaffected;
                     // 每个结果集一张表:DataTable, DataTable1, ...
                     for (Recordset rs = recordsetData; rs != null && rs.State != (int)ObjectStateEnum.adStateClosed; rs = rs.NextRecordset(out recaffected))
                         ds.Tables.Add(FillFromRecordset(rs, ds.Tables.Count == 0 ? "DataTable" : "DataTable" + ds.Tables.Count));
                     return ds;
             }
             catch (Exception err)
             {
                 throw err;
             }
         }

         /// <summary>
         /// 处理SQL语句可能存在的参数
         /// </summary>
         /// <param name="SafeSQL">SQL语句</param>
         /// <param name="Parms">参数集合</param>
         /// <param name="bReplace">指示是否能替换成功</param>
         /// <returns></returns>
         private static string HandleSQLWithParams(string SafeSQL, SqlParameter[] parms, out bool bReplace)
         {
             bReplace = false;
             //没有匹配的参数则返回原来的SQL语句
             if (parms == null || parms.Length == 0)
                 return SafeSQL;

             try
             {
                 //有匹配则依次替换掉为相应的值
                 for (int pindex = 0; pindex < parms.Length; pindex++)
                 {
                     //替换参数进入SQL
                     SafeSQL = new System.Text.RegularExpressions.Regex(parms[pindex].ParameterName).Replace(
                         SafeSQL, string.Format("'{0}'", ConvertSql(parms[pindex].Value.ToString())), 1);
                 }

                 bReplace = true;
                 return SafeSQL;
             }
             catch (Exception err)
             {
                 throw err;
             }
         }
         /// <summary>
         /// 将SQL语句中的参数替换为占位符并按出现顺序绑定参数值
         /// </summary>
         /// <param name="cmd">命令对象</param>
         /// <param name="SafeSQL">SQL语句</param>
         /// <param name="parms">参数集合</param>
         /// <returns></returns>
         private static string BindSQLParams(Command cmd, string SafeSQL, SqlParameter[] parms)
         {
             // Without parameters the SQL is returned unchanged and nothing is appended to the
             // command.
             if (parms == null || parms.Length == 0)
                 return SafeSQL;

             // positions and bound are parallel lists: entry k records where a '?' sits in the
             // rewritten SQL and which parameter fills it, so both can be put into SQL order
             // afterwards.
             List<int> positions = new List<int>();
             List<SqlParameter> bound = new List<SqlParameter>();
             for (int pindex = 0; pindex < parms.Length; pindex++)
             {
                 // Every use of the name is bound: a name may stand more than once in the SQL.
                 Regex name = new Regex(parms[pindex].ParameterName + @"(?!\w)");
                 // The pattern is the parameter name followed by no word character, so @Id does
                 // not match inside @Id2, and the name itself is read as a regular expression.
                 // After each replacement the search restarts on the shortened SQL until no match
                 // is left.
                 for (Match m = name.Match(SafeSQL); m.Success; m = name.Match(SafeSQL))
                 {
                     SafeSQL = SafeSQL.Substring(0, m.Index) + "?" + SafeSQL.Substring(m.Index + m.Length);
                     // Putting one '?' in place of a match of length n shortens the text by n-1,
                     // so every recorded position after this match moves left by that much;
                     // replacing @Name (5 characters) at index 10 moves a '?' recorded at 30 to
                     // 26.
                     int shift = m.Length - 1;
                     for (int k = 0; k < positions.Count; k++)
                     {
                         if (positions[k] > m.Index)
                             positions[k] -= shift;
                     }
                     positions.Add(m.Index);
                     bound.Add(parms[pindex]);
                 }
             }

             // Parameters are appended in the order of their '?' positions, because positional
             // markers bind left to right whatever the names; SQL "@B ... @A" with parms [A, B]
             // appends B, then A.
             foreach (int k in Enumerable.Range(0, bound.Count).OrderBy(i => positions[i]))
             {
                 // null and DBNull are bound as SQL NULL; a text keeps its spaces.
                 object value = bound[k].Value == null || bound[k].Value is DBNull ? (object)DBNull.Value : bound[k].Value.ToString();
                 // Every value goes as adVarWChar, with non-null values sent as their ToString()
                 // text, so numbers and dates reach the server as strings in the current culture's
                 // format; the size is the text length but never below 1, so an empty string or
                 // DBNull still gets size 1.
                 cmd.Parameters.Append(cmd.CreateParameter(bound[k].ParameterName, DataTypeEnum.adVarWChar,
                     ParameterDirectionEnum.adParamInput, Math.Max(Convert.ToString(value).Length, 1), value));
             }
             return SafeSQL;
         }
         /// <summary>
         /// 执行带参数化SQL语句返回DataTable
         /// </summary>
         /// <param name="SafeSQL"></param>
         /// <param name="parms"></param>
         /// <returns></returns>
         public static DataTable ExecuteReturnDt(Connection Connection, string SafeSQL, SqlParameter[] parms = null)
         {
             try
             {
                 DataTable dt=null;
                 DataSet ds = ExecuteReturnDs(Connection, SafeSQL, parms);
                 // A batch that produced no open result set returns null, not an empty table;
                 // otherwise only the first table is returned.
                 if (ds.Tables.Count > 0)
                 {
                     return ds.Tables[0];
                 }
                 return dt;
             }
             catch (Exception err)
             {
                 throw err;
             }
         }

         /// <summary>
         /// 执行SQL返回DataSet
         /// </summary>
         /// <param name="SafeSQL"></param>
         /// <param name="parms"></param>
         /// <returns></returns>
         public static DataSet ExecuteReturnDs(Connection Connection, string SafeSQL, SqlParameter[] parms = null)
         {
             object recaffected = new object();
             Command cmd = new CommandClass();
             cmd.ActiveConnection = Connection;
             cmd.CommandType = CommandTypeEnum.adCmdText;
             // CommandText receives the rewritten SQL, whose '?' markers match the parameters just
             // appended in count and order.
             SafeSQL = BindSQLParams(cmd, SafeSQL, parms);
             cmd.CommandText = SafeSQL;
             // This client-side cursor is set on the caller's connection itself, so later commands
             // on it inherit the setting.
             Connection.CursorLocation = CursorLocationEnum.adUseClient;
             try
             {
                 Recordset recordset = cmd.Execute(out recaffected, Missing.Value, -1);
                 int iresult = (int)recaffected;
             
                 // The recordset is left open here; ConvertRs2Ds reads it and any following result
                 // sets.
                 return ConvertRs2Ds(recordset);
             }
             catch (Exception err)
             {
                throw err;
             }
         }
         /// <summary>
         /// 执行带参数化SQL语句返回对象集合
         /// </summary>
         /// <typeparam name="T"></typeparam>
         /// <param name="Connection"></param>
         /// <param name="SafeSQL"></param>
         /// <param name="parms"></param>
         /// <returns></returns>
         public static List<T> ExecuteReturnT<T>(Connection Connection, string SafeSQL, SqlParameter[] parms = null) where T : new()
         {
             try
             {
                 // If the batch returned no result set the table is null, and the failure comes
                 // out as ConvertDtToModel's wrapped exception.
                 DataTable dt = ExecuteReturnDt(Connection, SafeSQL, parms);
                 return ConvertDtToModel<T>(dt);
             }
             catch (Exception err)
             {
                 throw err;
             }
         }

         /// <summary>
         /// 执行带参数的存储过程返回DataTable
         /// </summary>
         /// <param name="Connection"></param>
         /// <param name="ProcName"></param>
         /// <param name="Parameters"></param>
         /// <returns></returns>
         public static DataTable ExecuteProc(Connection Connection, string ProcName, List<ADODB.Parameter> Parameters = null)
         {
             object recaffected = new object();
             Command cmd = new CommandClass();
             cmd.ActiveConnection = Connection;
             cmd.CommandType = CommandTypeEnum.adCmdStoredProc;
             cmd.CommandText = ProcName;
             // NamedParameters makes ADODB match parameters to the procedure's arguments by name,
             // so the list need not follow the declared order.
             cmd.NamedParameters = true;
             Connection.CursorLocation = CursorLocationEnum.adUseClient;
             try
             {
                 if (Parameters != null)
                 {
                     foreach (var item in Parameters)
                     {
                         // The caller's Parameter objects act only as templates; new parameters
                         // are created on this command from their name, type, direction, size and
                         // value.
                         InternalParameter parameter = (InternalParameter)cmd.CreateParameter(item.Name, item.Type, item.Direction, item.Size, item.Value);
                         // Precision and scale are copied only for adNumeric and adDecimal
                         // parameters.
                         if (DataTypeEnum.adNumeric == item.Type || DataTypeEnum.adDecimal == item.Type)
                         {
                             parameter.Precision = item.Precision;
                             parameter.NumericScale = item.NumericScale;
                         }
                         cmd.Parameters.Append(parameter);
                     }
                 }

                 Recordset recordset = cmd.Execute(out recaffected, Missing.Value, -1);
                 int iresult = (int)recaffected;

                 // After execution, output, input-output and return-value parameters are written
                 // back by name into the caller's own list, which is where callers read procedure
                 // results.
                 foreach (object item in cmd.Parameters)
                 {
                     ADODB.Parameter pmm = (ADODB.Parameter)item;
                     if (pmm.Direction == ParameterDirectionEnum.adParamOutput || pmm.Direction == ParameterDirectionEnum.adParamInputOutput || pmm.Direction == ParameterDirectionEnum.adParamReturnValue)
                     {
                         ADODB.Parameter param = Parameters.AsQueryable().Where(p => p.Name.Equals(pmm.Name)).FirstOrDefault();
                         param.Value = pmm.Value;
                     }
                 }
                 // Rows are copied out before the recordset is closed, and Close is called only if
                 // the recordset is still open.
                 DataTable dt = ConvertRs2DTb(recordset); //返回数据集
                 if (recordset.State != (int)ObjectStateEnum.adStateClosed)
                     recordset.Close();
                 return dt;
             }
             catch (Exception err)
             {
                throw err;
             }
         }
         /// <summary>
         /// 执行带参数的存储过程返回泛型
         /// </summary>
         /// <typeparam name="T"></typeparam>
         /// <param name="Connection"></param>
         /// <param name="ProcName"></param>
         /// <param name="Parameters"></param>
         /// <returns></returns>
         public static List<T> ExecuteProc<T>(Connection Connection, string ProcName, List<ADODB.Parameter> Parameters = null) where T : new()
         {
             try
             {
                 DataTable dt = ExecuteProc(Connection, ProcName, Parameters);
                 return ConvertDtToModel<T>(dt);
             }
             catch (Exception err)
             {
                 throw err;
             }
         }
         /// <summary>
         /// 执行SQL返回DOMXML对象
         /// </summary>
         /// <param name="Connection"></param>
         /// <param name="safesql"></param>
         /// <returns></returns>
         public static DOMDocumentClass ExecuteAdodbXML(Connection Connection, string SafeSQL)
         {
             object recaffected = new object();
             Command cmd = new CommandClass();
             cmd.ActiveConnection = Connection;
             cmd.CommandType = CommandTypeEnum.adCmdText;
             cmd.CommandText = SafeSQL;
             Connection.CursorLocation = CursorLocationEnum.adUseClient;
             try
             {
                DOMDocumentClass ret=new DOMDocumentClass();
                Recordset recordset = cmd.Execute(out recaffected, Missing.Value, -1);
                int iresult = (int)recaffected;
                 // The recordset is saved as ADO XML, a rowset schema plus rs:data rows, into a
                 // new MSXML document, the same shape the U8APIHelper methods read and write; the
                 // SQL runs without parameter binding.
                 recordset.Save(ret, PersistFormatEnum.adPersistXML);
                 return ret;
             }
             catch (Exception err)
             {
                 throw err;
             }
         }
         #endregion

         #region 辅助方法
         /// <summary>
         /// 过滤Sql特殊字符
         /// </summary>
         /// <param name="inputString"></param>
         /// <returns></returns>
         private static string ConvertSql(string inputString)
         {
             inputString = inputString.Trim();
             inputString = inputString.Replace("'", "''"); //单引号过滤
             inputString = inputString.Replace(";--", "#");
             inputString = inputString.Replace("=", "#");
             inputString = inputString.Replace("or", "#");
             inputString = inputString.Replace("OR", "#");

             inputString = inputString.Replace("and", "#");
             inputString = inputString.Replace("AND", "#");
            

             inputString = inputString.Replace("exec", "#");
             inputString = inputString.Replace("execute", "#");

             inputString = inputString.Replace("insert", "#");
             inputString = inputString.Replace("select", "#");
             inputString = inputString.Replace("delete", "#");

             inputString = inputString.Replace("update", "#");

             inputString = inputString.Replace("alter", "#");
             inputString = inputString.Replace("create", "#");

             inputString = inputString.Replace("drop", "#");

             inputString = inputString.Replace("*", "#");
             inputString = inputString.Replace("chr", "#");
             inputString = inputString.Replace("char", "#");
             inputString = inputString.Replace("asc", "#");
             inputString = inputString.Replace("char", "#");
             inputString = inputString.Replace("mid", "#");
             inputString = inputString.Replace("substring", "#");
             
             inputString = inputString.Replace("master", "#");
             inputString = inputString.Replace("truncate", "#");
             inputString = inputString.Replace("declare", "#");
             inputString = inputString.Replace("xp_cmdshell", "#");
             inputString = inputString.Replace("restore", "#");
             inputString = inputString.Replace("backup", "#");
             return inputString;
         }
         #endregion

         /// <summary>
         /// 根据类型转换为实体集合
         /// </summary>
         /// <typeparam name="T"></typeparam>
         /// <param name="dt"></param>
         /// <returns></returns>
         public static List<T> ConvertDtToModel<T>(DataTable dt) where T : new()
         {
             List<T> ts = new List<T>();
             // field tracks the property being mapped so that a failure message can name it.
             string field = "";
             try
             {
                 Type type = typeof(T);
                 foreach (DataRow dr in dt.Rows)
                 {
                     T t = new T();
                     PropertyInfo[] propertys = t.GetType().GetProperties();
                     foreach (PropertyInfo pi in propertys)
                     {
                         field = pi.Name;
                         if (dt.Columns.Contains(field))
                         {
                             if (!pi.CanWrite) continue;
                             // Non-null values are assigned without conversion, so the column's
                             // runtime type must match the property type; an Int32 column mapped
                             // to a long property throws and is reported with that property's
                             // name.
                             var value = dr[field];
                             // For DBNull the default depends on a substring of the property
                             // type's full name: 0 for Int32, Int16, Int64 and any Double, "" for
                             // string, and null for DateTime. A Nullable<int> property therefore
                             // gets 0 rather than null, and a DBNull column of any other type
                             // leaves the property unchanged.
                             if (value == DBNull.Value && pi.PropertyType.FullName.IndexOf("System.Int32") != -1)
                                 pi.SetValue(t, 0, null);
                             else if (value == DBNull.Value && pi.PropertyType.FullName.IndexOf("System.Int16") != -1)
                                 pi.SetValue(t, Convert.ToInt16(0), null);
                             else if (value == DBNull.Value && pi.PropertyType.FullName.IndexOf("System.Int64") != -1)
                                 pi.SetValue(t, Convert.ToInt64(0), null);
                             else if (value == DBNull.Value && pi.PropertyType.FullName.IndexOf("Double") != -1)
                                 pi.SetValue(t, Convert.ToDouble(0), null);
                             else if (value == DBNull.Value && pi.PropertyType.FullName.Equals("System.String"))
                                 pi.SetValue(t, "", null);
                             else if (value == DBNull.Value && pi.PropertyType.FullName.IndexOf("System.DateTime") != -1)
                                 pi.SetValue(t, null, null);
                             else if (value != DBNull.Value)
                                 pi.SetValue(t, value, null);
                         }
                     }
                     ts.Add(t);
                 }
                 
             }
             catch (Exception err)
             {
                // Any failure is rethrown with the last property name tried and only the original
                // message text.
                throw new Exception("ConvertDtToModel失败:"+"字段["+ field + "]," + err.Message);
             }
             return ts;
         }
     }
}
