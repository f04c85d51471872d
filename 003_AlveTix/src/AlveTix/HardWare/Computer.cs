using System;

namespace AlveTix.HardWare
{
    /// <summary>
    /// This computer: its name and the user logged in (ListTotalTasksService reports them with the tasks).
    /// </summary>
    public class Computer
    {
        private static readonly Computer instance = new Computer();

        public static Computer Instance()
        {
            return instance;
        }

        /// <summary>
        /// 计算机名
        /// </summary>
        public string ComputerName => Environment.MachineName;

        /// <summary>
        /// 登录用户名
        /// </summary>
        public string LoginUserName => Environment.UserName;
    }
}
