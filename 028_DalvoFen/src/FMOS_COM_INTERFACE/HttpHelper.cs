/*
 * Sends HTTP requests to the server at ServerIp:Port. Each method builds a URL, creates a new
 * HttpTool.WebClient and returns the response text. On any exception, the method raises
 * MsgBroadCastEvent with the exception message and returns null, so callers must treat null as
 * failure. The connection properties are read on every call, so a change takes effect with the
 * next request.
 */
using DalvoFen;
using HttpTool;
using System;
using System.Collections.Generic;

namespace FMOS_COM_INTERFACE
{
    public class HttpHelper
    {
        string serverIp;
        string userName;
        string password;
        string token;
        int port;
        public event Action<string> MsgBroadCastEvent;
        /// <summary>
        /// The null check means an error raised with no subscriber is simply dropped.
        /// </summary>
        private void risMsgBroadCastEvent(string msg)
        {
            if (MsgBroadCastEvent != null)
            {
                MsgBroadCastEvent(msg);
            }
        }


        public string ServerIp
        {
            get { return serverIp; }
            set { serverIp = value; }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public string Token
        {
            get { return token; }
            set { token = value; }
        }

        public int Port
        {
            get { return port; }
            set { port = value; }
        }

       
        


        /// <summary>
        /// Each credential is escaped with Uri.EscapeDataString, and a null counts as empty. For
        /// example, a user name of "a b&amp;c" becomes "a%20b%26c", so the '&amp;' cannot split the
        /// query. ServerIp and Port are inserted as they are.
        /// </summary>
        public string SendMessageToWeb()
        {
            try
            {
                HttpTool.WebClient webClient = new WebClient();
                string url = string.Format("http://{0}:{1}/Machine/Account/Login?UserName={2}&Password={3}&Token={4}", ServerIp, Port, Uri.EscapeDataString(UserName ?? ""), Uri.EscapeDataString(Password ?? ""), Uri.EscapeDataString(Token ?? ""));
                return webClient.OpenReadWithHttps(url, "");
            }
            catch (Exception ex)
            {
                risMsgBroadCastEvent(ex.Message);
                return null;
            }

            
        }
        /// <summary>
        /// The constructor only stores the values, and no request is made until a method is called.
        /// </summary>
        public HttpHelper(string ip, int port, string useName, string password, string token)
        {
            ServerIp = ip;
            Port = port;
            UserName = useName;
            Password = password;
            Token = token;
        }

        public string GetPList()
        {
            try
            {
                HttpTool.WebClient webClient = new WebClient();
                // The paging and filter parameters are all sent with empty values.
                string url = string.Format("http://{0}:{1}/Machine/Project/GetList?iDisplayStart=&iDisplayLength=&State=&IsAlarm=&keyword=", ServerIp, Port);
                return webClient.OpenReadWithHttps(url, "");
            }
            catch (Exception ex)
            {
                risMsgBroadCastEvent(ex.Message);
                return null;
            }
        }

        public string GetJcxmList(string projectId)
        {
            try
            {
                HttpTool.WebClient webClient = new WebClient();
                string url = string.Format("http://{0}:{1}/Machine/ProjectSubject/List?ProjectID={2}", ServerIp, Port, projectId);
                return webClient.OpenReadWithHttps(url, "");
            }
            catch (Exception ex)
            {
                risMsgBroadCastEvent(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// The upload name is the last path segment, so "C:\data\p1.txt" is sent as "p1.txt". The
        /// fileType is always TestPointData.
        /// </summary>
        public string FileUpload(string path)
        {
            try
            {
                HttpTool.WebClient webClient = new WebClient();
                string url = string.Format("http://{0}:{1}/Machine/Upload/UploadFile?fileType=TestPointData", ServerIp, Port);
                return webClient.Upload_Request(url, path, System.IO.Path.GetFileName(path));
            }
            catch (Exception ex)
            {
                risMsgBroadCastEvent(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The parameter order (path, subID, proID) differs from the URL order. Format slot {2}
        /// takes proID for ProjectID and slot {3} takes subID for SubjectID.
        /// </summary>
        public string DataImport(string path,string subID,string proID)
        {
            try
            {
                HttpTool.WebClient webClient = new WebClient();
                string url = string.Format("http://{0}:{1}/Machine/MonitorInfo/AddTemp?ProjectID={2}&SubjectID={3}&testPointDataSourceFile={4}", ServerIp, Port, proID, subID, path);
                return webClient.OpenReadWithHttps(url, "");
            }
            catch (Exception ex)
            {
                risMsgBroadCastEvent(ex.Message);
                return null;
            }
        }
    }
}
