/*
 * Contract for reading and writing values in the ini file at IniPath and for listing its sections.
 */
using System.Collections;

namespace AlveTix
{
    /// <summary>
    /// ini文件读写
    /// </summary>
    public interface IINIHelper
    {
        string IniPath { get; set; }

        void IniWriteValue(string Section, string Key, string Value);

        string IniReadValue(string Section, string Key);

        ArrayList ReadSections();
    }
}
