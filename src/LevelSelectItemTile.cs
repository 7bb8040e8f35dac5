/*
 * Sets up one level tile showing a letter, a colour or both, dimmed when the level is locked.
 */
using UnityEngine;

public class LevelSelectItemTile : MonoBehaviour
{
    [SerializeField]
    private tk2dTextMesh m_textMesh;
    [SerializeField]
    private tk2dSprite m_sprite;
    [SerializeField]
    private float m_lockedAlpha = 0.5f;

    public void SetUp(char letter, Color color, bool showLetter, bool showColor, bool isUnlocked)
    {
        m_textMesh.text = letter.ToString().ToUpper();
        m_textMesh.gameObject.SetActive(showLetter);
        Color textColor = m_textMesh.color;
        // Locked tiles get m_lockedAlpha, 0.5 by default; unlocked text keeps its current alpha.
        textColor.a = isUnlocked ? textColor.a : m_lockedAlpha;
        m_textMesh.color = textColor;

        // The sprite uses the text's resulting alpha rather than the passed colour's own alpha, so
        // both stay matched.
        color.a = isUnlocked ? textColor.a : m_lockedAlpha;
        m_sprite.color = color;
        m_sprite.gameObject.SetActive(showColor);
    }

    public void Hide()
    {
        m_textMesh.gameObject.SetActive(false);
        m_sprite.gameObject.SetActive(false);
    }
}
