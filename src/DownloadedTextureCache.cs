/*
 * Keeps a saved list of downloaded images, each backed by a PNG file in internal storage and a
 * texture loaded on demand. RequestTexture finds or creates an entry, registers the receiver and
 * starts its Load coroutine, which reads the file or starts a fetch. Fetches are BestHTTP requests
 * that Update polls every frame through m_toPoll until they end; the file is then written and
 * receivers get the texture. Entry metadata persists as JSON via PlayerPrefsWrapper, and CleanUp
 * bounds loaded textures and entry count.
 */
using UnityEngine;
using System.Collections;
using Facebook;
using System.Collections.Generic;
using Newtonsoft.Json;
using Facebook.Unity;
using ZalviZo;

public class DownloadedTextureCache : ZalviZo.Singleton<DownloadedTextureCache>
{
	/// <summary>
	/// Age in minutes after which a cached file is fetched again; the default 1440 is one day.
	/// </summary>
	[SerializeField]
	private int m_minutesToDiscardCachedImage = 1440;

	/// <summary>
	/// Every known entry, loaded or not; Save serializes it whole and Start restores it.
	/// </summary>
	List<CachedFbTexture> m_cachedTextures = new List<CachedFbTexture>();

	public interface TextureImageReceiver
	{
		/// <summary>
		/// success is the entry's loaded flag, so a failed fetch arrives with false.
		/// </summary>
		void ReceiveTexture(bool success, string imageName, Texture2D texture);
	}

