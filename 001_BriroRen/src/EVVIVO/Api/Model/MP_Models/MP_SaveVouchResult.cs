/*
 * Result of a document save: its type, numeric id and code.
 */
namespace EVVIVO.Api.Model.MP_Models
{
   public class MP_SaveVouchResult
    {
        public string VouchType { get; set; }

        public long VouchId { get; set; }

        public string VouchCode { get; set; }

    }
}
