/*
 * Holds editable settings for crossword import: folder paths, the latter containing a {LANGUAGE}
 * token, and a minimum, maximum and percentage for letters filled in.
 */
using UnityEngine;
using System.IO.Compression;
using UnityEngine.SceneManagement;

public class CrosswordImportSettings : ScriptableObject
{
	[SerializeField]
	public bool m_addFilledLetters;

	[SerializeField]
	public string m_importPath = "Import/";

	[SerializeField]
	public string m_exportPath = "Import/{LANGUAGE}/";

	[SerializeField]
	public int m_filledLettersMin = 4;

	[SerializeField]
	public int m_filledLettersMax = 10;

	[SerializeField]
	public float m_filledLettersPercent = 18;
}
