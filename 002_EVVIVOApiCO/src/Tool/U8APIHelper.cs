/*
 * Moves data between model objects and ADO-persisted XML documents made of rs:data and z:row
 * elements, and maps DataTables to typed lists. ConvertU8HeadXML, ConvertU8BodyXML and
 * ConvertU8PosXML append one z:row per object under the document's first rs:data node, and
 * ConvertU8Parameter writes each non-NotMapped property with a non-empty value as an attribute of
 * that row. ConvertXMLToU8Entity reads such rows back into new objects. The document must already
 * contain an rs:data node that selectSingleNode can resolve, such as one produced by
 * DBhelper.ExecuteAdodbXML. GetNewConnection builds an unopened connection whose string has one
 * database name replaced by another.
 */
using ADODB;
using EVVIVO.Model;
using MSXML2;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace EVVIVO.Api.CO.Tool
{
    /// <summary>
    /// U8API操作辅助类
    /// </summary>
    public static class U8APIHelper
    {

        /// <summary>
        /// U8API表头参数转化为U8XML
        /// </summary>
        /// <typeparam name="T">参数类型</typeparam>
        /// <param name="doc">xml文档</param>
        /// <param name="parameter">表头参数</param>
        public static void ConvertU8HeadXML<T>(IXMLDOMDocument2 doc, T parameter)
        {
            // Only the first rs:data node is used; a document without one leaves headDataNode
            // null, and appendChild then fails.
            var headDataNode = doc.selectSingleNode("//rs:data");  //表身节点
            IXMLDOMElement headRow = doc.createElement("z:row");  //增加z:row节点
            ConvertU8Parameter(headRow, parameter);
            headDataNode.appendChild(headRow);
        }
        /// <summary>
        /// 实体类集合转换
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static List<T> EntityList<T>(DataTable dt)
        {
            // Unlike ConvertDtToModel, a null or empty table returns null instead of an empty
            // list, and DBNull cells leave the property at its default.
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            List<T> ts = new List<T>();
            T t = default(T);
            foreach (DataRow dr in dt.Rows)
            {
                t = Activator.CreateInstance<T>();
                PropertyInfo[] propertys = t.GetType().GetProperties();
                foreach (PropertyInfo pi in propertys)
                {
                    //关联U8的类属性
                    if (dt.Columns.Contains(pi.Name))
                    {
                        if (!pi.CanWrite) continue;
                        //参数为字符串时进行判断
                        if (dr[pi.Name] != DBNull.Value)
                        {
                            // Values are converted to the property's type, with any Nullable
                            // unwrapped, using invariant culture, so a decimal 3 fills an int
                            // property regardless of locale; string properties take ToString()
                            // directly.
                            Type type = Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType;
                            pi.SetValue(t, type == typeof(string) ? dr[pi.Name].ToString() : Convert.ChangeType(dr[pi.Name], type, CultureInfo.InvariantCulture), null);
                        }
                    }
                }
                ts.Add(t);
            }
            return ts;
        }
        /// <summary>
        /// U8API表体参数转化为U8XML
        /// </summary>
        /// <typeparam name="T">参数类型</typeparam>
        /// <param name="doc">xml文档</param>
        /// <param name="parameter">表体参数</param>
        public static void ConvertU8BodyXML<T>(IXMLDOMDocument2 doc, List<T> parameter)
        {
            var bodyDataNode = doc.selectSingleNode("//rs:data");  //表身节点

            // One z:row per item, appended in list order; an empty list adds nothing.
            foreach (var item in parameter)
            {
                IXMLDOMElement bodyRow = doc.createElement("z:row");  //增加z:row节点
                ConvertU8Parameter(bodyRow, item);
                bodyDataNode.appendChild(bodyRow);
            }
        }
        /// <summary>
        /// U8API表头参数转化为U8XML
        /// </summary>
        /// <typeparam name="T">参数类型</typeparam>
        /// <param name="doc">xml文档</param>
        /// <param name="parameter">表头参数</param>
        public static void ConvertU8PosXML<T>(IXMLDOMDocument2 doc, T parameter)
        {
            // Same steps as ConvertU8HeadXML, applied to a single object.
            var bodyDataNode = doc.selectSingleNode("//rs:data");  //表身节点
            IXMLDOMElement bodyRow = doc.createElement("z:row");  //增加z:row节点
            ConvertU8Parameter(bodyRow, parameter);
            bodyDataNode.appendChild(bodyRow);
        }
        /// <summary>
        /// 参数对象属性写入U8XML行节点
        /// </summary>
        /// <typeparam name="T">参数类型</typeparam>
        /// <param name="element">行节点</param>
        /// <param name="parameter">参数</param>
        public static void ConvertU8Parameter<T>(IXMLDOMElement element, T parameter)
        {
            //获取类下包含的属性集合
            PropertyInfo[] piArr = parameter.GetType().GetProperties().Where(pi => !Attribute.IsDefined(pi, typeof(NotMappedAttribute))).ToArray();
            foreach (var pi in piArr)
            {
                // An attribute is written only when the value is non-null and its ToString() is
                // non-empty, so a null or empty string leaves the attribute out rather than blank.
                if (pi.GetValue(parameter, null) != null && !string.IsNullOrEmpty(pi.GetValue(parameter, null).ToString()))
                {
                    element.setAttribute(pi.Name, pi.GetValue(parameter, null));
                }
            }
        }
        /// <summary>
        /// Returns null when rs:data has no children; rows without attributes are skipped, so the
        /// list can come back empty.
        /// </summary>
        public static List<T> ConvertXMLToU8Entity<T>(IXMLDOMDocument2 doc) where T :new()
        {
            var data = doc.selectSingleNode("//rs:data");
            if (!data.hasChildNodes())
            {
                return null;
            }
            List<T> ret = new List<T>();

            // Every writable property is read, including those marked NotMapped, which
            // ConvertU8Parameter leaves out when writing.
            var fields = typeof(T).GetProperties().ToList();

            foreach (var node in data.childNodes)
            {
                var row = node as MSXML2.IXMLDOMElement;
                if (row.attributes.length > 0)
                {
                    T item = new T();
                    foreach (var field in fields)
                    {
                        //属性名称
                        string fname = field.Name;
                        if (!field.CanWrite) continue;
                        //属性值  
                        var val = row.getAttribute(fname);
                        Type type = Nullable.GetUnderlyingType(field.PropertyType) ?? field.PropertyType;
                        // A missing attribute comes back null and leaves the property at its
                        // default; present values are converted with invariant culture to the
                        // unwrapped property type, so "12.50" fills a decimal property with 12.50.
                        if (val != null && val != DBNull.Value)
                            field.SetValue(item, Convert.ChangeType(val, type, CultureInfo.InvariantCulture), null);
                    }
                    ret.Add(item);
                }
            }
            return ret;
        }
        /// <summary>
        /// 根据数据源新建链接
        /// </summary>
        /// <param name="newDBName"></param>
        /// <returns></returns>
        public static ADODB.Connection GetNewConnection(ADODB.Connection con, string newDBName, string oldDBName)
        {
            try
            {
                // The new connection is not opened. Replace swaps every occurrence of oldDBName in
                // the connection string, including any inside other settings that contain the same
                // text.
                Connection newConnection = new ConnectionClass();
                newConnection.ConnectionString = con.ConnectionString.Replace(oldDBName, newDBName);
                return newConnection;
            }
            catch (Exception err)
            {
                throw err;
            }
        }
    }
}
