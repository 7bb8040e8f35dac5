/*
 * Base for effects that EffectHelper and GameFX find on a spawned object and start with two
 * endpoints, a duration, a swatch and a value.
 */
using UnityEngine;


public abstract class FXTrigger : MonoBehaviour
{

    public abstract void TriggerEffect(Vector3 origin, Vector3 target, float time, ColorGroup.ColorSwatch fxColour, int associatedValue);

}
