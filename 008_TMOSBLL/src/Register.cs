/*
 * Instance wrapper whose two Regist overloads forward type-mapping and factory registrations to
 * DIC's static container.
 */
using System;

namespace TMOS_BLL
{
    public class Register
    {
         public void Regist<T, TImpl>() where T : class
              where TImpl : class, T
        {
            DIC.Register<T, TImpl>();
        }
        public void Regist<T>(Func<T> instanceCreator)
             where T : class
        {
            DIC.Register<T>(instanceCreator);
        }
    }
}
