using System.Collections.Generic;
using Newtonsoft.Json;

namespace TorroVel
{
	// A response that Cache keeps in persistence under its type name and CacheIdentifier.
	public abstract class CachedResponse : Response
	{
		[JsonIgnore]
		public abstract object CacheIdentifier { get; }

		// Called before the response itself is cached, for responses that cache parts of themselves too.
		public virtual void ExtraCache(Cache cache)
		{
		}
	}

	// Stores a cached response type as a dictionary instead of as itself.
	public abstract class CacheSerializer
	{
		public abstract Dictionary<string, object> Serialize(CachedResponse cachedResponse, Cache cache);
		public abstract CachedResponse DeSerialize(Dictionary<string, object> dictionary, Cache cache);
	}
}
