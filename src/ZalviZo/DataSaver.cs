/*
 * Saves a memory stream's full contents as a Base64 string under the name given to the
 * constructor; Load decodes that string back into a new readable stream.
 */
using UnityEngine;
using System.IO;
using ZalviZo;

namespace ZalviZo {
	public class DataSaver
	{
		string m_name;
		
		public DataSaver(string name )
		{
			m_name = name;
		}
		
		public void Save( MemoryStream ms )
		{
			byte[] bArray64 = ms.ToArray();
			string b64 = System.Convert.ToBase64String(bArray64);
            PlayerPrefsWrapper.SetString(m_name, b64);
				
		}
		
		public MemoryStream Load()
		{
            string b64 = PlayerPrefsWrapper.GetString(m_name);
			byte[] bArray = System.Convert.FromBase64String( b64 );
			MemoryStream ms = new MemoryStream( bArray );
			
			return ms;
		}
	}
}
