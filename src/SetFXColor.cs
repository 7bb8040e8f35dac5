/*
 * Applies the swatch's tint at the configured index to each renderer's material, as both
 * "_TintColor" and the main colour.
 */
using UnityEngine;


public class SetFXColor : SetFXProperty
{
    [SerializeField]
    private Renderer[] m_fxRenderers;
    [SerializeField]
    private int m_swatchIndex;

    public override void SetProperties(ColorGroup.ColorSwatch color, int associatedValue)
    {
        SetColor(color);
    }

    public void SetColor(ColorGroup.ColorSwatch colorRef)
    {
        foreach (Renderer r in m_fxRenderers)
        {
            // Reading material gives the renderer its own material instance, so the shared
            // material is left unchanged.
            r.material.SetColor("_TintColor", colorRef.GetTintColor(m_swatchIndex));
            r.material.color = colorRef.GetTintColor(m_swatchIndex);
        }
    }
}
