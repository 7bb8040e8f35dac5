/*
 * Shows the current version string in a tk2d text mesh, refreshed every frame.
 */
using UnityEngine;

public class DisplayVersionNumber : MonoBehaviour {

    [SerializeField]
    private tk2dTextMesh m_textMesh;

    void Update()
    {
        {
            m_textMesh.text = ZalviZo.Singleton<VersionNumber>.Instance.GetVersionString();
        }
    }
}
