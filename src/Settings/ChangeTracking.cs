/*
 * Holds one setting value next to its last accepted value and reports a change when they differ by
 * Equals. AcceptChanges makes the current value the baseline, and RejectChanges restores it.
 */
using System.ComponentModel;

namespace QuareFen.Presentation.Settings
{
    public class ChangeTracking<T> : IRevertibleChangeTracking
    {
        private T acceptedValue;
        /// <summary>
        /// A public field that callers write directly; IsChanged compares it anew on each read.
        /// </summary>
        public T Value;

        public ChangeTracking(T initialValue)
        {
            this.acceptedValue = Value = initialValue;
        }

        public bool IsChanged
        {
            get
            {
                bool valueChanged = false;

                // A null accepted value cannot call Equals, so change then means only that Value is
                // no longer null.
                if (acceptedValue == null)
                {
                    valueChanged = Value != null;
                }
                else
                {
                    // Relies on the accepted value's Equals, so for types without value equality,
                    // assigning a new but equal-looking instance still counts as a change.
                    valueChanged = !acceptedValue.Equals(Value);
                }

                return valueChanged;
            }
        }

        public void AcceptChanges()
        {
            acceptedValue = Value;
        }

        public void RejectChanges()
        {
            Value = acceptedValue;
        }
    }
}
