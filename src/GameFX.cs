/*
 * Spawns the hint effect prefab under its own parent and starts its trigger from start to end,
 * with a fixed duration and a value of zero. Both points take the parent's world z. Unlike
 * EffectHelper, GameFX does not track what it spawns, so nothing here returns or destroys the
 * objects.
 */
using ZalviZo;
using UnityEngine;

public class GameFX : Singleton<GameFX>
{
    [SerializeField]
    private GameObject m_hintFXPrefab;
    [SerializeField]
    private Transform m_fxHierarchy;
    [SerializeField]
    private bool m_usePooling = true;
    [SerializeField]
    private float m_hintFXDuration = 0.5f;

    public void DoHintFX(Vector3 start, Vector3 end, ColorGroup.ColorSwatch colors)
    {
        GameObject go = m_usePooling ? Singleton<PoolManager>.Instance.GetFromPool(m_hintFXPrefab) : Instantiate(m_hintFXPrefab) as GameObject;
        go.transform.parent = m_fxHierarchy;
        go.transform.localScale = Vector3.one;
        go.transform.position = start;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0.0f);
        FXTrigger fx = go.GetComponent<FXTrigger>();
        if (fx != null)
        {
            Vector3 originResolved = start;
            Vector3 targetResolved = end;
            targetResolved.z = go.transform.parent.transform.position.z;
            originResolved.z = go.transform.parent.transform.position.z;
            fx.TriggerEffect(originResolved, targetResolved, m_hintFXDuration, colors, 0);
        }

    }


}
