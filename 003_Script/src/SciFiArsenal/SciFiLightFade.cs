/*
 * Fades the Light on this GameObject in a straight line to zero over life seconds, and destroys
 * the object afterwards if killAfterLife is set. If there is no Light, nothing happens except a
 * log message.
 */
using UnityEngine;

namespace SciFiArsenal
{
    public class SciFiLightFade : MonoBehaviour
    {

        private Light li;

        [Header("Seconds to dim the light")]
        public float life = 0.2f;
        public bool killAfterLife = true;
        private float initIntensity;

        // Use this for initialization
        void Start()
        {
            if (gameObject.GetComponent<Light>())
            {
                li = gameObject.GetComponent<Light>();
                initIntensity = li.intensity;
            }
            else
            {
                print("No light object found on " + gameObject.name);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (gameObject.GetComponent<Light>())
            {

                // Each frame removes the fraction deltaTime/life of the starting intensity. For
                // example, with intensity 2, life 0.2 and a 0.02 s frame, each frame removes 0.2,
                // so the light reaches zero after about 10 frames.
                li.intensity -= initIntensity * (Time.deltaTime / life);

                if (killAfterLife)
                {
                    if (li.intensity <= 0.0f)
                    {
                        Destroy(gameObject);
                    }
                }
            }
        }
    }
}
