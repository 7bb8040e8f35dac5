/*
 * Chooses one FileSystemProvider for the whole program: the first entry in the serialized
 * m_providers array whose IsSupportedOnPlatform returns true becomes the static provider, chosen
 * in Awake or on first access.
 */
using UnityEngine;

public class FileSystem : ZalviZo.Singleton<FileSystem>
{
    public enum FileType
    {
        SaveData = 0,
        FileCacheHighImportance,
        FileCacheLowImportance
    };

    [SerializeField]
    private FileSystemProvider[] m_providers;

    private static FileSystemProvider s_currentProvider;

    public static FileSystemProvider Provider
    {
        get
        {
            // Initialises lazily if read before Awake, provided the singleton Instance exists;
            // otherwise, or when no provider matches, it returns null.
            if (s_currentProvider == null && FileSystem.Instance != null)
            {
                FileSystem.Instance.Initialise();
            }

            return s_currentProvider;
        }
    }

    private void Awake()
    {
        // Incase the provider is not assigned
        if (s_currentProvider == null)
        {
            this.Initialise();
        }
    }

    private void Initialise()
    {
        // Array order sets priority; later supported providers are never reached.
        foreach (FileSystemProvider provider in this.m_providers)
        {
            if (provider.IsSupportedOnPlatform())
            {
                s_currentProvider = provider;
                break;
            }
        }

        if (s_currentProvider != null)
        {
            DebugLog.Log("[FILESYSTEM] FileSystem Selected: " + s_currentProvider);
        }
        else
        {
            DebugLog.LogError("[FILESYSTEM] NO FILE SYSTEM FOUND!");
        }
    }
}
