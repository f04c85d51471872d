/*
 * Lets an implementation register its own types into the Register container it is given.
 */
namespace TMOS_BLL
{
    /// <summary>
    /// 动态注册实现类
    /// </summary>
    public interface IDynamicRegist
    {
        void RegistImpl(Register dICContainer);
    }
}
