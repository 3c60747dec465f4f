/*
 * Single-field request model holding a department code, with no validation.
 */
namespace EVVIVO.Api.Model
{
   public class MP_GetDepartmentByCode
    {
        public string cDepCode { get; set; }
    }
}
