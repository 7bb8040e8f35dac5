// Stands in for UnityEngine.TextAsset: a file's bytes, and its text as UTF-8.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		[SerializeField] byte[] m_bytes = new byte[0];

		public TextAsset() { }

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_bytes = bytes;
		}

		public byte[] bytes => m_bytes;

		public string text => Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF');
	}
}
