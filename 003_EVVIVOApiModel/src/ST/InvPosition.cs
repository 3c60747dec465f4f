/*
 * A plain data holder: one class of public auto-properties with no logic, so every value is
 * exactly what the code filling it assigns.
 */
namespace EVVIVO.Api.Model.ST
{
    using System;
    /// <summary>
    /// No constructor or validation is present, so string, array and Nullable properties start as
    /// null until set.
    /// </summary>
    public class InvPosition
    {
        /// <summary>
        /// Nullable&lt;int&gt; lets null (not assigned) be told apart from a real 0.
        /// </summary>
        public Nullable<int> iRowNo { get; set; }
        public Nullable<int> RdsID { get; set; }
        public Nullable<int> RdID { get; set; }
        public string cWhCode { get; set; }
        public string cPosCode { get; set; }
        public string cInvCode { get; set; }
        public string cBatch { get; set; }
        public string cFree1 { get; set; }
        public string cFree2 { get; set; }
        public Nullable<System.DateTime> dVDate { get; set; }
        public Nullable<decimal> iQuantity { get; set; }
        public Nullable<decimal> iNum { get; set; }
        public string cMemo { get; set; }
        public string cHandler { get; set; }
        public Nullable<System.DateTime> dDate { get; set; }
        /// <summary>
        /// Unlike the Nullable fields around it, bRdFlag is a plain short, so an unset value reads
        /// as 0 rather than null.
        /// </summary>
        public short bRdFlag { get; set; }
        public string cSource { get; set; }
        public string cFree3 { get; set; }
        public string cFree4 { get; set; }
        public string cFree5 { get; set; }
        public string cFree6 { get; set; }
        public string cFree7 { get; set; }
        public string cFree8 { get; set; }
        public string cFree9 { get; set; }
        public string cFree10 { get; set; }
        public string cAssUnit { get; set; }
        public string cBVencode { get; set; }
        public Nullable<int> iTrackId { get; set; }
        /// <summary>
        /// The getter hands out the stored array itself, so changing its bytes changes this
        /// object's value too.
        /// </summary>
        public byte[] ufts { get; set; }
        public Nullable<System.DateTime> dMadeDate { get; set; }
        public Nullable<int> iMassDate { get; set; }
        /// <summary>
        /// cMassUnit holds a nullable short, not a string.
        /// </summary>
        public Nullable<short> cMassUnit { get; set; }
        public string cvmivencode { get; set; }
        public Nullable<short> iExpiratDateCalcu { get; set; }
        public string cExpirationdate { get; set; }
        /// <summary>
        /// Nothing here keeps dExpirationdate consistent with the cExpirationdate string.
        /// </summary>
        public Nullable<System.DateTime> dExpirationdate { get; set; }
        public string cvouchtype { get; set; }
        public string cInVouchType { get; set; }
        public string cVerifier { get; set; }
        public Nullable<System.DateTime> dVeriDate { get; set; }
        public Nullable<System.DateTime> dVouchDate { get; set; }
        public string editprop { get; set; }
    }
}
