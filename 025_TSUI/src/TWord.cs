/*
 * Gives each interface text of the library a constant key whose value is exactly the constant's
 * own name, for example SuccessSet is "SuccessSet".
 */
namespace TSUI
{
    /// <summary>
    /// 本库界面文字的键，由FormatHelper.GetWord翻译
    /// </summary>
    public static class TWord
    {
        public const string AddSelfDefine = "AddSelfDefine";
        public const string ExecutingSetting = "ExecutingSetting";
        public const string SuccessSet = "SuccessSet";
        public const string ReadIng = "ReadIng";
        public const string CompletedRead = "CompletedRead";
    }
}
