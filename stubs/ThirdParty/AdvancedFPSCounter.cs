// Stand-in for Advanced FPS Counter's AFPSCounter component (third-party Unity plug-in, namespace
// CodeStage.AdvancedFPSCounter), whose enums the project keeps in 003_Script/src/CodeStage. Called members only: the
// static Instance (the counter of the scene, set when it wakes and cleared when it is destroyed). Measuring and showing
// the frame rate is display only and left out.
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
    public class AFPSCounter : MonoBehaviour
    {
        public static AFPSCounter Instance { get; private set; }

        void Awake() { if (Instance == null) Instance = this; }
        void OnDestroy() { if (Instance == this) Instance = null; }
    }
}
