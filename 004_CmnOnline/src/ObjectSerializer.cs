/*
 * Turns any T into XML bytes and back, building a new XmlSerializer for T on each call. T must be
 * a type XmlSerializer accepts, public with a parameterless constructor.
 */
using System.IO;
using System.Xml.Serialization;

namespace Zenvodor.Common.Common
{
    public class ObjectSerializer<T>
    {
        public static byte[] XmlSerialize(T obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new XmlSerializer(typeof(T)).Serialize(ms, obj);
                return ms.ToArray();
            }
        }

        public static T XmlDeserialize(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(ms);
            }
        }
    }
}
