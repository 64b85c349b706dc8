/*
 * Keeps a virtual cursor drawn at constant size on top of its canvas and holds the virtual mouse
 * inside the screen.
 */
using UnityEngine;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.UI;

public class VirtualMouseUI : MonoBehaviour
{
    [SerializeField] private RectTransform canvasRect;
    [SerializeField] private VirtualMouseInput virtualMouseInput;

    void Update()
    {
        // Inverse of the canvas scale: a canvas at scale 2 gives the cursor scale 0.5.
        transform.localScale = Vector3.one * (1f / canvasRect.localScale.x);
        transform.SetAsLastSibling();
    }

    private void LateUpdate()
    {
        Vector2 virtualMousePosition = virtualMouseInput.virtualMouse.position.value;
        virtualMousePosition.x = Mathf.Clamp(virtualMousePosition.x, 0f, Screen.width);
        virtualMousePosition.y = Mathf.Clamp(virtualMousePosition.y, 0f, Screen.height);
        InputState.Change(virtualMouseInput.virtualMouse.position, virtualMousePosition);
    }
}
