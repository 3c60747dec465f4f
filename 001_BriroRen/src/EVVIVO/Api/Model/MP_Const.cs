/*
 * Compile-time constants, so each caller compiles the text into itself.
 */
namespace EVVIVO.Api.Model
{
    /// <summary>
    /// 接口返回标志
    /// </summary>
    public static class MP_Const
    {
        public const string OK = "OK";
        public const string NG = "NG";
    }
}
