/*
 * Shared base for HTTP SMS gateway senders: it holds the account id, password, extra parameters
 * and the current message, and fetches a URL's response body as text. Derived senders set
 * TargetTel and Msg, build a request URL, interpret what GetHtmlFromUrl returns, and record the
 * outcome in ExcuteResult.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace AlveTix.GalrerenSMS
{
    public class BaseAPISMSSender
    {
        public string Parmeters { get; set; }
        private string excuteResult;
        /// <summary>
        /// Callers can read it; only derived senders set it, and GetHtmlFromUrl sets it when a
        /// request fails.
        /// </summary>
        public string ExcuteResult
        {
            get
            {
                return excuteResult;
            }

            protected set
            {
                excuteResult = value;
            }
        }

        private string uid;
        public string Uid
        {
            get
            {
                return uid;
            }

            set
            {
                uid = value;
            }
        }

        private string passWord;
        public string PassWord
        {
            get
            {
                return passWord;
            }

            set
            {
                passWord = value;
            }
        }

        private string targetTel;
        protected string TargetTel
        {
            get
            {
                return targetTel;
            }

            set
            {
                targetTel = value;
            }
        }

        private string msg;
        protected string Msg
        {
            get
            {
                return msg;
            }

            set
            {
                msg = value;
            }
        }



        /// <summary>
        /// Returns null for a null or blank URL without touching ExcuteResult. Otherwise it
        /// performs a GET and reads the whole body as UTF-8; any exception gives null and leaves
        /// its message in ExcuteResult.
        /// </summary>
        protected string GetHtmlFromUrl(string url)
        {
            string srcString = null;
            if (url == null || url.Trim() == "")
            {
                return srcString;
            }

            string str = url.Trim();
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(str);
                httpWebRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)";
                httpWebRequest.Method = "GET";
                // 30 * 60000 ms = 1,800,000 ms, a 30-minute timeout.
                httpWebRequest.Timeout = 30 * 60000;
                WebResponse response = httpWebRequest.GetResponse();
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                srcString = reader.ReadToEnd();
            }
            catch (Exception ex)
            {
                this.ExcuteResult = ex.Message;
                srcString = null;
            }

            return srcString;
        }
    }
}
