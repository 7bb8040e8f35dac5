/*
 * Backend that passes every call straight to System.IO.File and ignores the fileType argument, so
 * no file is encrypted or renamed. Exceptions from File, such as a missing file on read, reach the
 * caller. It reports itself supported on every platform.
 */
using System.IO;
using UnityEngine;

public class StandardFileSystem : FileSystemProvider
{	
	public override bool IsSupportedOnPlatform() { return true; }

	public override void WriteAllBytes(string filename, FileSystem.FileType fileType, byte[] data)
	{
		File.WriteAllBytes (filename, data);
	}

	public override byte[] ReadAllBytes(string filename, FileSystem.FileType fileType)
	{
		return File.ReadAllBytes (filename);
	}

	public override void WriteAllText( string filename, FileSystem.FileType fileType, string data )
	{
		File.WriteAllText (filename, data);
	}

	public override string ReadAllText( string filename, FileSystem.FileType fileType )
	{
		return File.ReadAllText(filename);
	}

	public override bool Exists(string filename, FileSystem.FileType fileType)
	{
		return File.Exists (filename);
	}

	public override void Delete(string filename, FileSystem.FileType fileType)
	{
		File.Delete (filename);
	}
}
