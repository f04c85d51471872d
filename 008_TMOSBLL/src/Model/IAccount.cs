using System.Collections.Generic;
using QuariLor;
using System.Windows;

namespace TMOS_BLL.Model
{
    /// <summary>
    /// Holds the login name and password of one user.
    /// </summary>
    public interface IAccount
    {
        /// <summary>
        /// 用户名
        /// </summary>
        string UseName { set; get; }

        /// <summary>
        /// 密码
        /// </summary>
        string Password { set; get; }
    }

    /// <summary>
    /// 有的时候，需要登录，有的时候不需要登录
    /// </summary>
    public interface IAccountPermissionManager
    {
        /// <summary>
        /// 返回是否已经登录，如果没有登录，则一些需要登录才能执行的功能就无法执行
        /// </summary>
        /// <returns></returns>
        bool IsNeedLogin();
          
        /// <summary>
        /// 返回一个可用于登陆的窗体
        /// </summary>
        /// <returns></returns>
        object GetLoginWindows();

        /// <summary>
        /// 检验参数是否正确，通过权限核查
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        CommonExecuteResult Login(IAccount account);

        /// <summary>
        /// The account that is currently logged in.
        /// </summary>
        IAccount CurrentAccount { get; set; }

        /// <summary>
        /// 创建用户
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        CommonExecuteResult CreateUser(IAccount account);

        /// <summary>
        /// 删除用户
        /// </summary>
        CommonExecuteResult DeleteUser(IAccount account);

        /// <summary>
        /// 与否属于管理员
        /// </summary>
        bool IsAdmin(IAccount account);

        /// <summary>
        /// 返回当前账户
        /// </summary>
        /// <returns></returns>
        CommonExecuteResult<List<IAccount>> ListUsers();
    }
}
