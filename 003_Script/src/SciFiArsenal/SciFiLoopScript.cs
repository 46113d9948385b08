using UnityEngine;
using System.Collections;

namespace SciFiArsenal
{
    public class SciFiLoopScript : MonoBehaviour
    {

        public float loopTimeLimit = 2.0f;  //turns hide and show loop on, defines how long in between each new instance of effect is made

        public GameObject chosenEffect;
        // Use this for initialization
        void Start()
        {
            PlayEffect();
        }

        public void PlayEffect()
        {
            StartCoroutine("EffectLoop");
        }

        /// <summary>
        /// Each pass spawns one copy, keeps it for loopTimeLimit seconds, destroys it and only then
        /// starts a new coroutine, so at most one copy is alive at a time.
        /// </summary>
        IEnumerator EffectLoop()
        {
            GameObject effectPlayer = Instantiate(chosenEffect, transform.position, transform.rotation);
            yield return new WaitForSeconds(loopTimeLimit);
            Destroy(effectPlayer);
            PlayEffect();
        }
    }
}
