using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ucCtrl.ConfigIf.Data;
using ucCtrl.control.Data;


namespace ucCtrl.ConfigIf.Internal.Data
{
    /// <summary>
    /// This Class Desrcribes the Trace Element
    /// </summary>
    public class Property : Element, IProperty, SEE.ICloneable<IProperty>, SEE.ICloneable<Property>
    {
        /// <summary>
        /// Backing field for Attributes. The Attributes setter throws, so this field is the only
        /// way attributes are replaced.
        /// </summary>
        public IPropertyAttributes _attributes;

        public override IElementAttributes Attributes {
            get => _attributes;
            protected set => throw new NotSupportedException();
        }

        public IPropertyAttributes PAttributes => _attributes;
        /// <summary>
        /// Gets the underlying data type of the Pro
        /// </summary>
        public eDataType DataType { get; private set; }
        /// <summary>
        /// Defines how a property is edited
        /// </summary>
        public eEditType EditType { get; private set; }
        /// <summary>
        /// Defines how a property is viewed
        /// </summary>
        public eViewType ViewType { get; private set; }
        /// <summary>
        /// Unit of the proeprty
        /// </summary>
        public IDString Unit { get; private set; }

        /// <summary>
        /// Property Data, not null if the property can be processed
        /// </summary>
        public byte[] Data { get; set; }

        byte[] IProperty.Value { get => Data; }

        /// <summary>
        /// Combinaion of Name and Unit which shoudl be shown to the User
        /// </summary>
        public string Title {
            // Name, then the unit in square brackets when it is non-empty. For example, name
            // "Temp" with unit "C" gives "Temp[C]".
            get {
                var builder = new StringBuilder();
                builder.Append( Name );

                if ( Unit != null && Unit.Value.Length > 0 ) {
                    builder.Append( "[" );
                    builder.Append( Unit );
                    builder.Append( "]" );
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Multiplier, divisor and precision come from a ValueDefAttribute. Without one they stay
        /// at the defaults 1, 1 and 0.
        /// </summary>
        public ushort Multiplier => _attributes.Mul;

        public ushort Divisor => _attributes.Div;

        public byte Precision => _attributes.Precision;

        /// <summary>
        /// Get the memory attribute information
        /// </summary>
        public byte[] MemoryExtensionRaw => BitConverter.GetBytes( _attributes.Ext );

        /// <summary>
        /// Get the Property value attribute information
        /// </summary>
        public byte[] ValueExtensionRaw => BitConverter.GetBytes( _attributes.ValueExt );

        IString IProperty.Unit => Unit;

        IString[] IProperty.ComboValues => ComboValues;
        /// <summary>
        /// List of Combo Values for a property, has to be edit type Combo. 
        /// The order is defined by there index.
        /// </summary>
        public IDString[] ComboValues { get; set; }


        /// <summary>
        /// A null comboValues gives an empty array, so ComboValues is never null after
        /// construction.
        /// </summary>
        public Property(
            UInt32Handle handle,
            ushort accessFlags,
            eElementFlags flags,
            ElementState state,
            IDString name,
            eDataType dataType,
            eEditType editType,
            eViewType viewType,
            IDString unit,
            IPropertyAttributes attributes,
            byte[] data,
            IEnumerable<IDString> comboValues,
            uint? crc
            ) : base( handle, accessFlags, flags, state, name, crc )
        {
            DataType = dataType;
            EditType = editType;
            ViewType = viewType;
            Unit = unit;
            _attributes = attributes;
            Data = data;
            ComboValues = comboValues != null ? comboValues.ToArray() : null;

            if ( ComboValues == null ) {
                ComboValues = new IDString[0];
            }
        }

        /// <summary>
        /// Description the trace element
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Unit must not be null here, unlike in Title, which checks for null.
            return $"[{Handle.Title}]Var {Name}{( Unit.Value.Length > 0 ? "(" + Unit.Value + ")" : "" )} = '{( Data != null && Data.Length > 0 ? Data.ToString() : "" )}'";
        }

        /// <summary>
        /// Copy the description information from another trace element object
        /// </summary>
        /// <param name="other"></param>
        public void CopyFromOther(IProperty other )
        {
            // other must be a Property. Any other IProperty leaves other_ null, and the first
            // access throws.
            var other_ = other as Property;
         
            Handle = other_.Handle.Clone();
            AccessFlags = other_.AccessFlags;
            Flags = other_.Flags;
            State = other_.State;

            Name = other_.Name.Clone();

            DataType = other_.DataType;
            EditType = other_.EditType;
            ViewType = other_.ViewType;
            Unit = other_.Unit.Clone();

            _attributes = other_._attributes.Clone();

            CRC = other_.CRC;

            // Data is copied, not shared, so later edits to the source array do not show up here.
            if ( other_.Data != null ) {
                Data = other_.Data.ToArray();
            }
            else {
                Data = null;
            }
            
            // Each combo value is cloned, so the two properties share no combo strings.
            ComboValues = other_.ComboValues.Select( val => val.Clone() ).ToArray();
        }

        /// <summary>
        /// Set the Property Value of the Property
        /// The value has to match with the properrty type
        /// </summary>
        /// <param name="valueBytes">this value has to agree with the property type and must not be larger than 'MaxSize'</param>
   
        public void SetPropertyValue( byte[] valueBytes) => Data = valueBytes?.ToArray();
        
        IProperty SEE.ICloneable<IProperty>.Clone() => Clone();

        /// <summary>
        /// Shallow copy: handle, name, unit, attributes and the arrays are passed in as they are,
        /// not cloned.
        /// </summary>
        public Property Clone() => new Property( Handle, AccessFlags, Flags, State, Name, DataType, EditType, ViewType, Unit, _attributes, Data, ComboValues, CRC );
        public Property Clone( byte[] data ) => new Property( Handle, AccessFlags, Flags, State, Name, DataType, EditType, ViewType, Unit, _attributes, data, ComboValues, CRC );
    }
}
