/*
 * Describes one downloadable file as a Parse object: the app-version range and time window it
 * applies to, a withdrawal flag, per-platform file references and URL strings, and how its copy on
 * the device is found and read. GetCorrectURL picks the source to download from. GetPath names the
 * local copy from FileIdentifier and FileVersion, and GetText, GetBytes and RegisterLoadAsTexture
 * read that copy through FileSystem.Provider from the high-importance cache.
 * IsValidForCurrentDate, SupportsCurrentVersion and HasBeenWithdrawn are separate checks a caller
 * can combine before using the asset. Hash and Status are held only in plain fields on the client.
 */
using System.Text;
using System.IO;
using System.IO.Compression;
using System;
using UnityEngine;
using Parse;
using Newtonsoft.Json;

/// <summary>
/// With opt-in serialization, Newtonsoft writes only members marked [JsonProperty], so the File*
/// references and Status are left out of the JSON form.
/// </summary>
[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
[ParseClassName("DownloadableAsset")]
public class DownloadableAsset : ParseObject
{
	/******* Server fields *********/

  // NOTE: Be very careful if changing the field name strings, the backend also depends on them

  [JsonProperty]
	[ParseFieldName("minVersion")]
	public double MinVersion
	{
		get { return GetProperty<double>("MinVersion"); }
		set { SetProperty<double>(value, "MinVersion"); }
	}

  [JsonProperty]
  [ParseFieldName("maxVersion")]
	public double MaxVersion
	{
		get { return GetProperty<double>("MaxVersion"); }
		set { SetProperty<double>(value, "MaxVersion"); }
	}

  [JsonProperty]
	[ParseFieldName("fileVersion")]
	public int FileVersion
	{
		get { return GetProperty<int>("FileVersion"); }
		set { SetProperty<int>(value, "FileVersion"); }
	}

  [JsonProperty]
	[ParseFieldName("invalidated")]
	public bool? Invalidated
	{
		// Nullable, and HasBeenWithdrawn reads null as not withdrawn.
		get { return GetProperty<bool?>("Invalidated"); }
		set { SetProperty<bool?>(value, "Invalidated"); }
	}

  [JsonProperty]
	[ParseFieldName("validFrom")]
	public DateTime? ValidFrom
	{
		// Null means no start limit. IsValidForCurrentDate compares it with the UTC clock.
		get { return GetProperty<DateTime?>("ValidFrom"); }
		set { SetProperty<DateTime?>(value, "ValidFrom"); }
	}

  [JsonProperty]
	[ParseFieldName("validUntil")]
	public DateTime? ValidUntil
	{
		get { return GetProperty<DateTime?>("ValidUntil"); }
		set { SetProperty<DateTime?>(value, "ValidUntil"); }
	}

  // Files

  [ParseFieldName("file")]
  public ParseFile File
  {
		// Read-only here. GetCorrectURL uses it only when FileANDROID is null.
		get { return GetProperty<ParseFile>("File"); }
	}

  [ParseFieldName("fileIOS")]
  public ParseFile FileIOS
  {
    // GetCorrectURL never reads this reference.
    get { return GetProperty<ParseFile>("FileIOS"); }
  }

	[ParseFieldName("fileANDROID")]
  public ParseFile FileANDROID
	{
		get { return GetProperty<ParseFile>("FileANDROID"); }
	}

  [ParseFieldName("fileS3")]
  public string FileS3
  {
    // A non-empty S3 string wins over any ParseFile in GetCorrectURL.
    get { return GetProperty<string>("FileS3"); }
  }

  [ParseFieldName("fileIOSS3")]
  public string FileIOSS3
  {
    get { return GetProperty<string>("FileIOSS3"); }
  }

  [ParseFieldName("fileANDROIDS3")]
  public string FileANDROIDS3
  {
    get { return GetProperty<string>("FileANDROIDS3"); }
  }

  [JsonProperty]
  [ParseFieldName("abTestTag")]
  public string AbTestTag
  {
    get { return GetProperty<string>("AbTestTag"); }
    set { SetProperty<string>(value, "AbTestTag"); }
  }

  /// <summary>
  /// Backed by m_hash rather than a Parse property, so it is not sent to the backend, but it is
  /// still written to JSON because of [JsonProperty].
  /// </summary>
  [JsonProperty]
  public string Hash
  {
    get { return m_hash; }
    set { m_hash = value; }
  }

  // The status of the download
  public string Status
  {
    // A plain field with no [JsonProperty], so it is neither stored in Parse nor written to JSON.
    get { return m_status; }
    set { m_status = value; }
  }

  /******* Client methods *********/

  // Be judicious in changing this.
  static int t_bufferSize = 20000;
  /// <summary>
  /// Each instance allocates its own 20000-byte buffer, and GetText reuses it to copy out
  /// decompressed chunks.
  /// </summary>
  byte[] t_buffer = new byte[t_bufferSize];


  public string GetCorrectURL()
  {
    string correctURL = null;
    string correctUrlS3 = null;
    ParseFile targetFile = null;

    targetFile = FileANDROID != null ? FileANDROID : File;
    correctUrlS3 = !String.IsNullOrEmpty(FileANDROIDS3) ? FileANDROIDS3 : FileS3;

    if(String.IsNullOrEmpty(correctUrlS3))
    {
       // With no URL string and no file, correctURL stays null.
       if(targetFile != null ) 
        correctURL = targetFile.Url.AbsoluteUri.Replace("http://", "https://");
    }
    else
    {
      correctURL = correctUrlS3.Replace("http://", "https://");
    }
    return correctURL;
  }

  // The name of the asset in asset management, set by tool and backend
  [ParseFieldName("fileIdentifier")]
  [JsonProperty]
  public string FileIdentifier
  {
    // Part of the local file name built by GetPath.
    get { return GetProperty<string>("FileIdentifier"); }
    set { SetProperty<string>(value, "FileIdentifier"); }
  }

  // If true, it's an asset bundle. If false, it's a text file.
  [ParseFieldName("isAssetBundle")]
  [JsonProperty]
  public bool IsAssetBundle
  {
    get { return GetProperty<bool>("IsAssetBundle"); }
    set { SetProperty<bool>(value, "IsAssetBundle"); }
  }

  // If set, data will be gzipped and downloaded compressed.
  [ParseFieldName("compressed")]
  [JsonProperty]
  public bool Compressed
  {
    // When true, GetText reads the stored bytes as gzip data and inflates them.
    get { return GetProperty<bool>("Compressed"); }
    set { SetProperty<bool>(value, "Compressed"); }
  }

  /*
   * Functions for managing reference counts for textures
   */

  Texture2D m_loadedTexture;
  /// <summary>
  /// Number of callers holding m_loadedTexture. Each non-null result from RegisterLoadAsTexture
  /// should be paired with one DeRegisterLoadAsTexture.
  /// </summary>
  int m_textureUsers;

  /// <summary>
  /// The first call reads the cached file into a new texture and sets the user count to 1. Later
  /// calls reuse that texture and add one user. It returns null without counting a user when the
  /// file is missing, or when loading throws; in that case the partly built texture is destroyed.
  /// </summary>
  public Texture2D RegisterLoadAsTexture()
  {
    if (m_loadedTexture == null)
    {
      try
      {
        if (FileSystem.Provider.Exists(GetPath(), FileSystem.FileType.FileCacheHighImportance))
        {
          // The 4x4 size is only a starting size, because LoadImage resizes the texture to the
          // decoded image.
          m_loadedTexture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
          m_loadedTexture.LoadImage(FileSystem.Provider.ReadAllBytes(GetPath(), FileSystem.FileType.FileCacheHighImportance));
          // Compresses the texture in memory at high quality after the image has loaded.
          m_loadedTexture.Compress(true);

          m_textureUsers += 1;
        }
      }
      catch(Exception)
      {
        UnityEngine.Object.Destroy(m_loadedTexture);
        m_loadedTexture = null;
      }
    }
    else
    {
      m_textureUsers += 1;
    }

    return m_loadedTexture;
  }

  public void DeRegisterLoadAsTexture()
  {
    // When the count reaches zero or below, the texture is destroyed and cleared, so the next
    // register reads the file again.
    m_textureUsers -= 1;

    if (m_textureUsers <= 0)
    {
      UnityEngine.Object.Destroy(m_loadedTexture);
      m_loadedTexture = null;
    }
  }


  /*
   * Utilities
   */

	// Is this asset timed and current for the current date? If no timing info is present,
	// always return true
	public bool IsValidForCurrentDate()
	{
		// The start is inclusive and the end exclusive. For example, with ValidFrom 10:00 and
		// ValidUntil 12:00 UTC, the asset is valid from 10:00 up to just before 12:00.
		// DateTime.CompareTo compares ticks only, so the stored values are taken as UTC.
		bool retVal = true;

		if(ValidFrom.HasValue)
		{
      retVal = DateTime.UtcNow.CompareTo(ValidFrom.Value) >= 0;
		}

		bool afterTest = true;
		if(ValidUntil.HasValue)
		{
      afterTest = DateTime.UtcNow.CompareTo(ValidUntil.Value) < 0;
		}

    retVal = retVal && afterTest;

		return retVal;
	}

	// Is this the right version of the application for this asset to load?
	public bool SupportsCurrentVersion()
	{
		bool retVal = false;
		// A 0.0005 margin widens both ends of the range to absorb float rounding. A MinVersion of
		// 1.1 therefore still matches a current version that comes out as 1.0999999.
		float currentVersion = ZalviZo.Singleton<VersionNumber>.Instance.GetVersionFloatingPointNumber();

    retVal = currentVersion <= (float)(MaxVersion + 0.0005f) &&
      currentVersion >= (float)(MinVersion - 0.0005f);

    return retVal;
	}

	public bool HasBeenWithdrawn()
	{
		// A missing flag counts as not withdrawn.
		return Invalidated ?? false;
	}

	// Complete path to this file
	public string GetPath()
	{
		// For example, identifier "menu" with FileVersion 3 gives persistentDataPath +
		// "/menu_VER_3", so each file version gets its own path.
		return DataPathResolver.persistentDataPath + "/" + FileIdentifier + "_VER_" + FileVersion;
	}

	// Get a string from disk, unzipping if needed
	public string GetText()
	{
    // In the compressed case it reads the whole file, inflates it through GZipStream in
    // t_buffer-sized chunks until Read returns 0, and decodes the result as UTF-8. Read or decode
    // errors are not caught here.
    if (Compressed)
		{
      byte[] data = FileSystem.Provider.ReadAllBytes(GetPath(), FileSystem.FileType.FileCacheHighImportance);
			MemoryStream output = new MemoryStream();
      using GZipStream gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress);

			while (true)
			{
        int size = gz.Read(t_buffer, 0, t_bufferSize);

				if (size > 0)
				{
          output.Write(t_buffer, 0, size);
				}
				else
				{
					break;
				}
			}

			return Encoding.UTF8.GetString(output.ToArray());
		}

		return FileSystem.Provider.ReadAllText(GetPath(), FileSystem.FileType.FileCacheHighImportance);
  }

	/// <summary>
	/// Returns the raw bytes for this file.
	/// </summary>
	/// <returns>The bytes.</returns>
  public byte[] GetBytes()
  {
		// Returns null when the read throws, because the catch swallows the error. The if applies
		// only to the try statement that follows it.
		byte[] retVal = null;

    if (!String.IsNullOrEmpty(GetPath()))

			try
			{
        retVal = FileSystem.Provider.ReadAllBytes(GetPath(), FileSystem.FileType.FileCacheHighImportance);
			}
			catch {}

    return retVal;
  }

  // The actual hash of our file on disk.
  string m_hash;

  string m_status;

  public override string ToString()
  {
    // Leaves out the version range, AbTestTag, Compressed and Hash.
    return String.Format("[DownloadableAsset: FileVersion={0}, Invalidated={1}, ValidFrom={2}, ValidUntil={3}, File={4}, FileIOS={5}, FileANDROID={6}, FileS3={7}, FileIOSS3={8}, FileANDROIDS3={9}, Status={10}, FileIdentifier={11}, IsAssetBundle={12}]", 
	                     FileVersion, Invalidated, ValidFrom, ValidUntil, File, FileIOS, FileANDROID, FileS3, FileIOSS3, FileANDROIDS3, Status, FileIdentifier, IsAssetBundle);
  }
}
