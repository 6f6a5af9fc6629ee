/*
 * Carries a variable's new and prior value to change handlers; both are fixed when constructed.
 */
using System;


namespace SOLRELIO.Data
{
    public class ValueChangedEventArgs : EventArgs {
        public object Value { get; private set; }
        public object OldValue { get; private set; }
        public ValueChangedEventArgs(object value, object oldValue) {
            this.OldValue = oldValue;
            this.Value = value;
        }
    }
}
