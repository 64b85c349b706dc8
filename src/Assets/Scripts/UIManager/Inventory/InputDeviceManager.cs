/*
 * Tracks whether the player last used a gamepad or mouse and keyboard by listening to every input
 * action change through InputSystem.onActionChange. Awake subscribes and OnDestroy unsubscribes.
 * For each performed action, OnActionChange updates CurrentGameDevice. Only on an actual switch
 * does it hide or show the system cursor and toggle virtualCursor, so repeated input from the same
 * device does nothing.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class InputDeviceManager : MonoBehaviour
{
    // Call this function to initialize input actions you want to receive listeners from
    private void Awake()
    {
        InputSystem.onActionChange += OnActionChange;
    }

    private void OnDestroy()
    {
        InputSystem.onActionChange -= OnActionChange;
    }

    [SerializeField]
    private GameObject virtualCursor;

    public Constants.GameDevice CurrentGameDevice = Constants.GameDevice.MouseKeyboard;

    private void OnActionChange(object arg1, InputActionChange change)
    {
        // Are we receiving a performed change and the first parameter is an InputAction?
        if (change == InputActionChange.ActionPerformed && arg1 is InputAction)
        {
            // Cast first parameter to an input action
            var receivedInputAction = arg1 as InputAction;

            // Input from the device named VirtualMouse is ignored, so moving the virtual cursor
            // cannot flip the mode back to mouse and keyboard.
            if (receivedInputAction.activeControl.device.displayName == "VirtualMouse") return;

            if (receivedInputAction.activeControl.device is Gamepad && receivedInputAction.name != "Navigate")
            {
                if(CurrentGameDevice != Constants.GameDevice.Gamepad)
                {
                    CurrentGameDevice = Constants.GameDevice.Gamepad;
                    Cursor.visible = false;
                    virtualCursor.SetActive(true);
                }
            }
            else
            {
                // An action named Navigate never changes the device in either branch.
                if(receivedInputAction.name != "Navigate")
                {
                    if (CurrentGameDevice != Constants.GameDevice.MouseKeyboard)
                    {
                        CurrentGameDevice = Constants.GameDevice.MouseKeyboard;
                        Cursor.visible = true;
                        virtualCursor.SetActive(false);
                    }
                }
            }     
        }
    }
}
