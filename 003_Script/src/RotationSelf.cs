/*
 * Spins a UI element about its z axis on each physics step, at a speed that rises and falls as a
 * sine wave.
 */
using UnityEngine;

public class RotationSelf : MonoBehaviour
{
    public float speed = 10;
    public bool isClockwise = false;

    private RectTransform rectTransform;
    private float currentPI = 0f;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        if(rectTransform)
        {
            rectTransform.localRotation = Quaternion.identity;
            // Starting at -π/2 makes sin equal -1, so the multiplier ranges from -0.1 to 1.9. With
            // speed 10 that is -1 to 19 degrees per step.
            currentPI = -Mathf.PI / 2f;
        }        
    }

    void FixedUpdate()
    {
        // Adds π per second, so one speed cycle lasts two seconds.
        currentPI += Time.fixedDeltaTime * Mathf.PI;
        if (isClockwise)
        {
            rectTransform.Rotate(Vector3.back * speed * (Mathf.Sin(currentPI) + 0.9f));
        }
        else
        {
            rectTransform.Rotate(Vector3.forward * speed * (Mathf.Sin(currentPI) + 0.9f));
        }
    }
}
