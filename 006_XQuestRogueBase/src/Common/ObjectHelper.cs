using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Zenvodor.XQuestRogueBase.Common
{
    /// <summary>
    /// JSON (de)serialization and deep copies of the game objects (slots, levels, achievements).
    /// The concrete type of polymorphic members (a LevelCharacter that is a Hero or an Enemy) is kept.
    /// </summary>
    public class ObjectHelper<T>
    {
        /// <summary>
        /// Auto writes $type only where the runtime type differs from the declared one, so renaming
        /// or moving such classes breaks reading saved data. Replace stops collections created in
        /// constructors from being appended to. Reference loops are dropped silently.
        /// </summary>
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ContractResolver = new RuntimeMembersResolver()
        };

        public static byte[] JSonSerialize(T obj)
        {
            // Passing typeof(T) makes T the declared root, so $type is written at the root only
            // when obj is a subtype.
            string json = JsonConvert.SerializeObject(obj, typeof(T), settings);
            return Encoding.UTF8.GetBytes(json);
        }

        public static T JSonDeserialize(byte[] data)
        {
            // Null or empty data gives default(T), which is null for reference types.
            if (data == null || data.Length == 0)
            {
                return default(T);
            }
            string json = Encoding.UTF8.GetString(data);
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        public static T Clone(T obj)
        {
            if (obj == null)
            {
                return default(T);
            }
            // A deep copy through JSON: ignored members come back at their defaults, and cut
            // reference loops come back null.
            return JSonDeserialize(JSonSerialize(obj));
        }
    }

    /// <summary>
    /// Leaves out the runtime members marked [XmlIgnore] as well as those marked [JsonIgnore].
    /// </summary>
    internal class RuntimeMembersResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            if (member.GetCustomAttribute<XmlIgnoreAttribute>() != null)
            {
                property.Ignored = true;
            }
            return property;
        }
    }
}
