/*
 * Lets a JSON field that the server sends either as one value or as an array fill the same List
 * property. The subclasses fix T for each item type used.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorroVel
{
	// Reads a JSON array, or a single value as a one-item list, into a List of T.
	public class SingleOrArrayConverter<T> : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(List<T>);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			JToken token = JToken.Load(reader);
			// JSON null gives a null list, not an empty one.
			if (token.Type == JTokenType.Null)
			{
				return null;
			}
			if (token.Type == JTokenType.Array)
			{
				return token.ToObject<List<T>>(serializer);
			}
			// A lone value such as "a" reads as a one-item list, like ["a"].
			return new List<T> { token.ToObject<T>(serializer) };
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// Written as an ordinary array, so a single value that was read comes back out as a
			// one-item array.
			serializer.Serialize(writer, value);
		}
	}

	public class CommerceProductSingleOrArrayConverter : SingleOrArrayConverter<CommerceProduct> {}
	public class CommerceAwardSingleOrArrayConverter : SingleOrArrayConverter<CommerceAward> {}
	public class CommerceProductOfferSingleOrArrayConverter : SingleOrArrayConverter<CommerceProductOffer> {}
	public class StringSingleOrArrayConverter : SingleOrArrayConverter<string> {}
	public class CommercePriceSingleOrArrayConverter : SingleOrArrayConverter<CommercePrice> {}
}
