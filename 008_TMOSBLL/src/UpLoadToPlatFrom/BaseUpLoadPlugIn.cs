/*
 * UpLoadDataCollection adds an optional list of team member IDs to the data handed to an upload.
 * BaseUpLoadPlugIn<T> wraps one platform operator of type T, created with its parameterless
 * constructor, and exposes the operator's address and login as its own properties. Because these
 * properties read and write the operator directly, the plug-in and the operator never hold
 * separate copies of them.
 */
using QuariLor;
using AlveTix;
using System.Collections.Generic;
using TMOS_BLL.Model;
using AlveTix.GalrerenComunication;
using TMOS_BLL.OperationBLL;

namespace TMOS_BLL.UpLoadToPlatFrom
{
    /// <summary>
    /// 将数据上传到平台
    /// </summary>
    public class UpLoadDataCollection : DataCollection
    {
        /// <summary>
        /// 要上传的项目成员，此刻只是一个ID，在上传前需要将其转换为成员代号
        /// <para>若为空，则表示所有的成员都上传</para>
        /// </summary>
        public List<long> TeamMembers { get; set; }
    }

    public abstract class BaseUpLoadPlugIn<T> where T : BaseUpLoadPlatFormOperator, IUpLoadToPlatform, new()
    {
        /// <summary>
        /// 插件的名字，继承类必须给定它
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// 对其进行操作的BLL
        /// </summary>
        protected T upLoadToPlatBLL = new T();

        /// <summary>
        /// 构造方法
        /// </summary>
        public BaseUpLoadPlugIn()
        {
            // The field initializer has already created the operator at this point. Its platform
            // name becomes the plug-in name, and its default address and port are written back
            // into the operator through the Server and Port setters.
            Name = upLoadToPlatBLL.PlatformName;
            Server = upLoadToPlatBLL.DefaultIp;
            Port = upLoadToPlatBLL.DefaultPort;
        }

        #region 网络属性
        /// <summary>
        /// 平台URL的IP或名称
        /// </summary>
        public string Server { get => upLoadToPlatBLL.Server; set => upLoadToPlatBLL.Server = value; }
        /// <summary>
        /// 平台URL的端口
        /// </summary>
        public int Port { get => upLoadToPlatBLL.Port; set => upLoadToPlatBLL.Port = value; }
        /// <summary>
        /// 用户名属性
        /// </summary>
        public string UserName { get => upLoadToPlatBLL.UserName; set => upLoadToPlatBLL.UserName = value; }
        /// <summary>
        /// 密码属性
        /// </summary>
        public string PassWord { get => upLoadToPlatBLL.PassWord; set => upLoadToPlatBLL.PassWord = value; }

        /// <summary>
        /// Unlike the network settings, this flag lives only in the plug-in and is not passed to
        /// the operator; it starts as true.
        /// </summary>
        private bool remenber = true;
        /// <summary>
        /// 是否记住参数
        /// </summary>
        public bool Remenber { get => remenber; set => remenber = value; }
        #endregion
    }
}
