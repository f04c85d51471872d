/*
 * Splits reflector access in two: a read-only provider that looks up by id and lists a project's
 * reflectors, and a controller that adds AddOrGet against a named database.
 */
using System.Collections.Generic;
using QuariLor;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    /// <summary>
    /// 反射器提供量
    /// </summary>
    public interface IReflectorProvider
    {
        CommonExecuteResult<TMOSReflectorDefine> GetReflector(long id);

        /// <summary>
        /// 提供项目使用的所有反射器
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        List<TMOSReflectorDefine> ProvideReflectors(TMOSProject project);
    }

    /// <summary>
    /// 负责反射器的增删改查
    /// </summary>
    public interface IReflectorController : IReflectorProvider
    {
        /// <summary>
        /// The definition comes back wrapped in a result, so callers should read it from the result
        /// and not rely on their argument.
        /// </summary>
        CommonExecuteResult<TMOSReflectorDefine> AddOrGet(string db, TMOSReflectorDefine reflectorDefine);
   
    }
}
