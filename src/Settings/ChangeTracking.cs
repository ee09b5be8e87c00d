using System.ComponentModel;

namespace QuareFen.Presentation.Settings
{
    /// <summary>
    /// Tracks one value against the last accepted one; Value is a public field, so edits go
    /// straight to it and IsChanged compares on every read.
    /// </summary>
    public class ChangeTracking<T> : IRevertibleChangeTracking
    {
        private T initialValue;
        public T Value;

        public ChangeTracking(T initialValue)
        {
            this.initialValue = Value = initialValue;
        }

        public bool IsChanged
        {
            get
            {
                bool valueChanged = false;

                // A null initial value cannot call Equals, so change then means only that Value is
                // no longer null.
                if (initialValue == null)
                {
                    valueChanged = Value != null;
                }
                else
                {
                    valueChanged = !initialValue.Equals(Value);
                }

                return valueChanged;
            }
        }

        public void AcceptChanges()
        {
            initialValue = Value;
        }

        public void RejectChanges()
        {
            Value = initialValue;
        }
    }
}
