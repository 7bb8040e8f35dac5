/*
 * Sets every listed tk2d sprite's colour to the swatch tint at the configured index; the
 * associated value is ignored.
 */
using UnityEngine;

public class SetSpriteColor : SetFXProperty
{
    [SerializeField]
    private tk2dSprite[] m_sprites;
    [SerializeField]
    private int m_swatchIndex;

    public override void SetProperties(ColorGroup.ColorSwatch color, int associatedValue)
    {
        SetColor(color);
    }

    public void SetColor(ColorGroup.ColorSwatch colorRef)
    {
        foreach (tk2dSprite sprite in m_sprites)
        {
            sprite.color = colorRef.GetTintColor(m_swatchIndex);
        }
    }
}
