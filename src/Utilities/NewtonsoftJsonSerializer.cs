/*
 * Adapts a Json.NET JsonSerializer to RestSharp's serializer and deserializer interfaces, so
 * request bodies and response content go through the same configured instance. Both directions
 * wrap the shared _serializer in in-memory string readers or writers, so no stream or file is
 * involved.
 */
using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using RestSharp.Deserializers;

using IDeserializer = RestSharp.Deserializers.IDeserializer;
using ISerializer = RestSharp.Serializers.ISerializer;

namespace FENLEVIA.App.Utilities
{
    public class NewtonsoftJsonSerializer : ISerializer, IDeserializer
    {
        private readonly JsonSerializer _serializer;

        public NewtonsoftJsonSerializer()
        {
            ContentType = "application/json";
            // Unknown JSON members are skipped when reading, null properties are left out when
            // writing, and properties holding default values are still written.
            _serializer = new JsonSerializer
            {
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Include
            };

            _serializer.Converters.Add(new IsoDateTimeConverter());
        }

        /// <summary>
        /// The given serializer is used as is, without the ISO date converter the parameterless
        /// constructor adds.
        /// </summary>
        public NewtonsoftJsonSerializer(JsonSerializer serializer)
        {
            ContentType = "application/json";
            _serializer = serializer;
        }

        /// <summary>
        /// Each access builds a new instance rather than returning a shared one.
        /// </summary>
        public static NewtonsoftJsonSerializer Default => new NewtonsoftJsonSerializer();

        public T Deserialize<T>(RestSharp.IRestResponse response)
        {
            using (var reader = new StringReader(response.Content))
            {
                using (var jsonReader = new JsonTextReader(reader))
                {
                    return _serializer.Deserialize<T>(jsonReader);
                }
            }
        }

        public string DateFormat { get; set; }
        public string RootElement { get; set; }
        public string Namespace { get; set; }
        /// <summary>
        /// Always reports JSON and discards assigned values, so the constructors' assignments have
        /// no effect.
        /// </summary>
        public string ContentType { get { return "application/json"; } set { } }

        public string Serialize(object obj)
        {
            using (var stringWriter = new StringWriter())
            {
                using (var jsonTextWriter = new JsonTextWriter(stringWriter))
                {
                    _serializer.Serialize(jsonTextWriter, obj);
                    return stringWriter.ToString();
                }
            }
        }
    }
}
