/*
 * Saves an object as XML to a file and loads it back, using System.Xml.Serialization. SaveToXml
 * does nothing for a blank path or a null object. When no type is given, it uses the object's own
 * type and can rename the root element. LoadFromXml returns null when the file does not exist.
 */
using System;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using QuariLor;
using System.Windows;

namespace AlveTix.OtherModel
{
    public class XmlSerializer
    {
        /// <summary>
        /// 将对象序列化为Xml格式中
        /// </summary>
        /// <param name="sourceObj">对象实例</param>
        /// <param name="type">对象类型</param>
        /// <param name="filePath">文件存放路径</param>
        /// <param name="xmlRootName">Xml文件的根节点名称</param>
        public static void SaveToXml(string filePath, object sourceObj, Type type, string xmlRootName)
        {
            // 参数检验
            if (string.IsNullOrWhiteSpace(filePath) || sourceObj == null) return;

            // 若未传对象Type参数, 从实例中获取
            type = type ?? sourceObj.GetType();

            // 序列化到本地
            using (var writer = new StreamWriter(filePath))
            {
                // A blank root name keeps the type's default root element. Otherwise the given
                // name replaces it. The StreamWriter above overwrites any existing file.
                var xs = string.IsNullOrWhiteSpace(xmlRootName)
                    ? new System.Xml.Serialization.XmlSerializer(type)
                    : new System.Xml.Serialization.XmlSerializer(type, new XmlRootAttribute(xmlRootName));
                xs.Serialize(writer, sourceObj);
              
            }
        }

        /// <summary>
        /// 将Xml文件转换为类对象，文件不存在时返回null
        /// </summary>
        /// <param name="filePath">文件存放路径</param>
        /// <param name="type">对象类型</param>
        /// <returns>类的实例</returns>
        public static object LoadFromXml(string filePath, Type type)
        {
            object result = null;

            // A missing file returns null without throwing.
            if (File.Exists(filePath))
            {
                using (var reader = new StreamReader(filePath))
                using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    // No root name is given here, so only files whose root element matches the
                    // type's own root can be read back.
                    var xs = new System.Xml.Serialization.XmlSerializer(type);
                    result = xs.Deserialize(xmlReader);
                }
            }

            return result;
        }
    }
}
