/*
 * Declares no overrides, so it inherits every base default unchanged.
 */
using UnityEngine;

public class WebPlayerFileSystem : FileSystemProvider
{
}
