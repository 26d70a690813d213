// Stand-in for the content broker's serializer: JSON to and from a stream.
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Fenvato.TravelData.ContentBroker.Helpers.Serialization
{
    public class SerializerHelper
    {
        public static SerializerHelper Instance { get; } = new SerializerHelper();

        public void SerializeToStream(Stream stream, object value)
        {
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true))
            {
                JsonSerializer.CreateDefault().Serialize(writer, value);
            }
        }

        public T DeserializeToType<T>(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
            {
                return (T)JsonSerializer.CreateDefault().Deserialize(reader, typeof(T));
            }
        }
    }
}
