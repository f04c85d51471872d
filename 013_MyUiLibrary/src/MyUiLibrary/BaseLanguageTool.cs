/*
 * Lists the language files in a folder and loads one of them as key=content pairs. LoadLanguages
 * fills the public Languages list with the .ini file names, without extension. LoadLanguage then
 * reads the chosen file, keeps each pair in a private dictionary and passes it to
 * FormatHelper.AddFormat with '#' turned into a line break. All state is static, so loading a
 * second language overwrites the keys it shares with the first and leaves the rest in place.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace MyUiLibrary
{
    public static class BaseLanguageTool
    {
        public static string LangConfigPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
        private static Dictionary<string, string> CtrlContent { get; set; } = new Dictionary<string, string>();
        public static List<string> Languages { get; } = new List<string>();

        public static void LoadLanguages()
        {
            Languages.Clear();
            Languages.AddRange(GetLanguages());
        }

        private static List<string> GetLanguages()
        {
            // The folder is created first, so on a fresh setup the scan finds an empty directory
            // and returns an empty list.
            if (!Directory.Exists(LangConfigPath))
                Directory.CreateDirectory(LangConfigPath);

            if (Directory.Exists(LangConfigPath))
                return new List<string>(Directory.GetFiles(LangConfigPath, "*.ini").Select(t => Path.GetFileNameWithoutExtension(t)));
            else
                return new List<string>();
        }

        public static void LoadLanguage(string language)
        {
            string file = Path.Combine(LangConfigPath, language + ".ini");

            // A missing file or a read error ends loading without any message, and pairs read
            // before the failure stay applied.
            try
            {
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    StreamReader sr = new StreamReader(fs);
                    string line = null;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // The line is split at the first '=' only, so "Title=a=b" gives key
                        // "Title" and content "a=b". Lines without '=' are skipped.
                        int index = line.IndexOf("=");
                        if (index < 0)
                            continue;

                        string key = line.Substring(0, index);
                        string content = line.Substring(index + 1);

                        if (CtrlContent.ContainsKey(key))
                            CtrlContent[key] = content;
                        else
                            CtrlContent.Add(key, content);

                        // For example, "Line1#Line2" is registered as "Line1\r\nLine2", while the
                        // dictionary keeps the text with '#'.
                        FormatHelper.AddFormat(key, content.Replace("#", "\r\n"));
                    }
                }
            }
            catch
            {

            }
        }
    }
}
