// Stand-in for the Input System package: actions bound to one control path; the host sets control values.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            internal InputAction m_Action;

            public TValue ReadValue<TValue>() where TValue : struct
            {
                return m_Action.ReadValue<TValue>();
            }
        }

        readonly InputActionType type;
        // The one control path this action is bound to, e.g. "<Mouse>/delta".
        internal readonly string binding;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;
        internal Vector2 m_Value;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.type = type;
            this.binding = binding;
        }

        public void Enable()
        {
            if (!InputSystem.s_Enabled.Contains(this))
            {
                InputSystem.s_Enabled.Add(this);
            }
        }

        public void Disable()
        {
            InputSystem.s_Enabled.Remove(this);
        }

        // A float reads the x of the stored value; a button reads 1 while pressed.
        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (typeof(TValue) == typeof(float))
            {
                return (TValue)(object)m_Value.x;
            }
            return (TValue)(object)m_Value;
        }

        internal void Set(Vector2 value)
        {
            bool wasActive = m_Value.x != 0 || m_Value.y != 0;
            m_Value = value;
            var context = new CallbackContext { m_Action = this };
            if (value.x != 0 || value.y != 0)
            {
                // A button is performed once per press; a value on every non-zero change.
                if (type == InputActionType.Value || !wasActive)
                {
                    performed?.Invoke(context);
                }
            }
            else if (wasActive)
            {
                canceled?.Invoke(context);
            }
        }
    }

    public static class InputSystem
    {
        internal static readonly List<InputAction> s_Enabled = new List<InputAction>();

        // Host-side: the control at controlPath now reads value (a button: 1 pressed, 0 released).
        public static void SetControl(string controlPath, float value)
        {
            SetControl(controlPath, new Vector2(value, 0));
        }

        // Host-side: as above for a stick or a delta.
        public static void SetControl(string controlPath, Vector2 value)
        {
            foreach (var action in s_Enabled.ToArray())
            {
                if (action.binding == controlPath)
                {
                    action.Set(value);
                }
            }
        }

        // Host-side: Host.Clear forgets every enabled action.
        internal static void Clear()
        {
            s_Enabled.Clear();
        }
    }
}
