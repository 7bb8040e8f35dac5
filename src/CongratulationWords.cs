/*
 * Each time the object is enabled, one configured named text is picked at random and shown
 * upper-cased. Random.Range with ints excludes the array length, so every pick is a valid index.
 */
using Random = UnityEngine.Random;
using UnityEngine;

public class CongratulationWords : MonoBehaviour
{
    [SerializeField] private tk2dTextMesh m_textMesh;
    [SerializeField] [NamedText] private string[] m_congratulationNamedText;
    private void OnEnable()
    {
        int namedIndex = Random.Range(0, m_congratulationNamedText.Length);
        m_textMesh.text =
            ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(
            m_congratulationNamedText[namedIndex]).ToUpper();
    }
}
