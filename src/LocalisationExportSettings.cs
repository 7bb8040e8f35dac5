/*
 * Asset storing a list of language names and named export groups, each listing the strings it
 * exports.
 */
using UnityEngine;

public class LocalisationExportSettings : ScriptableObject {
	[SerializeField]
	public string[] m_languages;
	
    [System.Serializable]
	public class ExportSetting
	{
		[SerializeField]  public string m_exportName;
		[SerializeField]  public string[] m_toExport;
	}
	
	[SerializeField]
	public ExportSetting[] m_exportSettings;
}
