/*
 * Chooses the global shader LOD from a pixel read back from a render texture, then hides a
 * hierarchy once that choice is made. It registers as a loadable with no dependencies. StartLoad
 * runs the check as a coroutine, and IsLoaded stays false until SetBuggedChipset records the
 * result.
 */
using UnityEngine;
using System.Collections;
using System;

public class SetLOD : MonoBehaviour, LoadableSystem
{
    [SerializeField]
    private RenderTexture m_renderTexture;

    [SerializeField]
    private GameObject m_hierarchyToDisableOnComplete;
    private bool m_loaded;

    private bool m_switchedShaders;

    void Awake()
    {
        Shader.globalMaximumLOD = 200;
        ZalviZo.Singleton<SystemLoader>.Instance.RegisterLoadable(this, "GFXChipsetDetection");
        ZalviZo.Singleton<DebugPanel>.Instance.RegisterCallback(ShowSysInfo);
    }

    void SetBuggedChipset(bool bugged)
    {
        if (bugged)
        {
            // Shaders and subshaders with a LOD above 150 are skipped, so Unity falls back to
            // cheaper ones.
            Shader.globalMaximumLOD = 150;
        }
        else
        {
            Shader.globalMaximumLOD = 200;
        }
        m_switchedShaders = bugged;
        m_loaded = true;
        m_hierarchyToDisableOnComplete.SetActive(false);
    }

    public bool IsLoaded()
    {
        return m_loaded;
    }

    public void StartLoad()
    {
        StartCoroutine(DetermineIsBuggedChipset());
    }

    public LoadableSystem[] GetDependencies()
    {
        return new LoadableSystem[0] ;
    }

    private IEnumerator DetermineIsBuggedChipset()
    {
        // Waits until the frame has finished rendering before reading pixels back.
        yield return new WaitForEndOfFrame();
        var tex = new Texture2D(m_renderTexture.width, m_renderTexture.height, TextureFormat.ARGB32, false);
        RenderTexture.active = m_renderTexture;
        tex.ReadPixels(new Rect(0, 0, 256, 256), 0, 0);
        tex.Apply();
        var c = tex.GetPixel(128, 128);
        DebugLog.Log("Colour test: " + c.r + " " + c.g + " " + c.b + " " + c.a);
        RenderTexture.active = null;
        UnityEngine.Object.Destroy(tex);
        Vector3 vC = (new Vector3(c.r, c.g, c.b)).normalized;
        Vector3 red = (new Vector3(1f, 0f, 0f)).normalized;
        Vector3 grey = (new Vector3(1f, 1f, 1f)).normalized;
        // Compares colour direction, not brightness. Pure red scores 1 against about 0.577 and is
        // not flagged, while grey or black is flagged.
        if (Vector3.Dot(red, vC) > Vector3.Dot(grey, vC))
        {
            SetBuggedChipset(false);
        }
        else
        {
            SetBuggedChipset(true);
        }
    }

    private void ShowSysInfo()
    {
        // The debug label shows whether the lower LOD was applied.
        GUILayout.Label(SystemInfo.deviceModel + ":" + SystemInfo.graphicsDeviceName + " s?" + m_switchedShaders);
    }
}
