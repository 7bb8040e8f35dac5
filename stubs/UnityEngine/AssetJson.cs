// Stands in for the engine's asset serialization: assets as JSON {"type","name","fields"}, serialized fields by field name.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class AssetJson
	{
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		public static Object ReadAsset(string json) => Read(new JArray(JObject.Parse(json)), null)[0];

		public static List<Object> ReadBundle(string json) => Read((JArray)JObject.Parse(json)["assets"], null);

		public static string WriteAsset(Object asset) => ToJson(asset, Serializer(null)).ToString();

		public static string WriteBundle(IEnumerable<Object> assets)
		{
			JsonSerializer serializer = Serializer(null);
			JArray array = new JArray();
			foreach (Object asset in assets)
				array.Add(ToJson(asset, serializer));
			return new JObject { ["assets"] = array }.ToString();
		}

		// All assets are made and named first, so references among them do not depend on their order.
		internal static List<Object> Read(JArray assets, Action<Object> created)
		{
			Dictionary<string, Object> local = new Dictionary<string, Object>();
			List<Object> result = new List<Object>();
			foreach (JToken a in assets)
			{
				Type type = FindType((string)a["type"]);
				Object asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
				asset.name = (string)a["name"];
				// Assets are keyed by name, so of two assets with one name the later one takes
				// every reference, while Unity tells assets apart by file identifiers rather than
				// names.
				local[asset.name] = asset;
				result.Add(asset);
				created?.Invoke(asset);
			}
			JsonSerializer serializer = Serializer(local);
			for (int i = 0; i < result.Count; i++)
				if (assets[i]["fields"] is JObject fields)
					using (JsonReader reader = fields.CreateReader())
						serializer.Populate(reader, result[i]);
			return result;
		}

		static JObject ToJson(Object asset, JsonSerializer serializer)
		{
			JObject fields = new JObject();
			foreach (JsonProperty p in ((JsonObjectContract)serializer.ContractResolver.ResolveContract(asset.GetType())).Properties)
			{
				object value = p.ValueProvider.GetValue(asset);
				// A null field is written as null and read back as null, while Unity gives a null
				// field of a serializable class type a new default instance.
				fields[p.PropertyName] = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer);
			}
			return new JObject { ["type"] = asset.GetType().FullName, ["name"] = asset.name, ["fields"] = fields };
		}

		static JsonSerializer Serializer(Dictionary<string, Object> local) => new JsonSerializer
		{
			ContractResolver = new FieldResolver(new ReferenceConverter(local)),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};

		static Type FindType(string fullName)
		{
			lock (s_types)
			{
				if (!s_types.TryGetValue(fullName, out Type type))
				{
					foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
						if ((type = assembly.GetType(fullName)) != null)
							break;
					if (type == null)
						throw new TypeLoadException("No type " + fullName + " for an asset");
					s_types[fullName] = type;
				}
				return type;
			}
		}

		// Serialized fields as the engine picks them: public or [SerializeField], not [NonSerialized], base classes first.
		class FieldResolver : DefaultContractResolver
		{
			readonly JsonConverter m_references;

			public FieldResolver(JsonConverter references)
			{
				m_references = references;
			}

			protected override JsonContract CreateContract(Type objectType)
			{
				JsonContract contract = base.CreateContract(objectType);
				if (typeof(Object).IsAssignableFrom(objectType))
					contract.Converter = m_references;
				return contract;
			}

			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
			{
				List<JsonProperty> properties = new List<JsonProperty>();
				for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				{
					List<JsonProperty> declared = new List<JsonProperty>();
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// The field's type is not checked here, so dictionaries and classes
						// without [Serializable] are written and read too, which Unity's
						// serializer leaves out.
						if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						{
							JsonProperty p = CreateProperty(f, MemberSerialization.Fields);
							p.PropertyName = f.Name;
							p.Readable = p.Writable = true;
							p.Ignored = false;
							declared.Add(p);
						}
					}
					properties.InsertRange(0, declared);
				}
				return properties;
			}
		}

		// A reference to an asset is its name: one of the same file or bundle, else what Resources.Load gives.
		class ReferenceConverter : JsonConverter
		{
			readonly Dictionary<string, Object> m_local;

			public ReferenceConverter(Dictionary<string, Object> local)
			{
				m_local = local;
			}

			public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				string name = reader.Value as string;
				if (name == null)
					return null;
				if (m_local == null || !m_local.TryGetValue(name, out Object asset))
					asset = Resources.Load(name);
				return objectType.IsInstanceOfType(asset) ? asset : null;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				Object asset = (Object)value;
				if (asset == null)
					writer.WriteNull();
				else
					writer.WriteValue(asset.name);
			}
		}
	}
}
