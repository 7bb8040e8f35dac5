/*
 * Base for components that an effect calls with a swatch and a value; both FXEnergyBolt and
 * FXStream call every setter in TriggerEffect.
 */
using UnityEngine;

public abstract class SetFXProperty : MonoBehaviour
{
    public abstract void SetProperties(ColorGroup.ColorSwatch color, int associatedValue);
}
