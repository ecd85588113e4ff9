// Stand-in for Unity's Input System package (Unity cannot be had here): an action holds the value
// that a device last gave it. SetValue, Press and Release are the stand-in's own, with which the
// example and the tests act as the device; nothing fires before Enable.
using System;

namespace UnityEngine.InputSystem
{
    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }
        public static InputActionReference Create(InputAction action) => new() { action = action };
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            public bool started, canceled;
        }

        public event Action<CallbackContext> started, canceled;
        bool enabled;
        object value;

        public void Enable() => enabled = true;
        public TValue ReadValue<TValue>() where TValue : struct => enabled && value is TValue v ? v : default;

        public void SetValue(object value) => this.value = value;
        public void Press()
        {
            if (enabled) started?.Invoke(new CallbackContext { started = true });
        }
        public void Release()
        {
            if (enabled) canceled?.Invoke(new CallbackContext { canceled = true });
        }
    }
}
