/*
 * Pairs a string Inum with a Data payload of reference type T.
 */
namespace EVVIVO.Api.Model
{
  public  class MP_SaveVouchDatas<T> where T : class
    {
        public string Inum { get; set; }
  
        public T Data { get; set; }
    }
}
