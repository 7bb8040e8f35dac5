// The stand-in engine: plays the part of Unity that the game relies on.
namespace UnityEngine { }
