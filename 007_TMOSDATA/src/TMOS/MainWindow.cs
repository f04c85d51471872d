using TMOS_BLL;
using TMOS_DATA;

namespace TMOS
{
    /// <summary>
    /// 设置语言：loads the language chosen in Config.Language (the language menu of the main
    /// window sets it first).
    /// </summary>
    public static class MainWindow
    {
        public static void SetLanguage()
        {
            LanguageTool.LoadLanguage(Config.Language);
        }
    }
}
