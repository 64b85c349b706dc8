/*
 * Loads the scene at build index 2 when the bound input action is performed while the player is
 * inside this object's trigger. Trigger enter and exit by an object tagged "Player" set and clear
 * the proximity flag, so presses elsewhere do nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

public class PlayerShipManager : MonoBehaviour
{
    [SerializeField] private BoxCollider boxCollider;
    private bool playerIsClose;
    [SerializeField] private InputActionReference playerInput;

    private void OnEnable()
    {
        playerInput.action.performed += ManagePlayerInputC;
        playerInput.action.Enable();
        
    }

    private void ManagePlayerInputC(InputAction.CallbackContext context)
    {
        if (playerIsClose)
        {
            SceneManager.LoadScene(2);
        }
    }

    private void OnDisable()
    {
        // Removes the handler added in OnEnable so it is not added twice when the object is
        // enabled again.
        playerInput.action.performed -= ManagePlayerInputC;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerIsClose = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerIsClose = false;
        }
    }
}
