using SimpleInjector;
using System;

namespace TMOS_BLL
{
    /// <summary>
    /// Static wrapper around one process-wide SimpleInjector container, shared by every caller.
    /// </summary>
    public class DIC
    {
        private static Container container;
        static DIC()
        {
            container = new Container();
            // A later registration for the same service replaces the earlier one instead of
            // throwing.
            container.Options.AllowOverridingRegistrations = true;
            // The licence check (GetAuthorityBLL): the two dongle readers, the Sentinel HASP one
            // answering GetInstance, and this computer's hardware code.
            container.Register<Model.IGetAuthority, Model.AuthorityTmos.GetAuthorityFromHasp>();
            container.Collection.Register<Model.IGetAuthority>(typeof(Model.AuthorityTmos.GetAuthorityFromHasp), typeof(Model.GetAuthorityFromWupi));
            container.Register<QuataLor.HardWare.IHardWareCodeProvider, QuataLor.HardWare.HardWareCodeProvider>();
            // The ini files MainBLL reads at its start (服务信息.ini).
            container.Register<AlveTix.IINIHelper, AlveTix.INIHelper>();
        }

        /// <summary>
        /// 获取实现类的实列
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T GetInstance<T>() where T: class
        {
            return container.GetInstance<T>();
        }

        /// <summary>
        /// 获取实现类的实列
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T GetInstanceOrNull<T>() where T : class
        {
            // Any resolution failure, including an unregistered type or a failing constructor, is
            // swallowed and becomes null.
            try
            {
                return container.GetInstance<T>();
            }
            catch 
            {
            }
                return null;
        }

        public static void Register<T, TImpl>()
             where T : class
             where TImpl : class, T
        {
            container.Register<T, TImpl>();
        }

        public static void Register<T>(Func<T> instanceCreator)
             where T : class
        {
            container.Register<T>(instanceCreator);
        }

        /// <summary>
        /// 完成注册
        /// </summary>
        public static void FinishRegist()
        {
            // Verify checks every registration can be built and throws on the first that cannot.
            // After the container is first used, further Register calls throw.
            container.Verify();
        }
    }
}
