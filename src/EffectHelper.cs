/*
 * Spawns effect prefabs under one shared parent, either from the pool or by instantiating them,
 * and keeps a list of them so that Clear can release them all together. SpawnFX places each object
 * at the origin and drops it onto the parent's plane. It then passes the resolved origin and
 * destination, flattened to the parent's z, to any FXTrigger on the object, and copies the
 * parent's layer to every child. Update prunes destroyed objects from the list every frame.
 */
using ZalviZo;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EffectHelper : Singleton<EffectHelper>
{
    /// <summary>
    /// Parent for every spawned effect; its world z and its layer are copied onto each effect in
    /// SpawnFX.
    /// </summary>
    [SerializeField]
    private Transform m_fxHierarchyGame;

    /// <summary>
    /// Effects spawned and not yet cleared; SpawnFX adds an object only if it is not already
    /// listed.
    /// </summary>
    private List<GameObject> m_currentFX = new List<GameObject>();

    /// <summary>
    /// Chooses pool or Instantiate in SpawnFX and, to match, ReturnToPool or Destroy in Clear.
    /// </summary>
    [SerializeField]
    private bool m_usePooling;


    // Use this for initialization
    void Awake()
    {
    }

    /// <summary>
    /// A null transform resolves to the world origin, so a missing origin or destination means
    /// (0,0,0) instead of an exception.
    /// </summary>
    public Vector3 ResolveTransform(Transform tf)
    {
        if (tf == null)
        {
            return Vector3.zero;
        }
        else
        {
            return tf.position;
        }

    }

    public GameObject SpawnFX(GameObject fxPrefab, Transform origin, Transform destination, ColorGroup.ColorSwatch color, float time, int associatedValue)
    {
        GameObject go = m_usePooling ? Singleton<PoolManager>.Instance.GetFromPool(fxPrefab) : Instantiate(fxPrefab) as GameObject;
        go.transform.parent = m_fxHierarchyGame;
        go.transform.localScale = Vector3.one;
        Vector3 originPos = ResolveTransform(origin);
        go.transform.position = originPos;
        go.transform.localRotation = Quaternion.identity;
        // Keeps the local x and y that the world placement produced and sets local z to zero, so
        // the effect sits in the parent's plane.
        go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0.0f);
        FXTrigger fx = go.GetComponent<FXTrigger>();
        if (fx != null)
        {
            Vector3 originResolved = ResolveTransform(origin);
            Vector3 targetResolved = ResolveTransform(destination);
            // Both endpoints take the parent's world z; for example, a destination at (4,1,-3)
            // under a parent at z 2 becomes (4,1,2).
            targetResolved.z = go.transform.parent.transform.position.z;
            originResolved.z = go.transform.parent.transform.position.z;
            fx.TriggerEffect(originResolved, targetResolved, time, color, associatedValue);
        }
        LayerHelpers.SetLayerInChildren(go.transform.parent.gameObject.layer, go.transform);
        // The check stops a pooled object that is handed out again from being listed twice.
        if (!m_currentFX.Contains(go))
        {
            m_currentFX.Add(go);
        }
        return go;
    }

    public void Clear()
    {
        foreach (GameObject fx in m_currentFX)
        {
            // Inactive and destroyed entries are not released here; the Clear below simply drops
            // them from the list.
            if (fx != null && fx.activeSelf)
            {
                if (m_usePooling)
                {
                    Singleton<PoolManager>.Instance.ReturnToPool(fx);
                }
                else
                {
                    Destroy(fx);
                }
            }
        }
        m_currentFX.Clear();
    }

    void Update()
    {
        // Destroyed Unity objects compare equal to null, so this drops effects that were destroyed
        // elsewhere.
        m_currentFX.RemoveAll(delegate(GameObject t)
        {
            return t == null;
        });
    }
}