	/// <summary>
	/// Only JsonProperty fields are saved, so textures, receivers and download state start empty on
	/// each run.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	class CachedFbTexture
	{
		[JsonProperty]
		public string m_id;
		[JsonProperty]
		public bool m_cached;
		[JsonProperty]
		public System.DateTime m_lastCached = System.DateTime.MinValue;
		[JsonProperty]
		public System.DateTime m_lastViewed = System.DateTime.MinValue;
		[JsonProperty]
		public string m_webUrl;
		[JsonProperty]
		public bool m_isFacebook;
		[JsonProperty]
		public int m_size;

		private Texture2D m_texture;
		private bool m_loaded = false;

		private List<TextureImageReceiver> m_users = new List<TextureImageReceiver>();

		private string GenerateFilename()
		{
			// Size is part of the name, so one id at two sizes uses two files: id 42 at size 128
			// gives ImgCache_42_128_.png.
			return AndroidFileStorageResolver.Instance.GetInternalStorageDirectory() + "/ImgCache_" + m_id + "_" + m_size + "_.png";
		}

		/// <summary>
		/// With redirect=false, the Graph response gives the image address under data.url. The
		/// download is then polled from Update, and stays loading until it ends. Receivers are told
		/// straight away only of a texture already loaded, or of a failure.
		/// </summary>
		public void Loaded(IGraphResult result)
		{
			if (string.IsNullOrEmpty(result.Error))
			{
				try
				{
					// A missing key or a value of the wrong shape throws and falls to the catch,
					// which reports failure to receivers.
					Dictionary<string, object> jsonResult = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;

					Dictionary<string, object> dataResult = jsonResult["data"] as Dictionary<string, object>;
					string url = dataResult["url"] as string;

					m_urlLoader = new BestHTTP.HTTPRequest (new System.Uri(url));
					m_urlLoader.Send ();
					
					Singleton<DownloadedTextureCache>.Instance.AddToPollList(this);

					if (m_loaded)
					{
						SendToUsers();
					}
				}
				catch
				{
					m_loading = false;
					SendToUsers();
				}
			}
			else
			{
				m_loading = false;
				SendToUsers();
			}

			Singleton<DownloadedTextureCache>.Instance.Save();
		}

		public void SendToUsers()
		{
			// Receivers are copied first so one that registers or deregisters inside
			// ReceiveTexture doesn't alter the list being iterated.
			List<TextureImageReceiver> tempList = new List<TextureImageReceiver> ();
			tempList.AddRange (m_users);

			foreach (TextureImageReceiver tir in tempList)
			{
				if (tir != null)
				{
					tir.ReceiveTexture (m_loaded, m_id, m_texture);
				}
			}
		}

		public IEnumerator Load()
		{
			// The file is read only when the entry has at least one receiver and no texture yet.
			if (m_cached && !m_loaded && m_users.Count > 0)
			{
                try
				{
					byte[] data = FileSystem.Provider.ReadAllBytes(this.GenerateFilename(), FileSystem.FileType.FileCacheLowImportance);

					m_texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
					m_texture.LoadImage(data);
					m_texture.Compress(true);

					m_loaded = true;

					// A decode of 16 pixels or less on either side is treated as broken, and the
					// entry is marked uncached so the fetch below runs.
					if (m_texture.width <= 16 || m_texture.height <= 16)
					{
						m_loaded = false;
						m_cached = false;
					}
				} 
				catch
				{
					m_cached = false;
					m_loaded = false;
				}
			}
			// Fetches when there is no usable file or it is older than GetDiscardTime: cached 25
			// hours ago with the default 1440 minutes counts as stale, even if a texture is
			// loaded.
			if(!m_cached || m_lastCached<System.DateTime.UtcNow-Singleton<DownloadedTextureCache>.Instance.GetDiscardTime())
			{
				
				// m_loading prevents a second fetch while one is outstanding; PollDownload or a
				// failed Graph result clears it.
				if(!m_loading)
				{
					m_loading = true;
					if(m_isFacebook)
					{
						string queryString = string.Empty;

						// The FAKE: prefix is dropped before building the query, and the size is
						// sent as both width and height.
						if (m_id.StartsWith("FAKE:"))
						{
							queryString = m_id.Replace("FAKE:", string.Empty) + "/picture?redirect=false&width=" + m_size + "&height=" + m_size;
						}
						else
						{
							queryString = m_id + "/picture?redirect=false&width=" + m_size + "&height=" + m_size;
						}

						FacebookAPIWaiter waiter = new FacebookAPIWaiter (queryString, HttpMethod.GET, true);
						
						// The coroutine yields each frame until the Graph call returns, then
						// Loaded starts the image download.
						while (!waiter.IsDone ())
						{
							yield return null;
						}
						
						Loaded(waiter.GetGraphResponse ());
					}
					else
					{
						m_urlLoader = new BestHTTP.HTTPRequest(new System.Uri(m_webUrl));
						m_urlLoader.Send();
						
						Singleton<DownloadedTextureCache>.Instance.AddToPollList(this);
						
						yield return null;
					}
				}
			}

			// A texture already in memory is delivered now; a fresh download is delivered later by
			// PollDownload.
			if (m_loaded)
			{
				SendToUsers();
			}
		}

		public void Unload()
		{
			// Only the texture is freed; m_cached stays set, so the next Load rereads the file.
			GameObject.Destroy (m_texture);
			m_loaded = false;
		}

		public void CleanUpUsers()
		{
			// Drops null receivers so GetReceiverCount, which CleanUp relies on, counts only real
			// ones.
			while (m_users.Contains (null))
			{
				m_users.Remove (null);
			}
		}

		public int GetReceiverCount()
		{
			return m_users.Count;
		}

		public void AddUser(TextureImageReceiver tir)
		{
			if (!m_users.Contains (tir))
			{
				m_users.Add (tir);
			}

			m_lastViewed = System.DateTime.UtcNow;
		}

		public void RemoveUser(TextureImageReceiver tir)
		{
			m_users.Remove (tir);
		}

		public void DeleteCached()
		{
			FileSystem.Provider.Delete(this.GenerateFilename(), FileSystem.FileType.FileCacheLowImportance);

			m_cached = false;
		}

		public bool IsLoaded()
		{
			return m_loaded;
		}

		public void LoadFromTexture(Texture2D texture, byte[] bytesToSave)
		{
			// The bytes are written whatever the size, but a texture of 16 pixels or less on a
			// side is kept without marking the entry loaded or cached.
			FileSystem.Provider.WriteAllBytes(GenerateFilename(), FileSystem.FileType.FileCacheLowImportance, bytesToSave);

			m_texture = texture;

			if (m_texture.width > 16 && m_texture.height > 16)
			{
				m_loaded = true;
				m_cached = true;
				m_lastCached = System.DateTime.UtcNow;
			}
			
			Singleton<DownloadedTextureCache>.Instance.Save();
		}

		private BestHTTP.HTTPRequest m_urlLoader;
		private bool m_loading;

		public void PollDownload()
		{
			if (m_urlLoader != null)
			{
                // MoveNext returning false is taken as the request having ended, successfully or
                // not.
                if (!m_urlLoader.MoveNext())
                {
                    DebugLog.Log("DOWNLOADED TEX CACHE: " + (m_urlLoader.Response != null && m_urlLoader.Response.IsSuccess));

                    if (m_urlLoader.Response != null && m_urlLoader.Response.IsSuccess)
                    {
                        try
                        {
                            FileSystem.Provider.WriteAllBytes(
                                this.GenerateFilename(),
                                FileSystem.FileType.FileCacheLowImportance,
                                m_urlLoader.Response.Data);

                            Texture2D previous = m_texture;
                            m_texture = m_urlLoader.Response.DataAsTexture2D;
                            GameObject.Destroy(previous);

                            if (m_texture.width > 16 && m_texture.height > 16)
                            {
                                m_loaded = true;
                                m_cached = true;
                                m_lastCached = System.DateTime.UtcNow;
                            }

                            Singleton<DownloadedTextureCache>.Instance.Save();
                        }
                        catch (System.Exception e)
                        {
                            DebugLog.Log(e);
                            m_loaded = false;
                        }
                    }

                    if (m_loaded)
                    {
                        SendToUsers();
                    }

                    // Whatever the outcome, the request is released and the entry leaves the poll
                    // set, so a later Load can fetch again.
                    m_loading = false;
                    m_urlLoader.Dispose();
                    m_urlLoader = null;
                    Singleton<DownloadedTextureCache>.Instance.RemoveFromPollList(this);
                }
			}
			else
			{
				m_urlLoader.Dispose();
				m_urlLoader = null;
				Singleton<DownloadedTextureCache>.Instance.RemoveFromPollList(this);
			}
		}
	}

