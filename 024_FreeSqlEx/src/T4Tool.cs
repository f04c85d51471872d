/*
 * Static reflection helpers for FreeSql table classes. They list a table class's property names,
 * find the namespace of the first table class exported from an assembly file, and cut a namespace
 * down to its first segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data.SqlClient;
using AlveTix;
using QuariLor;
using static AlveTix.FileHelper;
using FreeSql;

namespace FreeSqlEx
{
    public class T4Tool
    {
        //获取所有属性名称
        public static string[] GetPropeties(Type cls)
        {
            List<string> list = new List<string>();

            // Inherited attributes are ignored, so a class that is not itself marked with
            // TableAttribute yields an empty array.
            if (cls.IsDefined(typeof(FreeSql.DataAnnotations.TableAttribute), false))
            {
                PropertyInfo[] p = cls.GetProperties();
                foreach (PropertyInfo info in p)
                {
                    list.Add(info.Name);
                }
            }
           

            return list.ToArray();
        }
        //从dll文件获取命名空间
        public static string GetModelNameSpace(string dllFileName)
        {
            if (string.IsNullOrEmpty(dllFileName))
            {
                return null;
            }
            //returns the public types defined in this assembly
            var dll = Assembly.LoadFile(dllFileName);
            // The assembly is loaded from the given path. The first exported type carrying
            // TableAttribute decides the result; if there is none, null is returned.
            var modelTypes = dll.ExportedTypes;
            
            foreach (var tp in modelTypes)
            {
                if (tp.IsDefined(typeof(FreeSql.DataAnnotations.TableAttribute), false))
                {
                    return tp.Namespace;
                }
            }
            return null;
        }
        //获取根命名空间
        public static string GetRootNameSpace(string NameSpace)
        {
            // Keeps the text before the first dot, e.g. "A.B.C" gives "A"; without a dot the input
            // is returned unchanged.
            if (NameSpace.Contains('.'))
                return NameSpace.Substring(0, NameSpace.IndexOf('.'));
            else
                return NameSpace;
        }
    }
}
