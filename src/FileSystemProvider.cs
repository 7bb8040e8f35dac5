/*
 * Abstract base for file storage backends that read, write, test and delete files by filename and
 * FileSystem.FileType. Its virtual defaults report the backend as unsupported, return null from
 * reads and false from Exists, and do nothing on writes and deletes, so subclasses override only
 * what they handle.
 */
using System.Xml.Serialization;
using UnityEngine;


public abstract class FileSystemProvider : MonoBehaviour
{
    public virtual bool IsSupportedOnPlatform() { return false; }
    public virtual void WriteAllBytes(string filename, FileSystem.FileType fileType, byte[] data) { }
    public virtual byte[] ReadAllBytes(string filename, FileSystem.FileType fileType) { return null; }
    public virtual void WriteAllText(string filename, FileSystem.FileType fileType, string data) { }
    public virtual string ReadAllText(string filename, FileSystem.FileType fileType) { return null; }
    public virtual bool Exists(string filename, FileSystem.FileType fileType) { return false; }
    public virtual void Delete(string filename, FileSystem.FileType fileType) { }
}
