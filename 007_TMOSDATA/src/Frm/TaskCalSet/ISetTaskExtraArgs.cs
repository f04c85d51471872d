
namespace TMOS_DATA.Frm.TaskCalSet
{
    public interface ISetTaskExtraArgs
    {

        /// <summary>
        /// 所使用的的平差类名（一般为全称）
        /// </summary>
        string AjustorClassName { get; }


        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="base64Str"></param>
        void Initial( string base64Str);
        
        /// <summary>
        /// Returns the extra arguments as a base64 string, the same form Initial accepts.
        /// </summary>
        string GetBase64Str();
          
    }
}
