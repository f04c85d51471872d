/*
 * Wraps the Windows kernel32 private-profile API so that an INI file can be read and written by
 * section and key. Setting IniPath ensures the file and its folder exist. The instance read, write
 * and delete methods then pass that path to the profile functions, while GetKeys takes its file as
 * a parameter. Strings are marshalled as ANSI, and section or key lists come back as NUL-separated
 * byte buffers that are decoded with Encoding.Default and split.
 */
namespace AlveTix
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    public partial class INIHelper:IINIHelper
    {
        /// <summary>
        /// ini路径
        /// </summary>
        string iniPath;
        /// <summary>
        /// SetLastError = true keeps the Win32 error code of this call available to
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi, EntryPoint = "WritePrivateProfileString", SetLastError = true)]
        private static extern long Win32WritePrivateProfileString(string Section, string Key, string Val, string FilePath);

        /// <summary>
        /// Copies at most Size characters of the value into RetVal and returns the number copied;
        /// Def is used when the key is absent.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi, EntryPoint = "GetPrivateProfileString")]
        private static extern int Win32GetPrivateProfileString(string Section, string Key, string Def, StringBuilder RetVal, int Size, string FilePath);

        [DllImport("kernel32", CharSet = CharSet.Ansi, EntryPoint = "WritePrivateProfileSection")]
        private static extern void Win32WriteSection(string Section, string Key, string FilePath);

        /// <summary>
        /// Fills buffer with section names, each ending in a NUL, and returns the number of bytes
        /// written excluding the final terminator.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Ansi, EntryPoint = "GetPrivateProfileSectionNamesA")]
        private static extern int Win32GetPrivateProfileSectionNamesA([MarshalAs(UnmanagedType.LPArray)] byte[] buffer, int iLen, string fileName);
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileSection", CharSet = CharSet.Ansi)]
        private static extern int Win32GetPrivateProfileSection(



             string lpAppName,
          [MarshalAs(UnmanagedType.LPArray)] byte[] lpszReturnBuffer,
         int nSize, string lpFileName
        );


        [DllImport("kernel32.dll", EntryPoint = "GetLastError")]
        public static extern long GetLastError();
        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        public static extern int FormatMessage(int flag,ref IntPtr source,int msgid,int langid,ref string buf,int size,ref IntPtr args);

        /// <summary>
        /// ini路劲
        /// </summary>
        public string IniPath
        {
            get { 
            return iniPath; }
            // Assigning a path immediately creates the file, and its folder if needed, through
            // FileExists.
            set {
                iniPath = value;
                //检查路径是否存在
                FileExists(value);
                //如果文件不存则创建
            }
        }

        /// <summary>
        /// Reads one section's key=value entries into a dictionary; the 2048-byte buffer limits how
        /// much of the section is read.
        /// </summary>
        public  Dictionary<string,string> GetKeys(string iniFile,string category)
        {
            byte[] buffer = new byte[2048];
            GetPrivateProfileSection(category, buffer, 2048, iniFile);
            // Entries are separated by NUL characters; trimming NULs removes the unused tail
            // before the split, e.g. "a=1\0b=2\0\0…" becomes entries a=1 and b=2.
            String[] entries = Encoding.Default.GetString(buffer).Trim('\0').Split('\0');
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (String entry in entries)
            {
                // Only the text between the first and second '=' becomes the value, so "k=x=y"
                // maps k to x; entries without '=' are ignored and a repeated key makes Add throw.
                string[] kv = entry.Split('=');
                if (kv.Length > 1)
                {
                    result.Add(kv[0],kv[1]);
                }
            }
            return result;
        }
        
        /// <summary>
        /// 写数据IO
        /// </summary>
        /// <param name="Section">帽子名</param>
        /// <param name="Key">键</param>
        /// <param name="Value">值</param>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            // A zero return signals failure; the error text is looked up only while a debugger is
            // attached and is kept in a local for inspection.
            long rt = WritePrivateProfileString(Section, Key, Value, IniPath);
            if (rt == 0 && System.Diagnostics.Debugger.IsAttached)
            {
                // 输出错误码查看
                var error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                var errMsg = GetSysErrMsg(error);
            }
        }

        public static string GetSysErrMsg(int errCode)
        {
            IntPtr tempptr = IntPtr.Zero;
            string msg =null;
            // FormatMessage writes the system message text for errCode into msg, which stays null
            // when no text is produced.
            FormatMessage(0x1300, ref tempptr, errCode, 0, ref msg, 255, ref tempptr);
            return msg;
        }

        /// <summary>
        /// 读ini数据
        /// </summary>
        /// <param name="Section">帽子名</param>
        /// <param name="Key">键</param>
        /// <returns></returns>
        public string IniReadValue(string Section, string Key)
        {
            StringBuilder temp = new StringBuilder(255);
            // The 255-character buffer caps the value length; a missing key yields an empty string
            // because the default passed is "".
            int i = GetPrivateProfileString(Section, Key, "", temp, 255, IniPath);
            return temp.ToString();
        }

        /// <summary>
        /// 写段内容
        /// </summary>
        /// <param name="Section">段落名称</param>
        /// <param name="Text">字符串内容</param>
        public void WriteSection(string Section, string Text)
        {
            WriteSection(Section, Text, IniPath);
        }

        /// <summary>
        /// 终节点
        /// </summary>
        /// <param name="Section">名称</param>
        public void WriteSection(string Section)
        {
            WriteSection(Section, "", IniPath);
        }

        /// <summary>
        /// 删除段
        /// </summary>
        /// <param name="Section">段名</param>
        public void DeleteSection(string Section)
        {
            // A null key asks the profile API to remove the entire section, so the value text has
            // no effect.
            WritePrivateProfileString(Section, null, "value", IniPath);
        }

        /// <summary>
        /// 删除节点
        /// </summary>
        /// <param name="Section">段名</param>
        /// <param name="Key">键名</param>
        public void DeleteKey(string Section, string Key)
        {
            // A null value asks the profile API to delete only this key.
            WritePrivateProfileString(Section, Key, null, IniPath);
        }
        /// <summary>
        /// 读取段
        /// </summary>
        /// <returns></returns>
        public ArrayList ReadSections()
        {
            // The 65535-byte buffer receives NUL-terminated section names; GetUpperBound(0) passes
            // 65534 as its usable length.
            byte[] buf = new byte[65535];
            int len = GetPrivateProfileSectionNamesA(buf, buf.GetUpperBound(0), IniPath);
            int j = 0;
            ArrayList sectionNames = new ArrayList();
            if (len > 0)
            {
                int iStart, iEnd;
                iStart = 0; iEnd = 0;
                for (j = 0; j < len; j++)
                {
                    if (buf[j] == 0)
                    {

                        // Each NUL ends a name that starts at iEnd, e.g. "A\0B\0" yields A from
                        // offset 0 and B from offset 2; blank names from consecutive NULs are
                        // skipped.
                        string sectionName = System.Text.Encoding.Default.GetString(buf, iEnd, j - iEnd).Trim();
                        iEnd = j + 1;
                        if (sectionName != "")
                            sectionNames.Add(sectionName);
                    }
                }
            }

            return sectionNames;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public INIHelper()
        {
        }

        /// <summary>
        /// Ensures path exists as a file: when its folder exists only the file is created;
        /// otherwise the folder is created first, skipped when the directory part is empty. Dispose
        /// is called on the Create result at once, so no handle stays open on the new file.
        /// </summary>
        public void FileExists(string path)
        {
            //文件夹路径
            bool bExists = Directory.Exists(System.IO.Path.GetDirectoryName(path));
            if (bExists)
            {
                if (!System.IO.File.Exists(path))
                {
                    System.IO.File.Create(path).Dispose();
                }
            }
            else
            {
                string dir = System.IO.Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                if (!System.IO.File.Exists(path))
                    System.IO.File.Create(path).Dispose();
            }
        }
    }
}
