using ZALLELOR.Extensions;

namespace LanmeNix {
    /// <summary>
    /// One recorded value and the kind of value it is.
    /// </summary>
    public class Value {
        public Value(ValueTypes eValueType) {
            ValueType = eValueType;
        }

        public ValueTypes ValueType { get; private set; }

        public object ValueObject { get; set; }

        /// <summary>The display name of the kind, then the value, e.g. "Zündung: True".</summary>
        public override string ToString() {
            return ValueType.DisplayName() + ": " + ValueObject;
        }
    }
}
