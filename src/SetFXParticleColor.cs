/*
 * Sets the start colour of each listed particle system to the swatch tint at the configured index;
 * only particles emitted afterwards change.
 */
using ZalviZo;
using UnityEngine;


public class SetFXParticleColor : SetFXProperty
{
    [SerializeField]
    private ParticleSystem[] m_particleSystems;
    [SerializeField]
    private int m_swatchIndex;

    public override void SetProperties(ColorGroup.ColorSwatch color, int associatedValue)
    {
        SetColor(color);
    }

    public void SetColor(ColorGroup.ColorSwatch colorRef)
    {
        foreach (ParticleSystem particleSystem in m_particleSystems)
        {
            particleSystem.startColor = colorRef.GetTintColor(m_swatchIndex);
        }
    }
}
