/*
 * Creates, approves, unapproves and deletes form-conversion vouchers by driving the late-bound COM
 * component USERPCO.VoucherCO through reflection. Each public method first calls IniLogin with the
 * caller's login object, then makes one main call (Insert, Verify, UnVerify or Delete) on the same
 * component instance. Arguments are bound by parameter name, and ParameterModifier flags mark
 * which ones the component writes back into the args array. Add builds the header and body as ADO
 * recordset XML from the AssemM and AssemD schemas before inserting. The other three methods first
 * read the voucher's ufts value from AssemM and pass it as TimeStamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using ADODB;

using System.Reflection;


using EVVIVO.Api.Model.Common;
using static EVVIVO.Api.Model.ST.AssemVouch;
using EVVIVO.Api.CO.Tool;
using MSXML2;

namespace EVVIVO.Api.CO.Bus
{
    public class ShapeChangDAL
    {


        /// <summary>
        /// ShapeChangVouch 
        /// </summary>
        /// <param name="head"></param>
        /// <param name="body"></param>
        /// <param name="u8login"></param>
        /// <param name="cnnFrom"></param>
        /// <returns></returns>
        public string[] Add(Head head, List<Body> body, object u8login, Connection cnnFrom)
        {
            string resultsile = "";
            string strMsg = "";
            string sPosition = "";
            // Both slots stay empty strings until Insert succeeds.
            string[] result = new string[] { "", "" };
            try
            {
                if (u8login == null)
                {
                    throw new Exception("U8登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }

                if (head == null)
                {
                    throw new Exception("单据表头数据不能为空!");
                }

                if (body.Count == 0)
                {
                    throw new Exception("单据表体数据不能为空!");
                }


                DOMDocument DomHead = new DOMDocumentClass();
                DOMDocument DomBody = new DOMDocumentClass();

                DOMDocument DomMsg = new DOMDocumentClass();



               

                // A fresh component instance is created for each call; none is kept on the class.
                Type oClass = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object objClass = Activator.CreateInstance(oClass);



                // Named binding: the strNames entries pair with the args entries by position, so
                // they must stay in the same order.
                string[] strNames = new string[] { "oLogin", "errMsg" };
                object[] args = new object[] { u8login, strMsg };
                ParameterModifier[] pardefs = new ParameterModifier[1];
                ParameterModifier pardef = new ParameterModifier(2);
                // Flags errMsg (index 1) as by-ref, so the component's error text is written back
                // into args[1].
                pardef[1] = true;
                pardefs[0] = pardef;
                bool InitVou = (bool)oClass.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, objClass, args, pardefs, null, strNames);

                if (!InitVou)
                {
                    throw new Exception("初始化保存单据组件失败!");
                }



                // 获取登陆对象
                object u8Login = oClass.InvokeMember("Login", BindingFlags.GetProperty, null, objClass, null);





                // Stamps the header with the form-conversion voucher template ID before it is
                // written into the header XML.
                head.VT_ID = (int)VouchVTID.ShapeChange;

                string sql;
                // Only the first row is checked. If its row number is null, every row is
                // renumbered in list order, so three rows get irowno 1, 2 and 3, overwriting any
                // numbers set on later rows.
                if (body.FirstOrDefault().irowno == null)
                {
                    for (int i = 1; i <= body.Count; i++)
                    {
                        body[i - 1].irowno =i;
                    }
                }

                // The always-false filter returns no rows but keeps the AssemM column schema, so
                // the XML is an empty template. The constant editprop 'A' column rides along with
                // each row that is later filled in.
                sql = "select 'A' as editprop,m.* from dbo.AssemM  m with(nolock) where 1=2";
                DomHead = DBhelper.ExecuteAdodbXML(cnnFrom, sql);
                // Copies the header model's values into the template's single row.
                U8APIHelper.ConvertU8HeadXML<Head>(DomHead, head);
                // The header code is chosen in this order: the caller's cAVCode, then the next free number after
                // the code of the most recent AssemVouch by dAVDate, then "XTZH" + dAVDate as yyyyMMdd +
                // "000001", an 18-character code.
                if (!string.IsNullOrEmpty(head.cAVCode))
                {
                    resultsile = head.cAVCode;
                }
                else
                {
                    sql = @"SELECT TOP 1 cAVCode  FROM dbo.AssemVouch WITH(NOLOCK) ORDER BY  dAVDate  DESC ";
                    DataTable dtcode = DBhelper.ExecuteReturnDt(cnnFrom, sql);
                    if (dtcode != null && dtcode.Rows.Count > 0)
                    {
                        resultsile = NormalDAL.NextVouchCode(cnnFrom, "AssemVouch", "cAVCode", Convert.ToString(dtcode.Rows[0]["cAVCode"]));
                    }
                    else
                    {
                        resultsile = "XTZH" + head.dAVDate.ToString("yyyyMMdd") + "000001";
                    }
                }
                IXMLDOMElement node2;
                // The template holds one header row, and the code chosen above overrides any
                // cAVCode the converter wrote there.
                node2 = (IXMLDOMElement)DomHead.selectSingleNode("//rs:data/z:row");
                node2.setAttribute("cAVCode", resultsile);
                // The barcode is the literal prefix, then the voucher type value, then the code,
                // with no separator between the type and the code.
                node2.setAttribute("csysbarcode", "||st|" + VouchType.ShapeChangVouch + resultsile);
                // Same empty-template technique for the body, using the AssemD schema with one row
                // per Body item.
                sql = "select 'A' as editprop, d.* from dbo.AssemD d with(nolock) where 1=2";
                DomBody = DBhelper.ExecuteAdodbXML(cnnFrom, sql);
                U8APIHelper.ConvertU8BodyXML<Body>(DomBody, body);




                DomMsg = new DOMDocumentClass();
                // All 13 names must line up one-to-one with the args array built below.
                strNames = new string[] { "sVouchType", "DomHead", "domBody", "domPosition", "errMsg", "cnnFrom", "VouchId", "domMsg", "bCheck", "bBeforCheckStock", "bIsRedVouch", "sAddedState","bReMote"};


                bool bCheck = true;
                bool bBeforCheckStock = true;
                bool bIsRedVouch = false;
                bool bReMote = false;
                string sAddedState = "";
                string VouchId = "";
                sPosition = "";

                
                // sPosition, VouchId and sAddedState start empty. bCheck and bBeforCheckStock are
                // true; bIsRedVouch and bReMote are false.
                args = new object[] { VouchType.ShapeChangVouch, DomHead, DomBody, sPosition, strMsg, cnnFrom, VouchId, DomMsg, bCheck, bBeforCheckStock, bIsRedVouch, sAddedState,bReMote };
                pardefs = new ParameterModifier[1];
                pardef = new ParameterModifier(13);

                // Marks indices 4 to 9 (errMsg, cnnFrom, VouchId, domMsg, bCheck,
                // bBeforCheckStock) as by-ref. Indices 0 to 3 and 10 to 12 are passed by value.
                for (int i = 4; i < 10; i++)
                {
                    pardef[i] = true;
                }

                pardefs[0] = pardef;
                InitVou = (bool)oClass.InvokeMember("Insert", BindingFlags.InvokeMethod, null, objClass, args, pardefs, null, strNames);

                if (!InitVou)
                {
                    // args[4] is the errMsg slot, so the component's text appears after the
                    // prefix.
                    throw new Exception("单据生成失败:" + args[4].ToString());
                }

                // args[6] holds the new ID only because index 6 was marked by-ref above.
                VouchId = args[6].ToString();

                result[0] = VouchId;

                // The ID is concatenated into the SQL text. The code is read back from AssemVouch
                // by that ID, so result[1] is the stored value rather than the locally chosen one.
                // If no row matches, Rows[0] throws.
                sql = "SELECT TOP 1 cAVCode FROM dbo.AssemVouch WITH(NOLOCK) WHERE ID=" + VouchId;
                DataTable dtcode1 = DBhelper.ExecuteReturnDt(cnnFrom, sql);
                result[1] = Convert.ToString(dtcode1.Rows[0]["cAVCode"]);


            }
            catch (Exception Ex)
            {
                throw Ex;
                
                
            }

            return result;

        }


        /// <summary>
        /// Approves an existing voucher by ID and returns true, since every failure path throws. A
        /// zero ID is rejected before the login and connection checks.
        /// </summary>
        public bool Verify(int VouchId, object u8login, Connection cnnFrom)
        {
            string strMsg = "";
            string[] strNames;
            bool retFlag = false;
            try
            {
                if (VouchId == 0)
                {
                    throw new Exception("形态转换单不能为空!");
                }

                if (u8login == null)
                {
                    throw new Exception("系统登陆对象尚未构建!");
                }

                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }


                // A closed connection is reopened with empty arguments, so ADO falls back to the
                // connection's own ConnectionString.
                if (cnnFrom.State == (int)ObjectStateEnum.adStateClosed)
                {
                    cnnFrom.Open("", "", "", -1);
                }


                Type oClass = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object objClass = Activator.CreateInstance(oClass);
                object[] args = new object[] { u8login, strMsg };

                // Here IniLogin is invoked without modifiers or names, so args are bound
                // positionally and errMsg is not written back. A failure raises only the generic
                // message.
                retFlag = (bool)oClass.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, objClass, args);


                if (!retFlag)
                {
                    throw new Exception("初始化组件失败!");
                }


                
                strNames = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp" };

                 // The voucher's ufts value is fetched from AssemM and passed to the component as
                 // its TimeStamp argument. A missing row stops the call with a "not found" error.
                 string TimeStamp = string.Format("SELECT TOP 1 ufts FROM dbo.AssemM WITH(NOLOCK) WHERE id = {0}", VouchId);

                DataTable dt1 = DBhelper.ExecuteReturnDt(cnnFrom, TimeStamp);
                if (dt1.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }


                // The value is converted to a string before it is passed; a DBNull becomes an
                // empty string.
                object TimeStampobj = dt1.Rows[0]["ufts"].ToString();
                args = new object[] { VouchType.ShapeChangVouch, VouchId, strMsg, cnnFrom, TimeStampobj };

                ParameterModifier[] pardefs = new ParameterModifier[1];
                ParameterModifier pardef = new ParameterModifier(5);
                // Indices 2 to 4 (errMsg, cnnFrom, TimeStamp) are by-ref, which lets args[2] carry
                // the failure text read below.
                for (int i = 2; i < 5; i++)
                {
                    pardef[i] = true;
                }
                pardefs[0] = pardef;



                retFlag = (bool)oClass.InvokeMember("Verify", BindingFlags.InvokeMethod, null, objClass, args, pardefs, null, strNames);

                if (!retFlag)
                {
                    throw new Exception("审核单据失败:" + args[2].ToString());
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }



            return retFlag;

        }

        /// <summary>
        /// Reverses approval for a voucher ID. The flow matches Verify, except that IniLogin is
        /// called with named, by-ref binding and the component call takes nine arguments, including
        /// a message document and three flags.
        /// </summary>
        public bool UnVerify(int VouchId, object u8login, Connection cnnFrom)
        {
            string strMsg = "";
            string[] strNames;
            bool retFlag = false;
            try
            {
                if (VouchId == 0)
                {
                    throw new Exception("货位调整单ID不能为空!");
                }

                if (u8login == null)
                {
                    throw new Exception("系统登陆对象尚未构建!");
                }

                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }


                if (cnnFrom.State == (int)ObjectStateEnum.adStateClosed)
                {
                    cnnFrom.Open("", "", "", -1);
                }


                Type oClass = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object objClass = Activator.CreateInstance(oClass);




                strNames = new string[] { "oLogin", "errMsg" };
                object[] args = new object[] { u8login, strMsg };
                ParameterModifier[] pardefs = new ParameterModifier[1];
                ParameterModifier pardef = new ParameterModifier(2);
                pardef[1] = true;
                pardefs[0] = pardef;


                retFlag = (bool)oClass.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, objClass, args, pardefs, null, strNames);


                if (!retFlag)
                {
                    throw new Exception("初始化组件失败!");
                }


                strNames = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };


                // The empty message document is passed as domMsg. Because it is marked by-ref
                // below, the component may replace it.
                IXMLDOMDocument2 domMsg = new DOMDocumentClass();

                bool bCheck = true;
                bool bBeforCheckStock = true;
                // bCheck and bBeforCheckStock are true and bList is false.
                bool bList = false;


                string TimeStamp = string.Format("SELECT TOP 1 ufts FROM dbo.AssemM  WITH(NOLOCK) WHERE id = {0}", VouchId);
               
                DataTable dt1 = DBhelper.ExecuteReturnDt(cnnFrom, TimeStamp);
                if (dt1.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }

                object TimeStampobj = dt1.Rows[0]["ufts"].ToString();
                args = new object[] { VouchType.ShapeChangVouch, VouchId, strMsg, cnnFrom, TimeStampobj
                                            ,domMsg,bCheck,bBeforCheckStock,bList};

                pardefs = new ParameterModifier[1];
                pardef = new ParameterModifier(9);
                // Every argument from errMsg (index 2) through bList (index 8) is by-ref, while
                // sVouchType and VouchId go by value.
                for (int i = 2; i < 9; i++)
                {
                    pardef[i] = true;
                }
                pardefs[0] = pardef;



                retFlag = (bool)oClass.InvokeMember("UnVerify", BindingFlags.InvokeMethod, null, objClass, args, pardefs, null, strNames);

                if (!retFlag)
                {
                    // The exception carries only the component's own text, with no prefix.
                    throw new Exception(args[2].ToString());
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }



            return retFlag;

        }


        /// <summary>
        /// Deletes a voucher by ID. It uses the same setup and nine-argument call shape as
        /// UnVerify, with IniLogin bound positionally as in Verify.
        /// </summary>
        public bool Delete(int VouchId, object u8login, Connection cnnFrom)
        {
            string strMsg = "";
            string[] strNames;
            bool retFlag = false;
            try
            {
                if (VouchId == 0)
                {
                    throw new Exception("货位调整单ID不能为空!");
                }

                if (u8login == null)
                {
                    throw new Exception("系统登陆对象尚未构建!");
                }

                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }


                if (cnnFrom.State == (int)ObjectStateEnum.adStateClosed)
                {
                    cnnFrom.Open("", "", "", -1);
                }

                Type oClass = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object objClass = Activator.CreateInstance(oClass);
                object[] args = new object[] { u8login, strMsg };

                retFlag = (bool)oClass.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, objClass, args);


                if (!retFlag)
                {
                    throw new Exception("初始化组件失败!");
                }

                strNames = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };


                IXMLDOMDocument2 domMsg = new DOMDocumentClass();

                bool bCheck = true;
                bool bBeforCheckStock = true;
                bool bList = false;



                string TimeStamp = string.Format("SELECT TOP 1 ufts FROM dbo.AssemM  WITH(NOLOCK) WHERE id = {0}", VouchId);

                DataTable dt1 = DBhelper.ExecuteReturnDt(cnnFrom, TimeStamp);
                if (dt1.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }

                object TimeStampobj = dt1.Rows[0]["ufts"].ToString();
                args = new object[] { VouchType.ShapeChangVouch, VouchId, strMsg, cnnFrom, TimeStampobj
                                            ,domMsg,bCheck,bBeforCheckStock,bList};

                ParameterModifier[] pardefs = new ParameterModifier[1];
                ParameterModifier pardef = new ParameterModifier(9);
                for (int i = 2; i < 9; i++)
                {
                    pardef[i] = true;
                }
                pardefs[0] = pardef;



                retFlag = (bool)oClass.InvokeMember("Delete", BindingFlags.InvokeMethod, null, objClass, args, pardefs, null, strNames);

                // On failure the component's text wins when it is non-blank. Only a blank errMsg
                // leads to reading the returned message document.
                if (!retFlag)
                {
                    if (!args[2].ToString().Trim().Equals(""))
                    {
                        throw new Exception(args[2].ToString());
                    }
                    else
                    {
                        // The document comes from args[5], which was marked by-ref, so it is what
                        // the component left there rather than the empty one passed in.
                        domMsg = (IXMLDOMDocument2)args[5];
                        StringBuilder sbResult = new StringBuilder();

                        // Each row under zeroout is turned into one bracketed entry listing
                        // inventory code, name, voucher quantity and pieces, and on-hand,
                        // available and projected quantities and pieces. For example, two rows
                        // give two entries joined with no separator.
                        IXMLDOMNodeList nodeList = domMsg.selectNodes("//rs:data/zeroout/z:row");
                        foreach (IXMLDOMNode node in nodeList)
                        {




                            IXMLDOMElement xMLDOMElement = node as IXMLDOMElement;
                            // getAttribute returns null for an attribute a row lacks, so ToString
                            // would throw here instead of producing the summary.
                            sbResult.Append("【存货编码[" + xMLDOMElement.getAttribute("cinvcode").ToString() + "]");
                            sbResult.Append(",存货名称[" + xMLDOMElement.getAttribute("cinvname").ToString() + "]");
                            sbResult.Append(",单据数量[" + xMLDOMElement.getAttribute("iquantity").ToString() + "]");
                            sbResult.Append(",单据件数[" + xMLDOMElement.getAttribute("inum").ToString() + "]");
                            sbResult.Append(",现存数量[" + xMLDOMElement.getAttribute("icurquantity").ToString() + "]");
                            sbResult.Append(",现存件数[" + xMLDOMElement.getAttribute("icurnum").ToString() + "]");
                            sbResult.Append(",可用数量[" + xMLDOMElement.getAttribute("iavaquantity").ToString() + "]");
                            sbResult.Append(",可用件数[" + xMLDOMElement.getAttribute("iavanum").ToString() + "]");
                            sbResult.Append(",预计可用数量[" + xMLDOMElement.getAttribute("iforquantity").ToString() + "]");
                            sbResult.Append(",预计可用件数[" + xMLDOMElement.getAttribute("ifornum").ToString() + "]】");
                        }
                        // If the document has no zeroout rows, the exception message is empty.
                        throw new Exception(sbResult.ToString());
                    }
                }





            }
            catch (Exception ex)
            {
                throw ex;
            }



            return retFlag;

        }

    }
}
