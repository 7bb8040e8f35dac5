/*
 * Formats the associated value with the configured format string and writes the result to every
 * label; the swatch is ignored.
 */
using ZalviZo;
using UnityEngine;

public class SetFXValue : SetFXProperty
{
    [SerializeField]
    private tk2dTextMesh[] m_labels;
    [SerializeField]
    private string m_format;
    [SerializeField]
    private bool m_inludeSign;

    public override void SetProperties(ColorGroup.ColorSwatch color, int associatedValue)
    {
        SetValue(associatedValue);
    }

    public void SetValue(int value)
    {
        string s = string.Empty;
        // For example, a format of "+{0}" with a value of 5 gives "+5"; a null format makes
        // string.Format throw.
        s += string.Format(m_format, value);
        foreach (tk2dTextMesh label in m_labels)
        {
            label.text = s;
            // Commit rebuilds the text mesh so the new text appears.
            label.Commit();
        }
    }
}
