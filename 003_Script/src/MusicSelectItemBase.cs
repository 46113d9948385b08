using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Has no behaviour of its own.
/// </summary>
public class MusicSelectItemBase : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
