/*
 * Backend that encrypts SaveData files and keeps them beside the plain path. Reads fall back
 * through the encrypted file, an older storage location, and the unencrypted files in turn. Text
 * calls go through the byte methods as UTF-8. Awake must run before any read or write, because the
 * key and salt bytes are prepared there.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using TorroVel;

/// <summary>
/// Only FileType.SaveData files are encrypted, and they are stored under the name plus a trailing
/// underscore. Other types are read and written as plain files.
/// </summary>
public class StandardEncryptionFileSystem : FileSystemProvider
{	
	[SerializeField] private string m_key = "YOUR_ENCRYPTION_KEY_HEX";
	[SerializeField] private string m_salt = "YOUR_ENCRYPTION_SALT_HEX";

	private byte[] m_keyBytes;
	private byte[] m_saltBytes;

	void Awake()
	{
		// Key and salt strings are converted only once in Awake, so changing the serialized
		// strings later has no effect on encryption.
		m_keyBytes = Encryption.StringToByteArray (m_key);
		m_saltBytes = Encryption.StringToByteArray (m_salt);
	}

	public override bool IsSupportedOnPlatform() { return true; }

	private string ModifyFilenameForEncryption (string filename)
	{
		return filename + "_";
	}

	public override void WriteAllBytes(string filename, FileSystem.FileType fileType, byte[] data)
	{
		if (fileType == FileSystem.FileType.SaveData)
		{
			string encryptedFilename = ModifyFilenameForEncryption (filename);
			byte[] encryptedData = Encryption.Encrypt (data, m_keyBytes, m_saltBytes);

			File.WriteAllBytes(encryptedFilename, encryptedData);
		}
		else
		{
			File.WriteAllBytes(filename, data);
		}
	}

	public override byte[] ReadAllBytes(string filename, FileSystem.FileType fileType)
	{
		// SaveData lookup order is encrypted new path, encrypted old path, plain new path, then
		// plain old path; the last step uses File.ReadAllBytes, which throws if that file is
		// missing too.
		if (fileType == FileSystem.FileType.SaveData)
		{
			string encryptedFilename = ModifyFilenameForEncryption (filename);
			string oldLocation = GetOldLocation(filename);
			string encryptedOldLocation = ModifyFilenameForEncryption (oldLocation);

			if (File.Exists(encryptedFilename))
			{
				byte[] encryptedData = File.ReadAllBytes(encryptedFilename);
				return Encryption.Decrypt (encryptedData, m_keyBytes, m_saltBytes);
			}
			else if(File.Exists(encryptedOldLocation))
			{
                byte[] encryptedData = File.ReadAllBytes(encryptedOldLocation);
                return Encryption.Decrypt(encryptedData, m_keyBytes, m_saltBytes);
			}
            else if (File.Exists(filename))
            {
                return File.ReadAllBytes(filename);
            }
			else
			{
				return File.ReadAllBytes(oldLocation);
			}
		}
		else
		{
			return File.ReadAllBytes(filename);
		}
	}

	public override void WriteAllText( string filename, FileSystem.FileType fileType, string data )
	{
		byte[] bytes = Encoding.UTF8.GetBytes(data);
		WriteAllBytes(filename, fileType, bytes);
	}

	public override string ReadAllText( string filename, FileSystem.FileType fileType )
	{
		byte[] bytes = ReadAllBytes(filename, fileType);
		return Encoding.UTF8.GetString(bytes);
	}

	/// <summary>
	/// With an external app directory available, it keeps only the file name (the substring from
	/// the last '/', slash included), so "/a/b/save" under "/ext" becomes "/ext/save".
	/// </summary>
	public string GetOldLocation(string newLocation)
	{
		string assetsPath = AndroidFileStorageResolver.Instance.GetExternalStorageAppDirectory(AndroidFileStorageResolver.Location.DIRECTORY_UNSPECIFIED);
		if(!string.IsNullOrEmpty(assetsPath))
		{
			int finalSlashPosition = newLocation.LastIndexOf('/');
			if(finalSlashPosition > -1)
			{
				string saveFilename = newLocation.Substring(finalSlashPosition);
				return assetsPath + saveFilename;
			}
		}

		// The search is case-insensitive, and the path is cut from that point, so
		// "/x/Android/data/app/save" becomes "data/data/app/save" without its leading slash.
		string lowerCasePath = newLocation.ToLower();
		if (lowerCasePath.Contains("android/data"))
		{
			string formattedPath = newLocation.Substring(lowerCasePath.IndexOf("android/data"));
			return formattedPath.Replace("Android/data", "data/data").Replace("android/data", "data/data");
		}
		else
		{
			return newLocation.Replace("Android/data", "data/data").Replace("android/data", "data/data");
		}
	}

	public override bool Exists(string filename, FileSystem.FileType fileType)
	{
		if (fileType == FileSystem.FileType.SaveData)
		{
			// Either the plain or the suffixed encrypted file counts, and the old location is
			// checked only when neither exists at the given path.
			bool exists = File.Exists (filename) || File.Exists (ModifyFilenameForEncryption (filename));

			if(!exists)
			{
                string oldLocation = GetOldLocation(filename);
                return File.Exists(oldLocation) || File.Exists(ModifyFilenameForEncryption(oldLocation));
			}
			
			return true;
		}
		else
		{
			return File.Exists (filename);
		}
	}

	/// <summary>
	/// File.Delete does nothing when a file is absent, so both names can be deleted without
	/// checking. Files at the old location are left in place.
	/// </summary>
	public override void Delete(string filename, FileSystem.FileType fileType)
	{
		File.Delete (filename);
		if (fileType == FileSystem.FileType.SaveData)
		{
			File.Delete (ModifyFilenameForEncryption (filename));
		}
	}
}
