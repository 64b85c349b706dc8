/*
 * Opens and closes the trading menu when the player presses a bound input while standing inside
 * this object's trigger. Trigger enter and exit set playerIsClose, and the input callback calls
 * changeVisibility only while that flag is true. Leaving the trigger or disabling the object hides
 * the menu if it is showing. The callback is attached in OnEnable and detached in OnDisable.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class MerchantManager : MonoBehaviour
{ 
    private BoxCollider boxCollider;
    private bool playerIsClose;

    [SerializeField]
    private InputActionReference playerInput;

    private TradingMenuManager tradingMenuManager;

    void Start()
    {
        boxCollider = gameObject.GetComponent<BoxCollider>();
        if (!boxCollider) Debug.LogError("didnt find boxCollider");

        tradingMenuManager = FindObjectOfType<TradingMenuManager>();
        if (!tradingMenuManager) Debug.LogError("didnt find tradingMenuManager");
    }

    // Subscribe to inputs when the object is enabled
    private void OnEnable()
    {
        playerInput.action.performed += ManagePlayerInput;
        playerInput.action.Enable();
    }

    private void ManagePlayerInput(InputAction.CallbackContext c)
    {
        if (playerIsClose)
        {
            tradingMenuManager.changeVisibility();
        }
    }

    // unsubscribe when the object is disabled
    private void OnDisable()
    {
        // The null check covers a manager that Start never found. The active check leaves an
        // already hidden menu alone.
        if(tradingMenuManager && tradingMenuManager.TradingMenuObject.activeSelf)
        {
            tradingMenuManager.changeVisibility();
        }
        playerInput.action.performed -= ManagePlayerInput;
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
            // Only a showing menu is closed, so walking away from a merchant with the menu hidden
            // changes nothing.
            if (tradingMenuManager.TradingMenuObject.activeSelf)
            {
                tradingMenuManager.changeVisibility();
            }
        }
    }
}
