/*
 * Loops a fill animation forever from the Start coroutine: each cycle picks a fill direction and
 * colour pair, fills over time, then waits m_colorWait seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class LoadingCircleEffect : MonoBehaviour
{
    [SerializeField]
    private float m_animSpeed;
    [SerializeField]
    private float m_colorWait;

    [SerializeField]
    private Color[] m_colors;
    [SerializeField]
    private Vector2[] m_directions;

    [SerializeField]
    private AnimateFillShader m_fillShaderAnimator;

    private IEnumerator Start()
    {
        int currentColor = 0;

        while(true)
        {
            // Colour indices use m_directions.Length as the modulus, so m_colors needs at least
            // that many entries; with 3 directions, the first cycle uses direction 1 and colours 2
            // and 1.
            currentColor++;

            float fill = 0.0f;

            m_fillShaderAnimator.SetFillPosition(m_directions[currentColor % m_directions.Length]);
            m_fillShaderAnimator.SetColors(m_colors[(currentColor + 1) % m_directions.Length], m_colors[currentColor % m_directions.Length]);
            m_fillShaderAnimator.SetFillProgress(0.0f);
            
            while(fill < 1.0f)
            {
                fill += Time.deltaTime * m_animSpeed;

                yield return null;
                // Progress sent to the shader is doubled, reaching 2 while fill reaches 1; with
                // m_animSpeed 2, one fill takes about half a second.
                m_fillShaderAnimator.SetFillProgress(fill * 2.0f);
            }

            m_fillShaderAnimator.SetFillProgress(2.0f);

            yield return new WaitForSeconds(m_colorWait);
        }
    }
}
