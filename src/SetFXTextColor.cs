/*
 * Sets every listed tk2d text mesh's colour to the swatch tint at the configured index; the
 * associated value is ignored.
 */
using UnityEngine;

public class SetFXTextColor : SetFXProperty
{
    [SerializeField]
    private tk2dTextMesh[] m_textMeshes;
    [SerializeField]
    private int m_swatchIndex;

    public override void SetProperties(ColorGroup.ColorSwatch color, int associatedValue)
    {
        SetColor(color);
    }

    public void SetColor(ColorGroup.ColorSwatch colorRef)
    {
        foreach (tk2dTextMesh tm in m_textMeshes)
        {
            tm.color = colorRef.GetTintColor(m_swatchIndex);
        }
    }
}
