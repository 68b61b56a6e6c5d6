// Stand-in for Unity's Input System (UnityEngine.InputSystem): on-screen controls write the value of their control
// path; an InputAction bound to that path reads it while enabled.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        internal static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        private readonly string m_Binding;

        public InputAction(string name = null, string binding = null) { m_Binding = binding; }

        public bool enabled { get; private set; }
        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        public TValue ReadValue<TValue>() where TValue : struct =>
            enabled && m_Binding != null && s_Values.TryGetValue(m_Binding, out var v) && v is TValue value ? value : default;
    }
}

namespace UnityEngine.InputSystem.Layouts
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InputControlAttribute : Attribute
    {
        public string layout;
    }
}

namespace UnityEngine.InputSystem.OnScreen
{
    public abstract class OnScreenControl : MonoBehaviour
    {
        protected abstract string controlPathInternal { get; set; }

        protected void SendValueToControl<TValue>(TValue value) where TValue : struct =>
            InputAction.s_Values[controlPathInternal] = value;

        // Unity resets the control when its on-screen control goes away.
        protected virtual void OnDisable() => InputAction.s_Values.Remove(controlPathInternal ?? "");
    }
}

namespace UnityEngine.InputSystem.Switch
{
    // Unity's Switch controller support: nothing here is called, the namespace is imported.
    internal sealed class SwitchProControllerHID { }
}
