/*
 * Finds the entry whose swatch equals the given one and writes its two colours to each text mesh
 * as color and color2. If no entry matches, the meshes keep their current colours.
 */
using ZalviZo;
using System;
using UnityEngine;

public class SetFXTextGradient : SetFXProperty
{
    [SerializeField]
    private tk2dTextMesh[] m_textMeshes;
    [SerializeField]
    private EffectGradientRef[] m_effectColors;

    public override void SetProperties(ColorGroup.ColorSwatch color, int associatedValue)
    {
        SetColor(color);
    }

    public void SetColor(ColorGroup.ColorSwatch colorRef)
    {
        foreach (EffectGradientRef cr in m_effectColors)
        {
            // The first match wins; later entries for the same swatch are never reached.
            if (cr.m_colorRef == colorRef)
            {
                foreach (tk2dTextMesh tm in m_textMeshes)
                {
                    tm.color = cr.m_colorSetting1;
                    tm.color2 = cr.m_colorSetting2;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Pairs a swatch with two colours, both white by default.
    /// </summary>
    [Serializable]
    public class EffectGradientRef
    {
        [SerializeField]
        public ColorGroup.ColorSwatch m_colorRef;
        [SerializeField]
        public Color m_colorSetting1 = Color.white;
        [SerializeField]
        public Color m_colorSetting2 = Color.white;
    }
}
