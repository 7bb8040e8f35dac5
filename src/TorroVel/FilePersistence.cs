/*
 * Each value is a whole file: Put serializes it to JSON and encrypts it, and Get decrypts it and
 * deserializes it as the asked type. Keys lists file names, which are the keys themselves because
 * PathOf adds no extension.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace TorroVel
{
	// Keeps each key in a file of that name under the folder, as JSON encrypted with the key (salted by the key name).
	public class FilePersistence : IPersistence
	{
		private string directoryPath;
		private byte[] key;

		public FilePersistence(string directoryPath, byte[] key)
		{
			this.directoryPath = directoryPath;
			this.key = key;
			Directory.CreateDirectory(directoryPath);
		}

		public void Put(string key, object value)
		{
			byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
			// The key name is the salt, so a file's bytes are tied to the name Put wrote it under.
			File.WriteAllBytes(PathOf(key), Encryption.Encrypt(data, this.key, Encoding.UTF8.GetBytes(key)));
		}

		public T Get<T>(string key, T defaultValue)
		{
			// Only a missing file gives the default; a present file is always decrypted and
			// parsed.
			if (!Contains(key))
			{
				return defaultValue;
			}
			byte[] data = Encryption.Decrypt(File.ReadAllBytes(PathOf(key)), this.key, Encoding.UTF8.GetBytes(key));
			return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
		}

		public bool Contains(string key)
		{
			return File.Exists(PathOf(key));
		}

		public void Remove(string key)
		{
			File.Delete(PathOf(key));
		}

		public IEnumerable<string> Keys()
		{
			List<string> keys = new List<string>();
			// Every file in the folder counts as a key, not only ones Put wrote.
			foreach (string file in Directory.GetFiles(directoryPath))
			{
				keys.Add(Path.GetFileName(file));
			}
			return keys;
		}

		private string PathOf(string key)
		{
			return Path.Combine(directoryPath, key);
		}
	}
}
