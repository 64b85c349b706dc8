using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Transform player;
    [SerializeField] private Vector3 offset = new Vector3(0, 18, -14);

    // follow after everything has moved this frame
    void LateUpdate()
    {
        if (player)
        {
            transform.position = player.position + offset;
        }
    }
}
