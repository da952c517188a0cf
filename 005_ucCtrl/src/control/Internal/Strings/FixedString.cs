using ucCtrl.control.Data;

namespace ucCtrl.control.Internal.Strings
{
    /// <summary>A text as the device gave it, not looked up in a language.</summary>
    public class FixedString : IString
    {
        public string Value { get; set; }

        public FixedString(string value)
        {
            Value = value;
        }

        public IString Clone() => new FixedString(Value);

        public override string ToString() => Value;
    }
}
