/*
 * Tints every listed tk2d base sprite with the swatch's tint colour at the configured index; the
 * associated value is ignored.
 */
using UnityEngine;

public class SetBaseSpriteColor : SetFXProperty
{
    [SerializeField]
    private tk2dBaseSprite[] m_sprites;
    [SerializeField]
    private int m_swatchIndex;

    public override void SetProperties(ColorGroup.ColorSwatch color, int associatedValue)
    {
        SetColor(color);
    }

    public void SetColor(ColorGroup.ColorSwatch colorRef)
    {
        foreach (tk2dBaseSprite sprite in m_sprites)
        {
            sprite.color = colorRef.GetTintColor(m_swatchIndex);
        }
    }
}
