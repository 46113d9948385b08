using UnityEngine;
using UnityEngine.UI;

public class Rotation : MonoBehaviour
{
    public RectTransform image;

    public float speed = 10f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Rotates by speed degrees each frame, so the spin rate follows the frame rate.
        image.Rotate(Vector3.forward * speed);
    }

    private void OnEnable()
    {
        // Each time it is enabled the spinner starts again from upright.
        image.localRotation = Quaternion.identity;
    }
}
