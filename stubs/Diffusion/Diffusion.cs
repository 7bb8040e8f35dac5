// Stands in for the Diffusion sharing plugin's component, the prefab type SocialSharer holds (no member is called).
using UnityEngine;

public class Diffusion : MonoBehaviour
{
}
