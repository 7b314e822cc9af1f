/*
 * Json.NET converter that lets a List<T> property read either a JSON array or a single object. An
 * array deserialises as is, a lone object becomes a one-item list, and JSON null gives null. Any
 * other token, such as a string or number, throws JsonSerializationException. CanWrite is false,
 * so Json.NET writes the list itself and never calls WriteJson.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Qualavo.GuardTours.Contract.JsonConverters;

public class SingleOrArrayConverter<T> : JsonConverter
{
    public override bool CanWrite => false;
    public override bool CanRead => true;

    public override bool CanConvert(Type objectType)
    {
        // Only an exact List<T> matches; IList<T> and derived list types do not.
        return objectType == typeof(List<T>);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        JToken token = JToken.Load(reader);
        if (token.Type == JTokenType.Array)
        {
            return token.ToObject<List<T>>();
        }

        if (token.Type == JTokenType.Object)
        {
            T item = token.ToObject<T>();
            return new List<T> { item };
        }

        if (token.Type == JTokenType.Null)
        {
            return null;
        }

        throw new JsonSerializationException($"Unexpected token type: {token.Type}");
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotImplementedException();
    }
}
