/*
 * Compiles small plug-in assemblies at run time with CSharpCodeProvider into fresh folders under
 * the base directory, then checks PlugInTool's discovery against them. Each folder holds one
 * compiled dll with a Greeter class and a class without the interface, plus a file that only looks
 * like a dll. The tests check found instances, descriptions, filtering by the file-name pattern
 * and listing by attribute.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.IO;
using System.Linq;
using AlveTix.OtherModel;
using Microsoft.CSharp;
using Xunit;

namespace AlveTix.Tests
{
    public class PlugInTests
    {
        /// <summary>Compiles a plug-in dll into a fresh folder (returned relative to the base directory); its Greeter implements the named interface.</summary>
        private static string MakePlugInFolder(string dllName, string interfaceName, string moreClasses = "")
        {
            // a folder under the program's own, named relative to it as the program names its plug-in folder
            string relative = "plugins-" + Guid.NewGuid().ToString("N");
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relative);
            Directory.CreateDirectory(dir);
            string source = @"
using System.ComponentModel;
namespace SamplePlugIn
{
    [Description(""hello plug-in"")]
    public class Greeter : AlveTix.Tests." + interfaceName + @"
    {
        public string Greet(string name) { return ""hello "" + name; }
    }
    public class NotAPlugIn { }
" + moreClasses + @"
}";
            var options = new CompilerParameters
            {
                OutputAssembly = Path.Combine(dir, dllName),
                GenerateInMemory = false
            };
            options.ReferencedAssemblies.Add("System.dll");
            // Referencing the test assembly lets Greeter implement an interface declared in this
            // file.
            options.ReferencedAssemblies.Add(typeof(IGreeterPlugIn).Assembly.Location);
            using (var provider = new CSharpCodeProvider())
            {
                var result = provider.CompileAssemblyFromSource(options, source);
                // On a compile error, the failure message lists every compiler error.
                Assert.False(result.Errors.HasErrors, string.Join("\n", result.Errors.Cast<CompilerError>()));
            }
            // a file that is not an assembly but matches the pattern is skipped
            File.WriteAllText(Path.Combine(dir, "FBroken.dll"), "not an assembly");
            return relative;
        }

        [Fact]
        public void InstancesAreFoundInDllsMatchingThePattern()
        {
            string dir = MakePlugInFolder("FGreeter.dll", nameof(IGreeterPlugIn));

            // Only Greeter implements the interface, so NotAPlugIn in the same dll yields no
            // instance.
            var greeters = PlugInTool.GetInstances<IGreeterPlugIn>(dir, "^F");

            var greeter = Assert.Single(greeters);
            Assert.Equal("hello world", greeter.Greet("world"));
            Assert.Empty(PlugInTool.GetInstances<INeverImplemented>(dir, "^F"));
        }

        [Fact]
        public void DescriptionsAreReadFromTheImplementingClass()
        {
            string dir = MakePlugInFolder("FDescribed.dll", nameof(IDescribedGreeter));
            var descriptions = PlugInTool.GetDescriptions<IDescribedGreeter, DescriptionAttribute>(dir, "^F");
            Assert.Equal("hello plug-in", Assert.Single(descriptions).Description);
        }

        [Fact]
        public void DllsNotMatchingThePatternAreSkipped()
        {
            string dir = MakePlugInFolder("XSkipped.dll", nameof(ISkippedGreeter));
            // XSkipped.dll does not match "^F", so nothing is found even though its Greeter
            // implements the interface.
            Assert.Empty(PlugInTool.GetInstances<ISkippedGreeter>(dir, "^F"));
        }

        [Fact]
        public void ClassesWithEqualAttributesAreAllListed()
        {
            string dir = MakePlugInFolder("FTwins.dll", nameof(IGreeterPlugIn), @"[Description(""hello plug-in"")] public class Welcomer { }");
            // this method appends the folder to the base directory as text; the test host's has no trailing separator
            var found = PlugInTool.ListClassiesWithAttribute<DescriptionAttribute>(Path.DirectorySeparatorChar + dir);
            // Greeter and Welcomer carry equal Description values and both appear, while
            // NotAPlugIn has none. The names are sorted so the listing's order does not matter.
            Assert.Equal(new[] { "Greeter", "Welcomer" }, found.Values.Select(t => t.Name).OrderBy(t => t));
        }
    }

    /// <summary>
    /// Each test's dll implements its own interface, all with the same method, so a Greeter
    /// compiled for one test implements none of the other tests' interfaces.
    /// </summary>
    public interface IGreeterPlugIn
    {
        string Greet(string name);
    }

    public interface IDescribedGreeter
    {
        string Greet(string name);
    }

    public interface ISkippedGreeter
    {
        string Greet(string name);
    }

    public interface INeverImplemented
    {
    }
}
