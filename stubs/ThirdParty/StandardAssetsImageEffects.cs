// Stand-in for Unity Standard Assets' Bloom image effect (namespace UnityStandardAssets.ImageEffects). The game only
// finds, adds, copies and enables/disables it; the effect itself is rendering and left out.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Bloom : MonoBehaviour { }
}