	void AddToPollList(CachedFbTexture cachedTexture)
	{
		m_toPoll.Add (cachedTexture);
	}

	void RemoveFromPollList(CachedFbTexture cachedTexture)
	{
		m_toPoll.Remove (cachedTexture);
	}

	HashSet<CachedFbTexture> m_toPoll = new HashSet<CachedFbTexture> ();

	List<CachedFbTexture> m_cachedPollCopy = new List<CachedFbTexture>(8);

	// Use this for initialization
	void Start ()
	{
		string saveData = PlayerPrefsWrapper.GetString("CachedTextures");
		
		if(!string.IsNullOrEmpty(saveData))
		{
			m_cachedTextures = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CachedFbTexture> >(saveData);
		}

		// A null deserialization result becomes an empty list, so later loops have a list to walk.
		if (m_cachedTextures == null)
		{
			m_cachedTextures = new List<CachedFbTexture>();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		m_cachedPollCopy.Clear();
		// Update polls a copy because PollDownload removes entries from m_toPoll mid-loop.
		m_cachedPollCopy.AddRange(m_toPoll);
		foreach(CachedFbTexture cft in m_cachedPollCopy)
		{
			cft.PollDownload();
		}
	}

	public System.TimeSpan GetDiscardTime()
	{
		return System.TimeSpan.FromMinutes(m_minutesToDiscardCachedImage);
	}

	/// <summary>
	/// Two limits apply. With 50 or more textures loaded, receiver-less ones are unloaded in list
	/// order until the count falls below 50: 52 loaded unloads three, leaving 49. With over 1500
	/// entries, up to 11 receiver-less entries are unloaded, their files deleted and the entries
	/// dropped.
	/// </summary>
	void CleanUp()
	{
		int loadedCount = 0;

		foreach (CachedFbTexture cft in m_cachedTextures)
		{
			if (cft.IsLoaded())
			{
				loadedCount++;
			}
		}

		foreach (CachedFbTexture cft in m_cachedTextures)
		{
			if (loadedCount < 50)
			{
				break;
			}

			cft.CleanUpUsers();

			if (cft.GetReceiverCount () == 0 && cft.IsLoaded())
			{
				cft.Unload();
				loadedCount--;
			}
		}

		if (m_cachedTextures.Count > 1500)
		{
			List<CachedFbTexture> toRemove = new List<CachedFbTexture> ();

			foreach (CachedFbTexture cft in m_cachedTextures)
			{
				if (cft.GetReceiverCount () == 0)
				{
					cft.Unload();
					cft.DeleteCached();//delete
					toRemove.Add(cft);

					if (toRemove.Count > 10)
					{
						break;
					}
				}
			}
			
			foreach (CachedFbTexture cft in toRemove)
			{
				m_cachedTextures.Remove(cft);
			}
		}
	}
	void Save()
	{
		string serialized = Newtonsoft.Json.JsonConvert.SerializeObject(m_cachedTextures);
		PlayerPrefsWrapper.SetString("CachedTextures", serialized);
	}

	public void Retry(string textureId, int size)
	{
		// Waits half a second, then requests again with no receiver, through the size-keyed
		// overload.
		StartCoroutine (DoRetry (textureId, size));
	}

	IEnumerator DoRetry(string textureId, int size)
	{
		yield return new WaitForSeconds(0.5f);
		RequestTexture (textureId, size, null);
	}
	
	public void RequestTexture(string textureId, int size, TextureImageReceiver tir)
	{
		CleanUp ();

		CachedFbTexture result = null;

		// The last match wins if duplicates exist; this overload matches on id and size, the
		// others on id alone.
		foreach (CachedFbTexture cft in m_cachedTextures)
		{
			if (cft.m_id == textureId && cft.m_size == size)
			{
				result = cft;
			}
		}
		
		if (result == null)
		{
			result = new CachedFbTexture();
			result.m_id = textureId;
			result.m_isFacebook = true;
			result.m_size = size;
			m_cachedTextures.Add(result);
		}
		
		if (tir != null)
		{
			result.AddUser(tir);
		}
		
		StartCoroutine (result.Load ());

		Save();
	}

	public void RequestTexture(string textureId, string url, TextureImageReceiver tir)
	{
		CleanUp ();

		CachedFbTexture result = null;

		foreach (CachedFbTexture cft in m_cachedTextures)
		{
			if (cft.m_id == textureId)
			{
				result = cft;
			}
		}

		if (result == null)
		{
			result = new CachedFbTexture();
			result.m_id = textureId;
			m_cachedTextures.Add(result);
		}

		// A new address for a known id invalidates the cached file so the new address is fetched.
		if (result.m_webUrl != url)
		{
			result.m_cached = false;
		}

		result.m_webUrl = url;

		result.m_isFacebook = false;

        if (tir != null)
		{
			result.AddUser(tir);
		}

		StartCoroutine (result.Load ());

		Save();
	}

	/// <summary>
	/// Marks the entry uncached so its next Load fetches again; the file and any loaded texture
	/// stay.
	/// </summary>
	public void Uncache(string textureId)
	{
		CleanUp ();
		
		CachedFbTexture result = null;
		
		foreach (CachedFbTexture cft in m_cachedTextures)
		{
			if (cft.m_id == textureId)
			{
				result = cft;
			}
		}

		if (result != null)
		{
			result.m_cached = false;
		}

		Save();
	}

	public void PushToCache(string textureId, Texture2D texture, byte[] dataToSave)
	{
		CleanUp ();
		
		CachedFbTexture result = null;
		
		foreach (CachedFbTexture cft in m_cachedTextures)
		{
			if (cft.m_id == textureId)
			{
				result = cft;
			}
		}
		
		if (result == null)
		{
			result = new CachedFbTexture();
			result.m_id = textureId;
			m_cachedTextures.Add(result);
		}
		
		result.LoadFromTexture(texture, dataToSave);

		Save();
	}
	
	public void DeregisterTexture(string textureId, int size, TextureImageReceiver tir)
	{
		CachedFbTexture result = null;
		
		foreach (CachedFbTexture cft in m_cachedTextures)
		{
			if(cft.m_id == textureId && size == cft.m_size)
			{
				result = cft;
			}
		}
		
		if (result != null)
		{
			if (tir != null)
			{
				result.RemoveUser(tir);
			}
		}
		
		// CleanUp runs after the receiver is removed so the texture it no longer holds can be
		// unloaded at once.
		CleanUp ();
		Save();
	}
}
