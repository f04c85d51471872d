/*
 * The static constructor builds, once, a map from each PrismSearchAction member that carries a
 * DescriptionAttribute to its description text. Lookups use this map and return an empty string
 * for actions without a description.
 */
using System.Collections.Generic;
using System.Reflection;

namespace TsControlor
{
    public static class SearchStateDecription
    {
        static SearchStateDecription()
        {
            Descriptions = new Dictionary<PrismSearchAction, string>();
            var t = typeof(PrismSearchAction);
            var fis = t.GetFields();

            foreach (var fi in fis)
            {

                if (fi.IsDefined(typeof(System.ComponentModel.DescriptionAttribute), true))
                {
                    var ff = (System.ComponentModel.DescriptionAttribute)fi.GetCustomAttribute(typeof(System.ComponentModel.DescriptionAttribute), true);
                    // GetRawConstantValue yields the member's underlying value, which unboxes to
                    // the enum; two described members sharing a value would make Add throw and
                    // fail the type initializer.
                    var key = (PrismSearchAction)fi.GetRawConstantValue();
                    Descriptions.Add(key, ff.Description);

                }
            }

        }

        private static Dictionary<PrismSearchAction, string> Descriptions { get; }
        public static string GetDescription(PrismSearchAction execute)
        {
            if (Descriptions.ContainsKey(execute))
            {
                return Descriptions[execute];
            }
            return string.Empty;
        }
    }
}
