/*
 * Static helpers over System.IO for whole-file text and byte I/O, binary-formatter persistence,
 * directory creation, recursive folder copy, encoding sniffing and line trimming. Most write
 * methods first make sure the parent directory exists, either inline or through CheckDirectory.
 * They then open a FileStream whose mode depends on whether the file already exists. Failures are
 * caught and reported as a CommonExecuteResult, a bool plus an error message, or a null return,
 * instead of being thrown. ReadString builds on ReadBytes and GetFileEncodeType on
 * GetEncodingType, and the string overloads of AppendString and CreateFile fall back to
 * DEFAULT_ENCODING, which is UTF-8.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using QuariLor;
using System.Text;
namespace AlveTix
{
    /// <summary>
    /// 公共的文件操作
    /// </summary>
	public static class FileHelper
	{
        /// <summary>
        /// 序列化
        /// </summary>
        /// <param name="tls"></param>
        /// <param name="fileName"></param>
		public static void XuLieHua(object tls, string fileName)
		{
            // A blank or whitespace-only name returns without writing anything; Trim is called on
            // fileName, so a null name throws here instead.
            if (fileName.Trim() == "") return;
            // FileMode.Create replaces any existing file, so afterwards the file holds only this
            // one serialized object graph.
            using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
			{
				BinaryFormatter bf = new BinaryFormatter();
				// Serialize writes tls and every object reachable from it; each type in that graph
				// must be marked serializable, otherwise the exception leaves this method.
				bf.Serialize(stream, tls);
			}
		}


        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="fileName">文件完整路径, null实例</param>
		public static object FanXuLieHua(string fileName)
		{
            // A blank name returns null, the same result an unreadable file produces.
            if (fileName.Trim() == "") return null;
            // OpenOrCreate creates an empty file when none exists, and deserializing an empty
            // stream fails, so that case also ends in null. Errors from opening the stream itself
            // are outside the try and reach the caller.
            using (Stream stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Read))
			{
				BinaryFormatter bf = new BinaryFormatter();
                try
                {
                    return bf.Deserialize(stream);
                }
                catch
                {
                    // Any deserialization error, such as a truncated file or an unknown type, is
                    // turned into null.
                    return null;
                }
			}
		}
     

        /// <summary>
        /// 移除读写属性，如果文件存在的话
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public static void RemoveReadOnlyAttribute(string filePath)
        {
            // Every error (missing file, bad path, access denied) is swallowed, so on a
            // nonexistent file the call does nothing.
            try
            {
                FileAttributes attributes = File.GetAttributes(filePath);
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // Only the ReadOnly bit is cleared and every other attribute is kept, e.g.
                    // Hidden|ReadOnly becomes Hidden.
                    attributes &= ~FileAttributes.ReadOnly;
                    File.SetAttributes(filePath, attributes);
                }
            }
            catch
            {
            }
        }

        #region Write
        /// <summary>
        /// 判断目录是否存在，不存在则创建
        /// </summary>
        /// <param name="FileDirectory">目录全名</param>
        public static CommonExecuteResult CheckDirectory(string FileDirectory)
        {
            // Returns CommonExecuteResult.Success whether the directory already existed or was
            // just created; CreateDirectory also builds any missing parent folders.
            try
            {
                if (!Directory.Exists(FileDirectory))
                {
                    Directory.CreateDirectory(FileDirectory);
                }
                return CommonExecuteResult.Success;
            }
            catch (Exception ex)
            {
                // The exception is wrapped in the returned result instead of being rethrown.
                return new CommonExecuteResult(ex);
            }
        }
		
		
        /// <summary>
        /// 写文本文件，新建模式(如果目录简称不存在，自动创建目录)
        /// </summary>
        /// <param name="Path">文件本地全路径</param>
        /// <param name="Content">文档内容</param>
		public static CommonExecuteResult WriteString(string Path, string Content)
		{
            // Only the success path sets IsSuccess; each failure path stores its exception in
            // InnerException and returns early.
            CommonExecuteResult result = new CommonExecuteResult();

            // 尽量确保目录存在 
            try
            {
                // The directory step runs before any file is opened, so a path whose folder can't
                // be created fails without touching the target file.
                string fileDir = System.IO.Path.GetDirectoryName(Path);
                if (!Directory.Exists(fileDir))
                {
                    Directory.CreateDirectory(fileDir);
                }
            }
            catch (Exception ex)
            {
                result.InnerException = ex;
                return result;
            }

            // An existing file is truncated to zero length and a missing one is created, so
            // Content fully replaces the old text.
            FileMode fm = File.Exists(Path)?FileMode.Truncate : FileMode.Create;
            try
            {
                using (Stream fs = new FileStream(Path, fm, FileAccess.Write))
                {
                    // A StreamWriter built without an encoding writes UTF-8 without a byte order
                    // mark; closing it also closes fs.
                    StreamWriter sw = new StreamWriter(fs);
                    sw.Write(Content);
                    sw.Flush();
                    sw.Close();
                }
                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                result.InnerException = ex;

                return result;
            }
            
		}
        /// <summary>
        /// 批量序列化数据
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        public static CommonExecuteResult WriteStrings(string fileFullName, IEnumerable<string > items,bool isWriteLine)
        {
            // Same two-stage pattern as WriteString: first ensure the folder exists, then write;
            // each stage reports its own exception in the result.
            CommonExecuteResult result = new CommonExecuteResult();

            // 尽量确保目录存在 
            try
            {
                string fileDir = System.IO.Path.GetDirectoryName(fileFullName);
                if (!Directory.Exists(fileDir))
                {
                    Directory.CreateDirectory(fileDir);
                }
            }
            catch (Exception ex)
            {
                result.InnerException = ex;
                return result;
            }

            // Same replace-or-create choice as WriteString, so the file holds only the items from
            // this call.
            FileMode fm = File.Exists(fileFullName) ? FileMode.Truncate : FileMode.Create;
            try
            {
                // The using blocks dispose the writer and then the stream, so the writer's buffer
                // is flushed before the file closes.
                using (Stream fs = new FileStream(fileFullName, fm, FileAccess.Write))
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    // items is enumerated only here, so an exception thrown while producing the
                    // sequence is caught below and leaves the items written so far in the file.
                    foreach (var item in items)
                    {
                        // With isWriteLine each item is followed by the writer's newline;
                        // otherwise the items are concatenated, e.g. {"a","b"} gives two lines "a"
                        // and "b" versus the single text "ab".
                        if (isWriteLine)
                        {
                            sw.WriteLine(item);
                        }
                        else
                        {
                            sw.Write(item);
                        }
                    }
                }
                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                result.InnerException = ex;
                return result;
            }
        }

        /// <summary>
        /// 写文件，新建模式
        /// </summary>
        /// <param name="Path">路径</param>
        /// <param name="Content">文件内容</param>
        /// <param name="ErrorMsg">错误信息</param>
        public static bool WriteBytes(string Path, byte[] Content, out string ErrorMsg)
		{
            // Unlike WriteString, no directory is created here, so a missing folder makes the
            // FileStream throw; the method then returns false with that message.
            FileMode fm = File.Exists(Path) ? FileMode.Truncate : FileMode.Create;
            try
			{
                using(Stream fs = new FileStream(Path, fm, FileAccess.Write))
                {
                    // The whole array is written in one call; a null Content throws on Length and
                    // is reported through ErrorMsg.
                    fs.Write(Content, 0, Content.Length);
                    fs.Flush();
                }
				// ErrorMsg is empty exactly when the method returns true.
				ErrorMsg = string.Empty;
				return true;
			}
			catch (Exception ex)
			{
				ErrorMsg = ex.Message;
				return false;
			}
		}

		
		
        /// <summary>
        /// 以追加模式写入多行信息
        /// </summary>
        /// <param name="FileName">文件完整名称</param>
        /// <param name="Content">文档内容</param>
        public static bool AppendBytes(string FileName, byte[] Content, out string ErrorMsg)
		{
            try
            {
                // FileMode.Append creates the file if needed and starts at its end, so Content
                // goes after the existing bytes; the parent folder must already exist.
                using (Stream fs = new FileStream(FileName, FileMode.Append, FileAccess.Write))
                {
                    fs.Write(Content, 0, Content.Length);
                    fs.Flush();
                }
                ErrorMsg = String.Empty;
                return true;
            }
            catch (Exception ex)
            {
                ErrorMsg = ex.Message;
                return false;
            }
		}

        /// <summary>
        /// 以追加模式写入多行信息
        /// </summary>
        /// <param name="Path">路径</param>
        /// <param name="Content">文件内容</param>
		public static CommonExecuteResult AppendString(string Path, string Content,bool checkDir=true)
        {
			// Delegates to the Encoding overload with DEFAULT_ENCODING.
			return AppendString(Path, Content, DEFAULT_ENCODING, true);
		}

		/// <summary>
        /// 创建新文件
        /// </summary>
        /// <param name="Path"></param>
        /// <param name="Content"></param>
        /// <returns></returns>
		public static CommonExecuteResult CreateFile(string Path, string Content)
        {
            // Uses DEFAULT_ENCODING, which is UTF-8.
            return CreateFile(Path, Content, DEFAULT_ENCODING);
        }
        /// <summary>
        /// 创建新文件
        /// </summary>
        /// <param name="Path"></param>
        /// <param name="Content"></param>
        /// <returns></returns>
        public static CommonExecuteResult CreateFile(string Path, string Content,Encoding Encoding)
        {
            // For a path like C:\data\a.txt the folder C:\data is ensured first; if that fails,
            // the CheckDirectory result is returned unchanged.
            string directory = System.IO.Path.GetDirectoryName(Path);
            var result = CheckDirectory(directory);
            if (!result.IsSuccess) return result;

            try
            {
                // FileMode.Create overwrites any existing file.
                using (FileStream fs = new FileStream(Path, FileMode.Create, FileAccess.Write))
                {
                    // The encoding's preamble is written at the start of the new file when it has
                    // one, e.g. a UTF-8 byte order mark with DEFAULT_ENCODING.
                    var bw = new StreamWriter(fs, Encoding);
                    // WriteLine adds a newline after Content, so the created file always ends with
                    // a line break.
                    bw.WriteLine(Content);
                    bw.Flush();
                    bw.Close();
                }
                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                result.InnerException = ex;
                result.IsSuccess = false;
                return result;
            }
        }

        /// <summary>
        /// 以追加模式写入多行信息
        /// </summary>
        /// <param name="Path">路径</param>
        /// <param name="Content">文件内容</param>
		public static CommonExecuteResult AppendString(string Path, string Content, Encoding Encoding,bool checkDir = true)
		{
            // When checkDir is false the folder step is skipped and this fresh result object is
            // used.
            CommonExecuteResult result = new CommonExecuteResult();
            if (checkDir)
            {
                string directory = System.IO.Path.GetDirectoryName(Path);
                result = CheckDirectory(directory);
                if (!result.IsSuccess)
                {
                    return result;
                }
            }
            
            // Append adds to the end of the file or creates it; StreamWriter writes the encoding
            // preamble only at position zero, so a mark appears only when the file was empty.
            FileMode fm = FileMode.Append;
            try
            {
                using (Stream fs = new FileStream(Path, fm, FileAccess.Write))
                {
                    var bw = new StreamWriter(fs, Encoding);
                    // Each call adds Content plus a newline, so successive calls produce one entry
                    // per line.
                    bw.WriteLine(Content);
                    bw.Flush();
                    bw.Close();
                }
                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                result.InnerException = ex;
                result.IsSuccess = false;
                return result;
            }
        }
        #endregion


        #region Read

        /// <summary>
        /// 读文件
        /// </summary>
        /// <param name="Path">路径</param>
        /// <param name="content">文件内容</param>
        /// <param name="ErrorMsg">错误信息</param>
        public static bool ReadString(string Path, out string content, out string ErrorMsg)
		{
			// Uses UTF-8 for decoding.
			return ReadString(Path, out content, out ErrorMsg, Encoding.UTF8);
		}

		/// <summary>
        /// 读取文本文件
        /// </summary>
        /// <param name="Path">绝对路径</param>
        /// <param name="content">文本内容</param>
        /// <param name="ErrorMsg">内容</param>
        /// <param name="code">编码格式</param>
		public static bool ReadString(string Path, out string content, out string ErrorMsg, Encoding code)
		{
            byte[] contentBytes;
			// ReadBytes does all file access; on failure its message passes through unchanged and
			// content becomes empty.
			bool isOK = FileHelper.ReadBytes(Path, out contentBytes, out ErrorMsg);
			if (isOK)
			{
				// A leading EF BB BF UTF-8 byte order mark is skipped by decoding from offset 3,
				// e.g. a 5-byte file EF BB BF 68 69 decodes only its last two bytes. This check
				// runs whatever encoding is passed in code.
				if (contentBytes.Length >= 3 && contentBytes[0] == 0xEF && contentBytes[1] == 0xBB && contentBytes[2] == 0xBF) { // 去掉UTF8前缀
					content = code.GetString(contentBytes, 3, contentBytes.Length - 3);
				} else
                {
                    content = code.GetString(contentBytes);
				}
				return true;
			}
            else
            {
                content = string.Empty;
                return false;
            }
			
		}

		/// <summary>
		/// 读文件到byte数组里
		/// </summary>
		/// <param name="Path"></param>
		/// <param name="content"></param>
		/// <param name="ErrorMsg"></param>
		public static bool ReadBytes(string Path, out byte[] content, out string ErrorMsg)
		{
			// On every failure path content is set to a one-byte array rather than null.
			bool exists = File.Exists(Path);
			if (!exists)
			{
				content = new byte[1];
				ErrorMsg = "文件不存在";
				return false;
			}

			try
			{
                using (Stream fs = new FileStream(Path, FileMode.Open, FileAccess.Read))
                {
                    // The buffer is sized from fs.Length, so an empty file yields a zero-length
                    // array and still returns true.
                    content = new byte[fs.Length];
                    fs.Read(content, 0, content.Length);
                    fs.Close();
                }      
			    ErrorMsg = "";
			    return true;

			}
			catch (Exception ex)
			{
				ErrorMsg = ex.Message;
				content = new byte[1];
				return false;
			}

		}

        #endregion


        #region 获取文件大小
        /// <summary>
        /// 获取指定文件大小
        /// </summary>
        /// <param name="FileFullName">文件路径加全名</param>
        /// <returns>文件大小（以字节为单位）</returns>
		public static long FileSize(string FileFullName)
		{

			// A missing file reports 0, the same as an existing empty file.
			if (File.Exists(FileFullName))
			{
				FileInfo fi = new FileInfo(FileFullName);
				return fi.Length;
			}
			else
				return 0;
		}
		#endregion

        #region 清空文件内容
        /// <summary>
        /// 清空文件内容
        /// </summary>
        /// <param name="FileFullName">文件完整路径</param>
        public static bool Clean(string FileFullName)
        {
            bool exists = File.Exists(FileFullName);

            // FileMode.Create creates the file when it is missing and truncates it otherwise, so
            // on success the file exists and is empty; SetLength(0) repeats that truncation.
            FileMode fm = FileMode.Create;
            try
            {
                using (Stream fs = new FileStream(FileFullName, fm, FileAccess.Write))
                {
                    fs.SetLength(0);
                    fs.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                string errMsg = ex.Message;
                // Any failure, such as a missing folder or a locked file, returns false; only the
                // bool reaches the caller.
                return false;
            }
        }
        #endregion

        /// <summary> 
        /// 给定文件的路径，读取文件的二进制数据，判断文件的编码类型 
        /// </summary> 
        /// <param name="filename">文件路径</param> 
        /// <returns>文件的编码类型</returns> 
        public static Encoding GetFileEncodeType(String filename)
        {
            // A missing file, or one shorter than two bytes, gets Encoding.Default; otherwise only
            // the first two bytes decide the result.
            if (!File.Exists(filename))
                return Encoding.Default;
            using (FileStream fs = new FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                if (fs.Length < 2)
                {
                    return Encoding.Default;
                }
                BinaryReader r = new BinaryReader(fs);
                Byte[] header = r.ReadBytes(2);//读取文件的前两个字节. 
                return GetEncodingType(header);
            }
        }

        public static Encoding GetEncodingType(Byte[] buffer)
        {
            // Only two bytes are compared. EF BB (the start of a UTF-8 byte order mark) gives
            // UTF8Encoding(false), which writes no mark of its own. FE FF and FF FE are the big-
            // and little-endian UTF-16 marks. Anything else, including text with no mark, falls
            // back to Encoding.Default. buffer must hold at least two elements.
            if (buffer[0] == 239 && buffer[1] == 187)
            {
                return new UTF8Encoding(false);
            }
            else if (buffer[0] == 254 && buffer[1] == 255)
            {
                return Encoding.BigEndianUnicode;//这是unicode big endian格式文件。
            }
            else if (buffer[0] == 255 && buffer[1] == 254)
            {
                return Encoding.Unicode;//这是unicode little endian格式文件。
            }
            else
            {
                return Encoding.Default;
            }
        }

        /// <summary>  
        /// 文件夹复制  
        /// </summary>  
        /// <param name="sourcePath">源文件夹路径</param>  
        /// <param name="destPath">目标文件夹路径</param>  
        public static bool CopyFolder(string sourcePath, string destPath,out string msg)
        {
            // msg stays empty on success; the first failure stops the copy and returns false, and
            // files already copied stay in place.
            msg = "";
            if (!Directory.Exists(sourcePath))
            {
                msg = "源文件不存在";
                return false;
            }
            if (!Directory.Exists(destPath))
            {
                try
                {
                    Directory.CreateDirectory(destPath);
                }
                catch (Exception ex)
                {
                    msg = "创建目标目录失败：" + ex.Message;
                    return false;
                }
            }
            // Only files directly inside sourcePath are copied here; subfolders are handled
            // afterwards.
            List<string> files = new List<string>(Directory.GetFiles(sourcePath));
            foreach (var file in files)
            {
                string currentFilePath = System.IO.Path.Combine(destPath, Path.GetFileName(file));
                try
                {
                    // Passing true for overwrite replaces files of the same name in destPath.
                    File.Copy(file, currentFilePath, true);
                }
                catch (Exception ex)
                {
                    msg = "创建目标目录失败：" + ex.Message;
                    return false;
                }
            }
            List<string> folders = new List<string>(Directory.GetDirectories(sourcePath));
            foreach (var folder in folders)
            {
                // Each subfolder keeps its name under destPath, e.g. src\a\b is copied into
                // dest\b, and the recursion builds the whole tree depth-first; a nested failure's
                // text comes back through out msg.
                string currentFolder = System.IO.Path.Combine(destPath, Path.GetFileName(folder));
                if(!CopyFolder(folder, currentFolder, out msg))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// 设置好不重复的文件名
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <returns></returns>
        public static string SetFileNameNoRepeat(string fileFullName)
        {
            // Repeatedly applies StringHelper.GetFileNameIncrease to the previous candidate until
            // no file of that name exists; a name that is already unused comes back unchanged.
            string result = fileFullName;
            while (File.Exists(result))
            {
                result = StringHelper.GetFileNameIncrease(result);
            }
            return result;
        }
        /// <summary>
        /// 保留打开文件的后半段
        /// </summary>
        /// <param name="inputPath">读取文件路径</param>
        /// <param name="outputPath">输出文件路径</param>
        public static void KeepSecondHalf(string inputPath, string outputPath) 
        { 
            // 先统计总行数 
            long totalLines = 0; 
            // The input is read twice, the first pass only counting lines, so memory use doesn't
            // grow with file size.
            using (var sr = new StreamReader(inputPath, Encoding.UTF8)) 
            { 
                while (sr.ReadLine() != null) totalLines++; 
            } 
            // keepLines is the number of leading lines skipped. Integer division keeps the larger
            // half for odd counts, e.g. 7 lines give keepLines 3, so the last four lines are
            // written.
            long keepLines = totalLines / 2;
            
            // Passing false for append overwrites outputPath; the writer uses UTF-8 with a 64 KB
            // buffer.
            using (var sr = new StreamReader(inputPath, Encoding.UTF8)) 
            using (var writer = new StreamWriter(outputPath, false, Encoding.UTF8, bufferSize: 64 * 1024)) 
            { 
                long count = 0; 
                string line; 
                while ((line = sr.ReadLine()) != null) 
                { 
                    if (count >= keepLines)
                    {
                        writer.WriteLine(line);
                    }

                    count++; 
                } 
            } 
        }
        /// <summary>
        /// Encoding used by the string overloads of CreateFile and AppendString.
        /// </summary>
        public static readonly Encoding DEFAULT_ENCODING = Encoding.UTF8;

    }
}
