/*
 * A singleton that holds the major, minor and changelist numbers set through serialized fields.
 * The string and float forms are built by VersionUtils. DownloadableAsset.SupportsCurrentVersion
 * compares the float form against an asset's version range.
 */
using UnityEngine;

/// <summary>
/// Holds our base version information
/// </summary>
public class VersionNumber : ZalviZo.Singleton<VersionNumber>
{
  [SerializeField] int m_versionNumber = 0;
  [SerializeField] int m_versionNumberMinor = 0;
  [SerializeField] int m_perforceChangeListNumber = 0;

  public int GetMajorVersion()
  {
    return m_versionNumber;
  }

  public int GetMinorVersion()
  {
    return m_versionNumberMinor;
  }

  public int GetPerforceChangelistNumber()
  {
    return m_perforceChangeListNumber;
  }

  /// <summary>
  /// Changes only this runtime value.
  /// </summary>
  public void SetPerforceChangelist(int p4c)
  {
    m_perforceChangeListNumber = p4c;
  }

  // ex: v1.1
  public string GetVersionString()
  {
    return VersionUtils.GetVersionString(m_versionNumber, m_versionNumberMinor);
  }

  /// <summary>
  /// DownloadableAsset compares this value with a 0.0005 margin.
  /// </summary>
  public float GetVersionFloatingPointNumber()
  {
    return VersionUtils.GetVersionFloatingPointNumber(m_versionNumber, m_versionNumberMinor);
  }

  void Awake()
  {
  }
}
