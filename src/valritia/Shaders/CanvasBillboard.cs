using UnityEngine;
using UnityEngine.UI;

public class CanvasBillboard : MonoBehaviour
{
    Camera mainCamera;
    // Start is called before the first frame update
    void Start()
    {
        // FindObjectOfType returns any active camera, not necessarily Camera.main.
        mainCamera = FindObjectOfType<Camera>();
        if (!mainCamera)
        {
            Debug.LogError("didnt find mainCamera");
        }
    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(2 * transform.position - mainCamera.transform.position, Vector3.up); // its back to the camera, so its face is seen
    }
    
}
