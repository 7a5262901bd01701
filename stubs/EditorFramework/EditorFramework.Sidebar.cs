// Stand-in for the toolkit: EditorFramework's inheritable sidebar value (a value that a template may override, with change listeners).
using System.Runtime.CompilerServices;

namespace EditorFramework.Sidebar
{
    // MoonGlasses' InheritableValuePatch rewrites the constructor, CanValueBeOverridden, HasValueChangedSubscriptions,
    // Register, Unregister and CallValueChanged over the fields m_CanOverrideDelegate and m_ValueChangedListeners.
    public class InheritableValue<T>
    {
        public Action<T, T> m_ValueChangedListeners;

        private Func<bool> m_CanOverrideDelegate;

        private T m_Value;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public InheritableValue()
        {
            m_Value = default;
        }

        public InheritableValue(T value, Func<bool> canOverride)
        {
            m_Value = value;
            m_CanOverrideDelegate = canOverride;
        }

        public T Value
        {
            get => m_Value;
            set
            {
                var oldValue = m_Value;
                m_Value = value;
                CallValueChanged(oldValue, value);
            }
        }

        public bool CanValueBeOverridden
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => m_CanOverrideDelegate == null || m_CanOverrideDelegate();
        }

        public bool HasValueChangedSubscriptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => m_ValueChangedListeners != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Register(Action<T, T> listener)
        {
            m_ValueChangedListeners += listener;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Unregister(Action<T, T> listener)
        {
            m_ValueChangedListeners -= listener;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CallValueChanged(T oldValue, T newValue)
        {
            m_ValueChangedListeners?.Invoke(oldValue, newValue);
        }
    }
}
