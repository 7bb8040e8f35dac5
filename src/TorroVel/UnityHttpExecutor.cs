using System.Collections.Generic;
using UnityEngine;

namespace TorroVel
{
	// Posts form fields through the engine's WWW; the caller polls the returned WWW.
	public class UnityHttpExecutor
	{
		public WWW Post(string url, Dictionary<string, string> fields)
		{
			WWWForm form = new WWWForm();
			foreach (KeyValuePair<string, string> field in fields)
			{
				form.AddField(field.Key, field.Value);
			}
			return new WWW(url, form);
		}
	}
}
