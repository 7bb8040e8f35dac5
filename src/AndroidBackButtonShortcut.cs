using UnityEngine;

/// <summary>
/// Simulates a click on the attached tk2dUIItem when the Android back button is pressed,
/// as long as the item, its collider and its UI camera are enabled and active.
/// </summary>
[RequireComponent(typeof(tk2dUIItem))]
public class AndroidBackButtonShortcut : MonoBehaviour
{
    tk2dUIItem m_uiItem;
    Collider m_collider;
    tk2dUICamera m_uiCamera;

    // Methods
    void Awake()
    {
        // cache components
        m_uiItem = GetComponent<tk2dUIItem>();
        m_collider = GetComponent<Collider>();
        // The camera is found once from this object's layer, so a later layer change is not picked
        // up.
        tk2dCamera toolkitCam = tk2dCamera.CameraForLayer(gameObject.layer);
        if (toolkitCam != null)
        {
            m_uiCamera = toolkitCam.GetComponent<tk2dUICamera>();
        }
    }
    
    void Update()
    {
        // just to make sure
        if (Input.GetKeyDown(KeyCode.Escape) && m_uiItem != null && m_collider != null && 
            m_uiItem.enabled == true && m_collider.enabled == true && m_uiItem.gameObject.activeInHierarchy == true && 
            m_uiCamera != null && m_uiCamera.enabled == true && m_uiCamera.gameObject.activeInHierarchy == true)
        {
            m_uiItem.SimulateClick();
        }
    }
}
