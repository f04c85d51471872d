/*
 * Turns an adjustor class name into an IAdjust instance. It searches the calculation descriptions
 * for a matching type, creates it by reflection and wraps it in a CommonExecuteResult, or returns
 * an error result when no type matches.
 */
using QuariLor;
using System;
using System.Linq;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public class AdjustorFactory
    {
        /// <summary>
        /// 根据类名转成一个对象
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public static CommonExecuteResult<IAdjust> GetAdjustor(string className,string extralArgsBase64Str)
        {
            var descriptions = TaskExtend.GetCalDescripitons();
            // Only the short type Name is compared, not the namespace, and the first matching
            // description wins.
            var result = descriptions.FirstOrDefault(t => t.AjdustorClass.Name == className);
            if (result != null)
            {
                return new CommonExecuteResult<IAdjust>((IAdjust)Activator.CreateInstance(result.AjdustorClass));
            }
            return new CommonExecuteResult<IAdjust>(new Exception(FormatHelper.GetWord("There_is_no_corresponding_adjustment_method")));
        }
    }
}
