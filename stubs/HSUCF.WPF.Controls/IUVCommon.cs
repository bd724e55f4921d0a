// Stand-in for the host terminal's framework (IUVCommon): LanguageHandler only.
namespace IUVCommon
{
    /// <summary>
    /// 多语言文字（宿主的语言表在此不可用）
    /// </summary>
    public static class LanguageHandler
    {
        /// <summary>
        /// 按键取文字；没有语言表，键原样返回
        /// </summary>
        public static string GetString(string key)
        {
            return key;
        }
    }
}
