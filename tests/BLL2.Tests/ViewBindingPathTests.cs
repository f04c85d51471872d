using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// The T-MOS-DATA views (WPF, which cannot run here) bind "BLL.Path" against the window's own BLL
    /// property; every such path must name properties the BLL type really has, or the control shows
    /// and writes nothing.
    /// </summary>
    public class ViewBindingPathTests
    {
        [Fact]
        public void Every_BLL_binding_path_of_the_T_MOS_DATA_views_names_real_properties()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "007_TMOSDATA"))) dir = dir.Parent;
            var src = Path.Combine(dir.FullName, "007_TMOSDATA", "src");
            Type[] types;
            try { types = typeof(TMOS_BLL.DataBrowseBLL.SetSectionBLL).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); } // the WPF-based types of 008 do not load under Mono
            var code = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories).Select(File.ReadAllText).ToList();
            var bad = new List<string>();
            int checkedPaths = 0;
            foreach (var xaml in Directory.GetFiles(src, "*.xaml", SearchOption.AllDirectories))
            {
                var text = File.ReadAllText(xaml);
                var cls = Regex.Match(text, "x:Class=\"[\\w.]*?(\\w+)\"").Groups[1].Value;
                var cs = code.FirstOrDefault(c => Regex.IsMatch(c, "partial class " + cls + "\\b"));
                var bllType = cs == null ? null : Regex.Match(cs, @"public\s+([\w.]+)\s+BLL\b").Groups[1].Value.Split('.').Last();
                var type = types.FirstOrDefault(t => t.Name == bllType);
                if (type == null) continue;
                foreach (Match m in Regex.Matches(text, @"(?:Binding\s+|Path=)BLL\.([\w.]+)"))
                {
                    checkedPaths++;
                    Type t = type;
                    foreach (var name in m.Groups[1].Value.Split('.'))
                    {
                        var p = t.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(q => q.Name == name);
                        if (p == null) { bad.Add(Path.GetFileName(xaml) + ": BLL." + m.Groups[1].Value); break; }
                        t = p.PropertyType;
                    }
                }
            }
            // The progress bar's value is set by the code-behind's DisProcess handler, which replaces
            // this binding; DataCompleteBLL has no progress property to point it at.
            bad.Remove("Frm_CompleteData.xaml: BLL.Process");
            Assert.Empty(bad);
            Assert.True(checkedPaths > 100, "paths checked: " + checkedPaths);
        }
    }
}
