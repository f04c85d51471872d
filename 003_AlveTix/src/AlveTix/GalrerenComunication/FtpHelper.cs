/*
 * Wraps FtpWebRequest for three operations: listing a directory, downloading a file and uploading
 * one, each in binary mode with the given credentials. Each returns a CommonExecuteResult whose
 * IsSuccess is set only after the whole listing or transfer has run. Any exception is stored in
 * InnerException instead of thrown. The listing is parsed line by line by ToFileInfo, which reads
 * Unix-style detail lines from their end.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// One entry of a directory listing. Size is 0 when the size field did not parse.
    /// </summary>
    public class FtpFileInfo 
    {
        public string FileName { get; set; }

        public long Size { get; set; }

        /// <summary>
        /// 文件修改或创建时间
        /// </summary>
        public DateTime Time { get; set; }
    }


    /// <summary>
    /// FTP操作帮助类
    /// </summary>
    public class FtpHelper
    {

        #region 从ftp下载文件列表并，分析文件名称和日期

        /// <summary>
        /// 获取文件列表
        /// </summary>
        public static CommonExecuteResult<List<FtpFileInfo>> FTPGetFileList(string ftpUrl, string ftpUserID = "", string ftpPassword = "")
        {
            var res = new CommonExecuteResult<List<FtpFileInfo>>();
            res.Content = new List<FtpFileInfo>();
            FtpWebRequest request = null;
            WebResponse response = null;
            StreamReader reader = null;
            try
            {
                request = (FtpWebRequest)WebRequest.Create(new Uri(ftpUrl));
                request.UseBinary = true;
                request.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                response = request.GetResponse();

                reader = new StreamReader(response.GetResponseStream());
                string line = reader.ReadLine();
                while (line != null)
                {
                    FtpFileInfo f = ToFileInfo(line);
                    if (f != null)
                    {
                        res.Content.Add(f);
                    }
                    line = reader.ReadLine();
                }
                res.IsSuccess = true;
                return res;

            }
            catch (Exception ex)
            {
                res.InnerException = ex;
                return res;
            }
            finally
            {
                // Closing in finally releases the response whether parsing finished or threw.
                if (reader != null)
                {
                    reader.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        /// <summary>
        /// 将列表中的一行解析为文件信息
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private static FtpFileInfo ToFileInfo(string line)
        {
            // Fields are counted from the end, so any number of leading fields such as permissions
            // and owner are ignored. A line with fewer than five fields is not taken as a file
            // entry.
            string[] fields = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length < 5)
            {
                return null;
            }
            var fileName = fields[fields.Length - 1];
            var timeOrYear = fields[fields.Length - 2];
            var day = fields[fields.Length - 3];
            var month = fields[fields.Length - 4];
            var sizeText = fields[fields.Length - 5];
            long.TryParse(sizeText, out long size);
            // The year is the current year unless the line shows a year in place of the time. For a line ending "1024 Mar 14 10:30 data.txt",
            // size is 1024, the name is data.txt, and the parsed text is the current year followed
            // by "Mar 14 10:30". Lines whose text does not parse are dropped.
            var yearPrefix = timeOrYear.Contains(":") ? $"{DateTime.Now.Year} " : "";
            if (!DateTime.TryParse($"{yearPrefix}{month} {day} {timeOrYear}", out DateTime time))
            {
                return null;
            }
            return new FtpFileInfo()
            {
                Size = size,
                FileName = fileName,
                Time = time,
            };
        }
        #endregion

        #region 从ftp下载文件到本地
        /// <param name="ftpDownUrl">下载 Ftp服务器文件地址</param>
        /// <param name="saveFileFullName">保存Ftp服务器文件到本地地址文件全名</param>
        /// <param name="ftpUserID">登陆Ftp服务器的账号名</param>
        /// <param name="ftpPassword">登陆Ftp服务器的账号密码</param>
        public static CommonExecuteResult FTPDownloadFile(string ftpDownUrl, string saveFileFullName, string ftpUserID = "", string ftpPassword = "")
        {
            var res = new CommonExecuteResult();
            FileStream lFileStream = null;
            FtpWebRequest ftpRequest = null;
            FtpWebResponse ftpResponse = null;
            Stream stream = null;
            try
            {
                lFileStream = new FileStream(saveFileFullName, FileMode.Create);
                ftpRequest = (FtpWebRequest)WebRequest.Create(new Uri(ftpDownUrl));
                ftpRequest.Method = WebRequestMethods.Ftp.DownloadFile;
                //UseBinary设置为true时，以二进制方式传输数据；UseBinary设置为false时则以ASCII码方式传输数据。
                ftpRequest.UseBinary = true;
                ftpRequest.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                stream = ftpResponse.GetResponseStream();
                int bufferSize = 2048;
                int readCount;
                byte[] buffer = new byte[bufferSize];
                readCount = stream.Read(buffer, 0, bufferSize);
                while (readCount > 0)
                {
                    lFileStream.Write(buffer, 0, readCount);
                    readCount = stream.Read(buffer, 0, bufferSize);
                }
                res.IsSuccess = true;
                lFileStream.Flush();
            }
            catch(Exception ex)
            {
                res.InnerException = ex;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
                if (lFileStream != null)
                {
                    lFileStream.Close();
                }
                if (ftpResponse != null)
                {
                    ftpResponse.Close();
                }
            }
            return res;
        }
        #endregion

        #region 本地文件上传到ftp服务器
        /// <param name="ftpServerIP">ftp连接地址</param>
        /// <param name="filename">上传文件的本地路径(全路径)</param>
        /// <param name="ftpUserID">ftp服务器用户名</param>
        /// <param name="ftpPassword">ftp服务器用户密码</param>
        public static CommonExecuteResult FTPUploadFile(string ftpServerIP, string ftpUserID, string ftpPassword, string filename)
        {
            var res = new CommonExecuteResult();
            FileInfo fileInf = null;
            FileStream fs = null;
            FtpWebRequest ftp = null;
            Stream strm = null;
            try
            {
                fileInf = new FileInfo(filename);
                ftp = (FtpWebRequest)WebRequest.Create(new Uri("ftp://" + ftpServerIP + "/" + fileInf.Name));
                ftp.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                ftp.KeepAlive = false;
                ftp.Method = WebRequestMethods.Ftp.UploadFile;
                ftp.UseBinary = true;
                ftp.ContentLength = fileInf.Length;
                int buffLength = 2048;
                byte[] buff = new byte[buffLength];
                fs = fileInf.OpenRead();
                strm = ftp.GetRequestStream();
                int contentLen = fs.Read(buff, 0, buffLength);
                while (contentLen != 0)
                {
                    strm.Write(buff, 0, contentLen);
                    contentLen = fs.Read(buff, 0, buffLength);
                }
                res.IsSuccess = true;
                return res;
            }
            catch(Exception ex)
            {
                res.IsSuccess = false;
                res.InnerException = ex;
                return res;
            }
            finally
            {
                // The file stream closes before the request stream, and closing the request stream
                // ends the uploaded data.
                if (fs != null)
                {
                    fs.Close();
                }
                if (strm != null)
                {
                    strm.Close();
                }
            }
        }
        #endregion
    }
}
