// Stand-in for kernel32's private-profile functions where kernel32 is absent (Mono on Linux):
// on Windows each call goes to kernel32 as before; elsewhere the .ini file is read and written here.
namespace AlveTix
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    public partial class INIHelper
    {
        /// <summary>
        /// True on Windows NT, where every method below passes straight to its Win32 counterpart;
        /// on other platforms the file is parsed and rewritten in managed code.
        /// </summary>
        static readonly bool HasKernel32 = Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// A null Key deletes every section with that name, and a null Val deletes the key;
        /// otherwise the key's line is replaced or appended. The whole file is then rewritten, so
        /// blank lines and text before the first section are not kept. The method always returns 1.
        /// </summary>
        private static long WritePrivateProfileString(string Section, string Key, string Val, string FilePath)
        {
            if (HasKernel32) return Win32WritePrivateProfileString(Section, Key, Val, FilePath);
            var sections = ReadProfile(FilePath);
            // A section that is absent yields a default pair whose Value is null.
            var lines = sections.FirstOrDefault(s => Same(s.Key, Section)).Value;
            if (Key == null)
            {
                sections.RemoveAll(s => Same(s.Key, Section));
            }
            else
            {
                if (lines == null)
                {
                    // Deleting a key from a missing section leaves the file untouched.
                    if (Val == null) return 1;
                    sections.Add(new KeyValuePair<string, List<string>>(Section, lines = new List<string>()));
                }
                // Keys match ignoring case and surrounding spaces, so the line " Name =1" is found
                // by "name".
                int i = lines.FindIndex(l => Same(KeyOf(l), Key));
                if (Val == null) { if (i >= 0) lines.RemoveAt(i); }
                else if (i >= 0) lines[i] = Key + "=" + Val;
                else lines.Add(Key + "=" + Val);
            }
            WriteProfile(FilePath, sections);
            return 1;
        }

        /// <summary>
        /// Returns the text after the first '=', trimmed, or Def (empty when null) when the section
        /// or key is missing. As with kernel32, the result is cut to Size - 1 characters, e.g. Size
        /// 4 turns "abcdef" into "abc", and its length is returned.
        /// </summary>
        private static int GetPrivateProfileString(string Section, string Key, string Def, StringBuilder RetVal, int Size, string FilePath)
        {
            if (HasKernel32) return Win32GetPrivateProfileString(Section, Key, Def, RetVal, Size, FilePath);
            var lines = ReadProfile(FilePath).FirstOrDefault(s => Same(s.Key, Section)).Value;
            var line = lines?.FirstOrDefault(l => Same(KeyOf(l), Key));
            var value = line == null ? Def ?? "" : line.Substring(line.IndexOf('=') + 1).Trim();
            if (value.Length > Size - 1) value = value.Substring(0, Size - 1);
            RetVal.Clear().Append(value);
            return value.Length;
        }

        /// <summary>
        /// Key carries the whole section body. It is split on NUL, CR and LF with empty pieces
        /// dropped, e.g. "a=1\0b=2\0" becomes two lines. Those lines replace the first matching
        /// section, keeping its stored name, or are appended as a new section.
        /// </summary>
        private static void WriteSection(string Section, string Key, string FilePath)
        {
            if (HasKernel32) { Win32WriteSection(Section, Key, FilePath); return; }
            var sections = ReadProfile(FilePath);
            var lines = Key.Split(new[] { '\0', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            int i = sections.FindIndex(s => Same(s.Key, Section));
            if (i >= 0) sections[i] = new KeyValuePair<string, List<string>>(sections[i].Key, lines);
            else sections.Add(new KeyValuePair<string, List<string>>(Section, lines));
            WriteProfile(FilePath, sections);
        }

        private static int GetPrivateProfileSectionNamesA(byte[] buffer, int iLen, string fileName)
        {
            if (HasKernel32) return Win32GetPrivateProfileSectionNamesA(buffer, iLen, fileName);
            return Fill(buffer, iLen, ReadProfile(fileName).Select(s => s.Key));
        }

        private static int GetPrivateProfileSection(string lpAppName, byte[] lpszReturnBuffer, int nSize, string lpFileName)
        {
            if (HasKernel32) return Win32GetPrivateProfileSection(lpAppName, lpszReturnBuffer, nSize, lpFileName);
            var lines = ReadProfile(lpFileName).FirstOrDefault(s => Same(s.Key, lpAppName)).Value;
            // An absent section fills nothing and returns 0.
            return Fill(lpszReturnBuffer, nSize, lines ?? new List<string>());
        }

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Lines without '=' have no key and never match a non-null key.
        /// </summary>
        static string KeyOf(string line) => line.Contains("=") ? line.Substring(0, line.IndexOf('=')) : null;

        /// <summary>Writes the strings one after another, each ended by a 0, as kernel32 does; returns the bytes written.</summary>
        static int Fill(byte[] buffer, int size, IEnumerable<string> items)
        {
            var bytes = Encoding.Default.GetBytes(string.Concat(items.Select(i => i + "\0")));
            // One byte of size is held back. For example, names A and B encode to the 4 bytes
            // "A\0B\0"; with size 3 only "A\0" is copied and 2 is returned. A size of 0 or less
            // copies nothing.
            int n = Math.Min(bytes.Length, Math.Max(0, size - 1));
            Array.Copy(bytes, buffer, n);
            return n;
        }

        /// <summary>The file's sections in order, each with its lines; lines before the first section are dropped.</summary>
        static List<KeyValuePair<string, List<string>>> ReadProfile(string path)
        {
            var sections = new List<KeyValuePair<string, List<string>>>();
            if (!File.Exists(path)) return sections;
            List<string> current = null;
            foreach (var raw in File.ReadAllLines(path, Encoding.Default))
            {
                // Lines are trimmed and blank lines are skipped; a duplicated section name yields
                // two entries, and lookups use the first.
                var line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    sections.Add(new KeyValuePair<string, List<string>>(line.Substring(1, line.Length - 2), current = new List<string>()));
                else if (current != null && line.Length > 0)
                    current.Add(line);
            }
            return sections;
        }

        static void WriteProfile(string path, List<KeyValuePair<string, List<string>>> sections)
        {
            var text = new StringBuilder();
            foreach (var s in sections)
            {
                text.AppendLine("[" + s.Key + "]");
                foreach (var l in s.Value) text.AppendLine(l);
            }
            File.WriteAllText(path, text.ToString(), Encoding.Default);
        }
    }
}
