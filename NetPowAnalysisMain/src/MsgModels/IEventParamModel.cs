/*
 * Marker for every "ep" payload that NetPowAnalysisParamModel.EventParam can hold. A stored
 * message is JSON without its payload class, so StoredEventParamConverter reads such an "ep" back
 * as a StoredEventParam: the payload object as it was written, which is written out unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace NetPowAnalysisMain.MsgModels
{
    public interface IEventParamModel
    {
    }

    /// <summary>
    /// A payload read back from storage; it serializes as the same JSON object it was read from.
    /// </summary>
    internal class StoredEventParam : JObject, IEventParamModel
    {
        public StoredEventParam(JObject other) : base(other)
        {
        }
    }

    /// <summary>
    /// Reads an IEventParamModel as a StoredEventParam; null stays null. Writing is left to the
    /// serializer.
    /// </summary>
    internal class StoredEventParamConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IEventParamModel);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            return new StoredEventParam(JObject.Load(reader));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
