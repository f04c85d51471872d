using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace AlveTix.OtherModel
{
    /// <summary>
    /// 插件命名规则：检测插件时需以“^F”开头，用户可以自行修改
    /// </summary>
    public static class PlugInTool
    {
        /// <summary>
        /// 从插件目录中筛选符合条件的dll或exe类，筛选条件为继承I的类
        /// </summary>
        /// <typeparam name="I"></typeparam>
        /// <param name="plugInDllDir"></param>
        /// <param name="nameParrents">筛选符合命名规则的插件</param>
        /// <returns></returns>
        public static List<D> GetDescriptions<I, D>(string plugInDllDir, params string[] nameParrents) where D : DescriptionAttribute
        {
            List<D> descriptions;
            lock (InterfaceClasses)
            {
                // Types may have been cached by any scanning method here. A type cached by
                // LoadInterfaceImpl may lack D, and it is then left out of this list.
                if (InterfaceClasses.ContainsKey(typeof(I)))
                    return InterfaceClasses[typeof(I)].Select(t => t.GetDescription<D>()).Where(d => d != null).ToList();

                descriptions = new List<D>();
                // EndsWith here is case-sensitive, so a file named "X.DLL" is skipped. If the
                // folder is missing, GetFiles throws before any cache entry is made.
                var files = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, plugInDllDir), "*.*")
                    .Where(t => t.EndsWith(".dll") || t.EndsWith(".exe"));
                if (!InterfaceClasses.ContainsKey(typeof(I)))
                    InterfaceClasses.Add(typeof(I), new List<Type>(10));
            foreach (var file in files)
            {
                string filename = Path.GetFileName(file);
                bool matched = false;
                // A file is kept if any pattern matches anywhere in its name, for example
                // "FooPlugin.dll" with "^F". With no patterns given, no file is kept.
                foreach (var pattern in nameParrents)
                {
                    if (Regex.IsMatch(filename, pattern))
                    {
                        matched = true;
                        break;
                    }
                }
                if (!matched)
                    continue;
                // With one string argument, this call resolves to the per-file overload, because a
                // normal-form match is preferred over a params expansion.
                descriptions.AddRange(GetDescriptions<I, D>(file));
            }
            return descriptions;
            }
        }

        /// <summary>
        /// 动态加载的常用方法，反射获取DescriptionAttribute类
        /// 适用于动态集合栏
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static D GetDescription<D>(this Type type) where D : DescriptionAttribute
        {
            // Null when the type has no D. If more than one D is found, the lookup throws
            // AmbiguousMatchException.
            return type.GetCustomAttribute<D>();
        }

        /// <summary>
        /// The types of a plug-in file. Where some types cannot be loaded (under Mono, types
        /// deriving from WPF classes, whose assemblies Mono lacks), the types that did load are
        /// kept, so the file is not skipped; where all load (Windows) this is GetTypes itself.
        /// </summary>
        private static Type[] LoadTypes(string file)
        {
            try
            {
                // Other load errors, such as BadImageFormatException for a native DLL, are not
                // caught here and reach the callers, which skip the file.
                return Assembly.LoadFrom(file).GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null).ToArray();
            }
        }

        /// <summary>
        /// Maps an interface type to the concrete types found for it. It lives for the whole
        /// process, entries are never removed, and it also serves as the lock object.
        /// </summary>
        private static Dictionary<Type, List<Type>> InterfaceClasses = new Dictionary<Type, List<Type>>();

        /// <summary>
        /// 从给定路径即插件方式中筛选符合条件的dll或exe类，筛选条件为继承I的类
        /// </summary>
        /// <typeparam name="I"></typeparam>
        /// <param name="file"></param>
        /// <returns></returns>
        public static List<D> GetDescriptions<I, D>(string file) where D : DescriptionAttribute
        {
            Type[] tys = null;
            var descriptions = new List<D>();
            try
            {
                // A file that cannot be loaded, such as a native DLL, is skipped; types that cannot
                // be resolved are left out (LoadTypes).
                tys = LoadTypes(file);
            }
            catch
            {
                return descriptions;
            }
            foreach (var ty in tys)
            {
                if (ty.IsAbstract)
                    continue;
                // GetInterfaces includes interfaces inherited through base classes, so a subclass
                // of an implementer also qualifies. The match is by Type identity.
                var intfTys = ty.GetInterfaces().ToList();
                if (!intfTys.Contains(typeof(I)))
                    continue;
                try
                {
                    // With inherit false, D must be declared on the class itself. Types without D
                    // are neither returned nor cached by this method, and a failure for one type
                    // just skips it.
                    if (ty.IsDefined(typeof(D), false))  //存在DescriptionAttribute属性并实现了I
                    {
                        //实现I接口并存在DescriptionAttribute属性的类
                        descriptions.Add(ty.GetCustomAttribute<D>(false));

                        lock (InterfaceClasses)
                        {
                            if (!InterfaceClasses[typeof(I)].Contains(ty))
                                InterfaceClasses[typeof(I)].Add(ty);
                        }
                    }

                }
                catch { }
            }
            return descriptions;
        }

        /// <summary>
        /// 从插件目录中筛选符合条件的dll或exe类，筛选条件为继承I的类
        /// </summary>
        /// <typeparam name="I"></typeparam>
        /// <param name="plugInDllDir"></param>
        /// <param name="nameParrents">筛选符合命名规则的插件</param>
        /// <returns></returns>
        public static List<I> GetInstances<I>(string plugInDllDir, params string[] nameParrents)
        {
            List<I> ls;
            lock (InterfaceClasses)
            {
                if (InterfaceClasses.ContainsKey(typeof(I)))
                    return InterfaceClasses[typeof(I)].Where(c => c.GetConstructor(Type.EmptyTypes) != null).Select(c => (I)Activator.CreateInstance(c)).ToList();

                ls = new List<I>();
                var files = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, plugInDllDir), "*.*")
                    .Where(t => t.EndsWith(".dll") || t.EndsWith(".exe"));
                if (!InterfaceClasses.ContainsKey(typeof(I)))
                    InterfaceClasses.Add(typeof(I), new List<Type>(10));
            foreach (var file in files)
            {
                string filename = Path.GetFileName(file);
                bool matched = false;
                foreach (var pattern in nameParrents)
                {
                    if (Regex.IsMatch(filename, pattern))
                    {
                        matched = true;
                        break;
                    }
                }
                if (!matched)
                    continue;
                // Types whose construction fails are neither returned nor cached.
                ls.AddRange(GetInterfaceInstances<I>(file));
            }

            return ls;
            }
        }

        public static void LoadInterfaceImpl<I>(string plugInDllDir, params string[] nameParrents)
        {
            var plugInDirOrAssbDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, plugInDllDir);
            // Unlike the other directory scans, a missing plug-in folder falls back to the base
            // directory itself instead of throwing.
            if (!Directory.Exists(plugInDirOrAssbDir))
                plugInDirOrAssbDir = AppDomain.CurrentDomain.BaseDirectory;
            var files = Directory.GetFiles(plugInDirOrAssbDir, "*.*")
                .Where(t => t.EndsWith(".dll") || t.EndsWith(".exe"));

            lock (InterfaceClasses)
            {
                if (InterfaceClasses.ContainsKey(typeof(I)))
                    return;

                if (!InterfaceClasses.ContainsKey(typeof(I)))
                    InterfaceClasses.Add(typeof(I), new List<Type>(10));
            foreach (var file in files)
            {
                string filename = Path.GetFileName(file);
                bool matched = false;
                foreach (var pattern in nameParrents)
                {
                    if (Regex.IsMatch(filename, pattern))
                    {
                        matched = true;
                        break;
                    }
                }
                if (!matched)
                    continue;
                Type[] tys = null;
                try
                {
                    tys = LoadTypes(file);
                }
                catch
                {
                    continue;
                }
                // Every non-abstract implementer is cached, whatever attributes it has.
                foreach (var ty in tys)
                {
                    if (ty.IsAbstract)
                        continue;
                    var intfTys = ty.GetInterfaces().ToList();
                    if (!intfTys.Contains(typeof(I)))
                        continue;
                    lock (InterfaceClasses)
                    {
                        if (!InterfaceClasses[typeof(I)].Contains(ty))
                            InterfaceClasses[typeof(I)].Add(ty);
                    }
                }
            }
            }
        }

        /// <summary>
        /// 从给定路径即插件方式中筛选符合条件的dll或exe类，筛选条件为继承I的类
        /// </summary>
        /// <typeparam name="I"></typeparam>
        /// <param name="file"></param>
        /// <returns></returns>
        public static List<I> GetInterfaceInstances<I>(string file)
        {
            Type[] tys = null;
            var instances = new List<I>();
            try
            {
                tys = LoadTypes(file);
            }
            catch
            {
                return instances;
            }
            foreach (var ty in tys)
            {
                if (ty.IsAbstract)
                    continue;
                var intfTys = ty.GetInterfaces().ToList();
                if (!intfTys.Contains(typeof(I)))
                    continue;
                try
                {
                    // CreateInstance needs a public parameterless constructor. Types that lack
                    // one, or whose constructor throws, are skipped and not cached.
                    var ins = (I)Activator.CreateInstance(ty);
                    instances.Add(ins);
                    lock (InterfaceClasses)
                    {
                        if (!InterfaceClasses[typeof(I)].Contains(ty))
                            InterfaceClasses[typeof(I)].Add(ty);
                    }
                }
                catch { }
            }
            return instances;
        }

        /// <summary>
        /// 列出插件目录下特定标记的类,
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="plugInDllDir">插件目录</param>
        /// <param name="selectfunc">筛选器,输入插件类型，输出是否要该插件</param>
        /// <param name="nameParrent">筛选符合命名规则的插件</param>
        /// <returns></returns>
        public static Dictionary<T, Type> ListClassiesWithAttribute<T>(string plugInDllDir = "dll", Func<Type, bool> selectfunc = null, string nameParrent = "^F") where T : Attribute
        {
            // The reference comparer lets equal attribute values from different classes coexist as
            // separate keys.
            Dictionary<T, Type> attributedTypes = new Dictionary<T, Type>(new ReferenceComparer<T>());
            // Plain concatenation, so plugInDllDir is appended straight onto the base directory
            // path. Only .dll files are searched, and a single name pattern is used.
            string[] files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + plugInDllDir, "*.dll");
            foreach (var f in files)
            {
                string filename = Path.GetFileName(f);
                if (!Regex.IsMatch(filename, nameParrent))
                    continue;
                Type[] tys = null;
                try
                {
                    tys = LoadTypes(f);
                }
                catch
                {
                    continue;
                }
                foreach (var ty in tys)
                {
                    // Only attributes declared on the type itself are checked.
                    var atts = ty.GetCustomAttributes(false);
                    foreach (var att in atts)
                    {
                        // An exact type match: attributes whose class derives from T are not
                        // picked up.
                        if (att.GetType() == typeof(T))
                        {
                            if (selectfunc == null || (selectfunc != null && selectfunc(ty)))
                            {
                                // Keys are compared by reference (attribute equality compares field
                                // values), so two classes carrying equal T attributes are both listed.
                                attributedTypes.Add((T)att, ty);
                            }
                        }
                    }
                }
            }
            return attributedTypes;
        }

        /// <summary>
        /// Compares keys by reference, so equal attributes of different classes stay separate keys.
        /// </summary>
        private class ReferenceComparer<T> : IEqualityComparer<T> where T : class
        {
            public bool Equals(T x, T y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(T obj)
            {
                // An identity hash that ignores any GetHashCode override, which keeps it
                // consistent with the ReferenceEquals check above.
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
