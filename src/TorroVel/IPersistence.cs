using System.Collections.Generic;

namespace TorroVel
{
	// A key/value store. Get reads a value back as the type asked for.
	public interface IPersistence
	{
		void Put(string key, object value);
		T Get<T>(string key, T defaultValue);
		bool Contains(string key);
		void Remove(string key);
		IEnumerable<string> Keys();
	}
}
