using MyUiLibrary;
using System.Collections.Generic;

namespace TMOS_DATA
{
    /// <summary>
    /// 语言工具：App.Application_Startup loads the languages found in the "Languages" folder
    /// beside the exe ("&lt;name&gt;.ini", key=text per line) and then the configured one;
    /// MainWindow lists them in the language menu.
    /// </summary>
    public static class LanguageTool
    {
        public static List<string> Languages => BaseLanguageTool.Languages;

        public static void LoadLanguages()
        {
            BaseLanguageTool.LoadLanguages();
        }

        public static void LoadLanguage(string language)
        {
            BaseLanguageTool.LoadLanguage(language);
        }
    }
}
