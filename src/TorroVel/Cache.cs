using System;
using System.Collections.Generic;

namespace TorroVel{
	/// <summary>
	/// Stores responses in persistence under keys built from type name and id. A registered
	/// serializer changes how a type is stored.
	/// </summary>
	public class Cache {
		
		private IPersistence persistence; // caches to persistence
		private Dictionary<Type, CacheSerializer> cacheSerializers = new Dictionary<Type, CacheSerializer>();
		
		public Cache(IPersistence persistence){
			this.persistence = persistence;
		}
		
		/**
		 * Generates a cache key for a specifik cached response
		 */
		private string GenerateCacheKey(Type type, object id){
			// e.g. "cache_CommerceDetails_commerceDetails". Only Type.Name is used, so same-named
			// types share keys, and a null id throws.
			return "cache_"+type.Name+"_"+id.ToString();
		}
		
		/**
		 * Generates a cache key for a specifik cached response
		 */
		private string GenerateCacheKey(CachedResponse cachedResponse){
			return GenerateCacheKey(cachedResponse.GetType(), cachedResponse.CacheIdentifier);
		}
		
		/**
		 * Will cache the response if it is OK to cache and return the still
		 * valid results from the cahce if there is already a valid caches
		 * otherwise it will return the original response.
		 * 
		 * Also if the response is valid for caching this function will call
		 * the "ExtraCache()" function of the response.
		 */
		public T DoCache<T>(T cachedResponse) where T : CachedResponse
		{
			string status = cachedResponse.status;
			// "OK" or an empty status counts as fresh data and gets stored. A null status throws.
			if(status.Equals("OK") || status.Equals(string.Empty))
			{
				// ExtraCache runs before the entry itself is stored.
				cachedResponse.ExtraCache(this);
				PutCacheEntry(cachedResponse);
				return cachedResponse;
			}
			else if(status.Equals("CACHE_OK"))
			{
				// "CACHE_OK" returns the stored copy, which is null if nothing was stored.
				return GetCacheEntry<T>(cachedResponse.CacheIdentifier);
			}
			else
			{
				// Any other status is returned as is and leaves the cache untouched.
				return cachedResponse;
			}
		}
		
		/**
		 * puts a CachedResponse in the cache
		 */
		public void PutCacheEntry (CachedResponse cachedResponse)
		{
			// Types with a serializer are stored as dictionaries. GetCacheEntry must see the same
			// registration to read them back.
			if(cacheSerializers.ContainsKey(cachedResponse.GetType())){
				Dictionary<string, object> dictionary = cacheSerializers[cachedResponse.GetType()].Serialize(cachedResponse, this);
				persistence.Put(GenerateCacheKey(cachedResponse),dictionary);
			}else{
				persistence.Put(GenerateCacheKey(cachedResponse),cachedResponse);
			}
		}
		
		/**
		 * Retrieves a CachedResponse from the cache
		 */
		public T GetCacheEntry<T>(object id) where T : CachedResponse
		{
			Type type = typeof(T);
			if(cacheSerializers.ContainsKey(type)){
				// A null default stands for a missing entry.
				Dictionary<string, object> res = persistence.Get<Dictionary<string, object>>(GenerateCacheKey(type,id),null);
				if(res == null){ // nothing in cache
					return null;
				}
				return (T)cacheSerializers[type].DeSerialize(res, this);
			}else{
				return persistence.Get<T>(GenerateCacheKey(typeof(T), id), null);
			}
		}
		
		/**
		 * Registeres a generic way of serializing cache entrys.
		 */
		public void RegisterCacheSerializer(Type type, CacheSerializer cacheSerializer){
			// Dictionary.Add throws if the same type is registered twice.
			cacheSerializers.Add(type, cacheSerializer);
		}

		/**
		 * removes a key from persistence based on type
		 */
		public void ClearCacheEntry<T>(object id) where T : CachedResponse
		{
			Type type = typeof(T);
			string key = GenerateCacheKey(type, id);
			// Only removes a key that exists.
			if(persistence.Contains(key)) {
				persistence.Remove(key);
			}
		}

		/**
		 * Removes all cache entries from persistence
		 */
		public void Clear(){
			// Removes every key in persistence, not only those starting with "cache_".
			foreach(string key in persistence.Keys()){
				persistence.Remove(key);
			}
		}
	}
}
