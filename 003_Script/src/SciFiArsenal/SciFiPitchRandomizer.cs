/*
 * On start, scales the AudioSource pitch by a random factor within ±randomPercent percent; the
 * default of 10 gives a factor from 0.9 to 1.1.
 */
using UnityEngine;

namespace SciFiArsenal
{
    public class SciFiPitchRandomizer : MonoBehaviour {

        public float randomPercent = 10;

        void Start()
        {
            transform.GetComponent<AudioSource>().pitch *= 1 + Random.Range(-randomPercent / 100, randomPercent / 100);
        }
     
    }
}
