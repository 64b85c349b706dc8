// Plain stand-in for Unity's Input System (UnityEngine.InputSystem and its .Controls, .UI, .LowLevel parts):
// actions that the host performs from a device, and the virtual mouse.
using System;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public InputAction(string name) { this.name = name; }
        public string name { get; }
        public bool enabled { get; private set; }
        public InputControl activeControl { get; private set; }
        public event Action<CallbackContext> performed;
        object value;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;
        /// <summary>
        /// A stored value of another type gives default here, whereas Unity throws when TValue does
        /// not match the control's value type.
        /// </summary>
        public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;

        internal void Perform(InputDevice device, object newValue)
        {
            if (newValue != null) value = newValue;
            if (!enabled) return;
            activeControl = new InputControl { device = device, name = name };
            InputSystem.Raise(this);
            if (performed == null) return;
            foreach (Action<CallbackContext> call in performed.GetInvocationList())
            {
                try { call(new CallbackContext { control = activeControl }); }
                catch (Exception e) { Debug.LogError("performed of " + name + ": " + e); }
            }
        }

        public struct CallbackContext
        {
            public InputControl control { get; internal set; }
        }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }
        public static InputActionReference Create(InputAction action)
        {
            InputActionReference reference = CreateInstance<InputActionReference>();
            reference.action = action;
            reference.name = action.name;
            return reference;
        }
    }

    public enum InputActionChange { ActionPerformed }

    public static class InputSystem
    {
        public static event Action<object, InputActionChange> onActionChange;

        internal static void Raise(InputAction action)
        {
            if (onActionChange == null) return;
            foreach (Action<object, InputActionChange> call in onActionChange.GetInvocationList())
            {
                try { call(action, InputActionChange.ActionPerformed); }
                catch (Exception e) { Debug.LogError("onActionChange: " + e); }
            }
        }
    }

    public class InputControl
    {
        public InputDevice device { get; internal set; }
        public string name { get; internal set; }
        public string displayName { get; internal set; }
        public override string ToString() => "/" + device.displayName + "/" + name;
    }

    public class InputControl<TValue> : InputControl where TValue : struct
    {
        public TValue value { get; internal set; }
    }

    public class InputDevice : InputControl
    {
        internal InputDevice(string displayName) { this.displayName = displayName; name = displayName; device = this; }
    }

    public class Keyboard : InputDevice
    {
        Keyboard() : base("Keyboard") { }
        /// <summary>
        /// This is always present, whereas in Unity Keyboard.current is null when no keyboard is
        /// connected.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();
    }

    public class Gamepad : InputDevice
    {
        Gamepad() : base("Gamepad") { }
        /// <summary>
        /// This is always present, whereas in Unity Gamepad.current is null when no gamepad is
        /// connected.
        /// </summary>
        public static Gamepad current { get; } = new Gamepad();
    }

    public class Mouse : InputDevice
    {
        internal Mouse(string displayName) : base(displayName) { position = new Vector2Control { device = this, name = "position" }; }
        public Vector2Control position { get; }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control : InputControl<Vector2> { }
}

namespace UnityEngine.InputSystem.UI
{
    public class VirtualMouseInput : MonoBehaviour
    {
        [NonSerialized] Mouse mouse;
        public Mouse virtualMouse => mouse ??= new Mouse("VirtualMouse");
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public static class InputState
    {
        public static void Change<TValue>(InputControl<TValue> control, TValue value) where TValue : struct => control.value = value;
    }
}
