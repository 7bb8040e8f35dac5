// Stands in for UnityEngine.WWWForm: fields and files sent as a urlencoded or, with files, a multipart body.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace UnityEngine
{
	public class WWWForm
	{
		class Field
		{
			public string m_name, m_value, m_fileName;
			public byte[] m_bytes;
		}

		readonly List<Field> m_fields = new List<Field>();
		readonly string m_boundary = Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value)
		{
			m_fields.Add(new Field { m_name = fieldName, m_value = value });
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			m_fields.Add(new Field { m_name = fieldName, m_bytes = contents, m_fileName = fileName });
		}

		public byte[] data => Content().ReadAsByteArrayAsync().Result;

		public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = Content().Headers.ContentType.ToString() };

		internal HttpContent Content()
		{
			if (!m_fields.Exists(f => f.m_bytes != null))
				return new FormUrlEncodedContent(m_fields.ConvertAll(f => new KeyValuePair<string, string>(f.m_name, f.m_value)));
			MultipartFormDataContent multipart = new MultipartFormDataContent(m_boundary);
			foreach (Field f in m_fields)
			{
				if (f.m_bytes == null)
				{
					multipart.Add(new StringContent(f.m_value), f.m_name);
					continue;
				}
				ByteArrayContent file = new ByteArrayContent(f.m_bytes);
				// Every file part goes out as application/octet-stream in this stub, while Unity's
				// AddBinaryData without a mime type sends PNG bytes as image/png.
				file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
				multipart.Add(file, f.m_name, f.m_fileName);
			}
			return multipart;
		}
	}
}
