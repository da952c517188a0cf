/*
 * A user control for one TraceLine, holding display flags and filter settings as dependency
 * properties. The line number, time stamp, type, length and transmitted flags default to true; the
 * Unframed, Uncrypt, Uncompress and Interpreted flags default to false. ShowTraceTypes and
 * ShowTraceLevel hold a set of trace types and a level. For lines whose Type is Null,
 * ErrorCritical, ErrorHandled or Information, two mechanisms keep those four flags off. Setting
 * LineData writes false to them, and their coerce callbacks turn any later true back into false.
 * For the same types, IsShowTransmitted is coerced to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZALLELOR.Protocol;

namespace ZALLELOR.GUI
{
    /// <summary>
    /// Interaction logic for TraceBoxItem.xaml
    /// </summary>
    public partial class TraceBoxItem : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string szPropertyName)
        {
            if (this.PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(szPropertyName));
        }

        /// <summary>
        /// On each change of LineData, lines of the four listed types get the Unframed, Uncrypt,
        /// Uncompress and Interpreted flags set to false as local values. Any other type, or a null
        /// LineData, leaves the flags as they were.
        /// </summary>
        public static readonly DependencyProperty LineDataProperty =
            DependencyProperty.Register("LineData", typeof(TraceLine), typeof(TraceBoxItem),
            new UIPropertyMetadata(
                null,
                new PropertyChangedCallback(
                    (d, e) =>
                    {
                    TraceBoxItem oTraceBoxItem = d as TraceBoxItem;
                        if (oTraceBoxItem != null && oTraceBoxItem.LineData != null)
                        {
                            // The switch compares the whole Type value. Because TraceTypes values
                            // combine with | (as in the ShowTraceTypes default), a combination
                            // such as ErrorCritical | Information matches no case and changes
                            // nothing.
                            switch (oTraceBoxItem.LineData.Type)
                            {
                                case TraceTypes.Null:
                                case TraceTypes.ErrorCritical:
                                case TraceTypes.ErrorHandled:
                                case TraceTypes.Information:
                                    oTraceBoxItem.IsShowUnframed = false;
                                    oTraceBoxItem.IsShowUncrypt = false;
                                    oTraceBoxItem.IsShowUncompress = false;
                                    oTraceBoxItem.IsShowInterpreted = false;
                                    break;
                            }
                        }
                    }
                )
           )
        );
        public TraceLine LineData
        {
            get { return (TraceLine)this.GetValue(LineDataProperty); }
            set { this.SetValue(LineDataProperty, value); }
        }

        /// <summary>
        /// Defaults to true, like the time stamp, type and length flags below. None of these four
        /// has a callback, so none of them is adjusted for the line's type.
        /// </summary>
        public static readonly DependencyProperty IsShowLineNumberProperty =
            DependencyProperty.Register("IsShowLineNumber", typeof(Boolean), typeof(TraceBoxItem), 
            new UIPropertyMetadata(true));
        public bool IsShowLineNumber
        {
            get { return (bool)this.GetValue(IsShowLineNumberProperty); }
            set { this.SetValue(IsShowLineNumberProperty, value); }
        }

        public static readonly DependencyProperty IsShowTimeStampProperty = 
            DependencyProperty.Register("IsShowTimeStamp", typeof(Boolean), typeof(TraceBoxItem), 
            new UIPropertyMetadata(true));
        public bool IsShowTimeStamp
        {
            get { return (bool)this.GetValue(IsShowTimeStampProperty); }
            set { this.SetValue(IsShowTimeStampProperty, value); }
        }

        public static readonly DependencyProperty IsShowTraceTypeProperty = 
            DependencyProperty.Register("IsShowTraceType", typeof(Boolean), typeof(TraceBoxItem), 
            new UIPropertyMetadata(true));
        public bool IsShowTraceType
        {
            get { return (bool)this.GetValue(IsShowTraceTypeProperty); }
            set { this.SetValue(IsShowTraceTypeProperty, value); }
        }

        public static readonly DependencyProperty IsShowLengthProperty = 
            DependencyProperty.Register("IsShowLength", typeof(Boolean), typeof(TraceBoxItem), 
            new UIPropertyMetadata(true));
        public bool IsShowLength
        {
            get { return (bool)this.GetValue(IsShowLengthProperty); }
            set { this.SetValue(IsShowLengthProperty, value); }
        }

        public static readonly DependencyProperty ShowTraceTypesProperty = 
            DependencyProperty.Register("ShowTraceTypes", typeof(TraceTypes), typeof(TraceBoxItem),
            new UIPropertyMetadata(TraceTypes.ErrorCritical | TraceTypes.ReceivedData | TraceTypes.TransmitData));
        public TraceTypes ShowTraceTypes
        {
            get { return (TraceTypes)this.GetValue(ShowTraceTypesProperty); }
            set { this.SetValue(ShowTraceTypesProperty, value); }
        }

        public static readonly DependencyProperty ShowTraceLevelProperty = 
            DependencyProperty.Register("ShowTraceLevel", typeof(TraceLevels), typeof(TraceBoxItem),
            new UIPropertyMetadata(TraceLevels.Transmitted));
        public TraceLevels ShowTraceLevel
        {
            get { return (TraceLevels)this.GetValue(ShowTraceLevelProperty); }
            set { this.SetValue(ShowTraceLevelProperty, value); }
        }

        /// <summary>
        /// The coerce callback forces true for lines of the four listed types and otherwise keeps
        /// the requested value. Coercion runs when this property is set or coerced again, not when
        /// LineData changes, because the LineData callback doesn't touch this flag. For example, a
        /// false set before an Information line is assigned stays false until the property is set
        /// again.
        /// </summary>
        public static readonly DependencyProperty IsShowTransmittedProperty = 
            DependencyProperty.Register("IsShowTransmitted", typeof(Boolean), typeof(TraceBoxItem), 
            new UIPropertyMetadata(
                true,
                null,
                new CoerceValueCallback((d, v) =>
                {
                    // d is the object whose value is being coerced. Without a TraceBoxItem or a
                    // LineData, the requested value v passes through unchanged.
                    TraceBoxItem oTraceBoxItem = d as TraceBoxItem;
                    if (oTraceBoxItem != null && oTraceBoxItem.LineData != null)
                    {
                        switch (oTraceBoxItem.LineData.Type)
                        {
                            case TraceTypes.Null:
                            case TraceTypes.ErrorCritical:
                            case TraceTypes.ErrorHandled:
                            case TraceTypes.Information:
                                return true;
                        }
                    }
                    return v;
                })
            )
            );
        public bool IsShowTransmitted
        {
            get { return (bool)this.GetValue(IsShowTransmittedProperty); }
            set { this.SetValue(IsShowTransmittedProperty, value); }
        }

        /// <summary>
        /// Together with the LineData callback, this coercion keeps the flag false for the four
        /// listed types: the callback clears the flag when the line is assigned, and this coercion
        /// turns any later true back into false. The same list of types is repeated in the LineData
        /// callback and the other coerce callbacks, and all of them must change together, or the
        /// cleared values and the coerced values disagree.
        /// </summary>
        public static readonly DependencyProperty IsShowUnframedProperty = 
            DependencyProperty.Register("IsShowUnframed", typeof(Boolean), typeof(TraceBoxItem), 
            new UIPropertyMetadata(
                false,
                null,
                new CoerceValueCallback((d, v) =>
                {
                    TraceBoxItem oTraceBoxItem = d as TraceBoxItem;
                    if (oTraceBoxItem != null && oTraceBoxItem.LineData != null)
                    {
                        switch (oTraceBoxItem.LineData.Type)
                        {
                            case TraceTypes.Null:
                            case TraceTypes.ErrorCritical:
                            case TraceTypes.ErrorHandled:
                            case TraceTypes.Information:
                                return false;
                        }
                    }
                    return v;
                })
            )
            );
        public bool IsShowUnframed
        {
            get { return (bool)this.GetValue(IsShowUnframedProperty); }
            set { this.SetValue(IsShowUnframedProperty, value); }
        }

        /// <summary>
        /// Coerced the same way as IsShowUnframed: false for the four listed types, and the
        /// requested value for any other type or when there is no line.
        /// </summary>
        public static readonly DependencyProperty IsShowUncryptProperty = 
            DependencyProperty.Register("IsShowUncrypt", typeof(Boolean), typeof(TraceBoxItem), 
            new UIPropertyMetadata(
                false,
                null,
                new CoerceValueCallback((d, v) =>
                {
                    TraceBoxItem oTraceBoxItem = d as TraceBoxItem;
                    if (oTraceBoxItem != null && oTraceBoxItem.LineData != null)
                    {
                        switch (oTraceBoxItem.LineData.Type)
                        {
                            case TraceTypes.Null:
                            case TraceTypes.ErrorCritical:
                            case TraceTypes.ErrorHandled:
                            case TraceTypes.Information:
                                return false;
                        }
                    }
                    return v;
                })
            )
            );
        public bool IsShowUncrypt
        {
            get { return (bool)this.GetValue(IsShowUncryptProperty); }
            set { this.SetValue(IsShowUncryptProperty, value); }
        }

        /// <summary>
        /// Same coercion as the flags above, so a true set for an Information or error line reads
        /// back as false.
        /// </summary>
        public static readonly DependencyProperty IsShowUncompressProperty = 
            DependencyProperty.Register("IsShowUncompress", typeof(Boolean), typeof(TraceBoxItem), 
            new UIPropertyMetadata(
                false,
                null,
                new CoerceValueCallback((d, v) =>
                {
                    TraceBoxItem oTraceBoxItem = d as TraceBoxItem;
                    if (oTraceBoxItem != null && oTraceBoxItem.LineData != null)
                    {
                        switch (oTraceBoxItem.LineData.Type)
                        {
                            case TraceTypes.Null:
                            case TraceTypes.ErrorCritical:
                            case TraceTypes.ErrorHandled:
                            case TraceTypes.Information:
                                return false;
                        }
                    }
                    return v;
                })
            )
            );
        public bool IsShowUncompress
        {
            get { return (bool)this.GetValue(IsShowUncompressProperty); }
            set { this.SetValue(IsShowUncompressProperty, value); }
        }

        /// <summary>
        /// Same coercion again; for lines of any other type, including combined Type values, the
        /// requested value passes through.
        /// </summary>
        public static readonly DependencyProperty IsShowInterpretedProperty = 
            DependencyProperty.Register("IsShowInterpreted", typeof(Boolean), typeof(TraceBoxItem), 
            new UIPropertyMetadata(
                false,
                null,
                new CoerceValueCallback((d, v) =>
                {
                    TraceBoxItem oTraceBoxItem = d as TraceBoxItem;
                    if (oTraceBoxItem != null && oTraceBoxItem.LineData != null)
                    {
                        switch (oTraceBoxItem.LineData.Type)
                        {
                            case TraceTypes.Null:
                            case TraceTypes.ErrorCritical:
                            case TraceTypes.ErrorHandled:
                            case TraceTypes.Information:
                                return false;
                        }
                    }
                    return v;
                })
            )
            );
        public bool IsShowInterpreted
        {
            get { return (bool)this.GetValue(IsShowInterpretedProperty); }
            set { this.SetValue(IsShowInterpretedProperty, value); }
        }

        /// <summary>
        /// The dependency properties already hold their registered defaults before
        /// InitializeComponent loads the XAML content.
        /// </summary>
        public TraceBoxItem()
        {
            InitializeComponent();
        }
    }
}
