/*
 * Converts objects to bytes and back, using either BinaryFormatter or XmlSerializer. Each
 * serializer writes to a MemoryStream, rewinds it and copies it into an array of exactly the
 * stream's length, and each deserializer reads from a stream built over the given buffer.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Xml.Serialization;

namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// 顺序化扩展函数
    /// </summary>
    public static class Serializer
    {
        public static byte[] StandardSerializeMethod(object obj)
        {
            MemoryStream stream = new MemoryStream();
            BinaryFormatter Formater = new BinaryFormatter();
            Formater.Serialize(stream, obj);
            // Rewinding is needed because writing leaves the position at the end, where Read would
            // copy nothing.
            stream.Position = 0;
            byte[] resultBytes = new byte[stream.Length];
            stream.Read(resultBytes, 0, resultBytes.Length);//把MemoryStream写入byte[]
            stream.Close();
            return resultBytes;
        }
        public static object StandardDeSerializeMethod(byte[] buffer)
        {

            System.IO.MemoryStream stream = new System.IO.MemoryStream(buffer);
            stream.Position = 0;
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter Formater
                = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            object obj = Formater.Deserialize(stream);
            stream.Close();
            return obj;
        }




        public static byte[] StandardXmlSerializeMethod(object obj)
        {
            MemoryStream stream = new MemoryStream();
            // The serializer is built from the runtime type of obj, so a null obj throws here.
            XmlSerializer Formater = new XmlSerializer(obj.GetType());
            Formater.Serialize(stream, obj);
            stream.Position = 0;
            byte[] resultBytes = new byte[stream.Length];
            stream.Read(resultBytes, 0, resultBytes.Length);//把MemoryStream写入byte[]
            stream.Close();
            return resultBytes;
        }
        public static object StandardXmlDeSerializeMethod<T>(byte[] buffer)
        {
            // The serializer is built from T and not from the data, so T must match the type that
            // produced the bytes or Deserialize fails.
            XmlSerializer Formater = new XmlSerializer(typeof(T));
            MemoryStream stream = new MemoryStream(buffer);
            stream.Position = 0;
            object obj = Formater.Deserialize(stream);
            stream.Close();
            return obj;
        }
    }
}
