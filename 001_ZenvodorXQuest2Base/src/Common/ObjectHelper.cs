/*
 * Wraps ObjectSerializer and Json.NET: XML round trips give deep copies of saved objects, and JSON
 * is read from a stream.
 */
using System.IO;
using Newtonsoft.Json;
using Zenvodor.Common.Common;

namespace Zenvodor.XQuest2Base.Common
{
    /// <summary>
    /// Serializes, deserializes and clones the game objects (XML for saves, JSON for the quest files)
    /// </summary>
    public class ObjectHelper<T>
    {
        public static byte[] XmlSerialize(T obj)
        {
            return ObjectSerializer<T>.XmlSerialize(obj);
        }

        public static T XmlDeserialize(byte[] data)
        {
            // Null or empty data yields default(T), which is null for classes, instead of a parse
            // error.
            if (data == null || data.Length == 0)
            {
                return default(T);
            }

            return ObjectSerializer<T>.XmlDeserialize(data);
        }

        public static T XmlClone(T obj)
        {
            if (obj == null)
            {
                return default(T);
            }

            // Serializing and then reading back produces an independent copy; only members that
            // the XML serializer writes survive the copy.
            return XmlDeserialize(XmlSerialize(obj));
        }

        public static T JSonDeserialize(Stream stream)
        {
            // Disposing the StreamReader also closes the caller's stream.
            using (var reader = new StreamReader(stream))
            using (var jsonReader = new JsonTextReader(reader))
            {
                return JsonSerializer.CreateDefault().Deserialize<T>(jsonReader);
            }
        }
    }
}
