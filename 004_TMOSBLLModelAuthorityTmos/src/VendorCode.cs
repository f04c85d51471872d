/*
 * Holds the vendor code passed to every HASP login and info query.
 */
namespace TMOS_BLL.Model.AuthorityTmos
{
    /// <summary>
    /// 没有VendorCode工具的机器无法烧入授权
    /// </summary>
    public class VendorCode
    {
        private const string vendorCodeString = @"YOUR_HASP_VENDOR_CODE";

        public static string Code { get { return vendorCodeString; } }
    }
}
