/*
 * Edits one DateTime through up to six numeric text fields (year, month, day, hour, minute and
 * second) laid out in a row inside a styled border. Each field's Text is two-way bound to Time
 * through its own converter, which formats that field's part of the date, and through a validation
 * rule that checks all six fields together and sets IsInvalid and ErrorMessage. A keystroke in any
 * field validates the whole set and, when it passes, rebuilds Time from all six texts; the new
 * Time then flows back into every field, while the focused field gets its own raw text back.
 * ApplyFormat decides which fields appear and in what order by walking a culture or custom date
 * pattern, and runs on each Loaded event and on every Format or CustomFormat change. Key and
 * selection handlers let only digits reach the fields, keep one digit selected at a time, and move
 * between fields in Controls order.
 */
namespace ZALLELOR.GUI.Control
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Collections.ObjectModel;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Input;
    using System.ComponentModel;
    using ZALLELOR.Extensions;

    /// <summary>
    /// A TimeBox control.
    /// </summary>
    public class TimeBox : UserControl, INotifyPropertyChanged 
    {
        /// <summary>
        /// Hosts the entries of Controls in a horizontal StackPanel; the constructor creates it and
        /// binds its ItemsSource, so replacing the Controls collection changes what is shown.
        /// </summary>
        internal ItemsControl ControlBox;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name and does nothing when no handler is attached;
        /// the Time callback uses it to refresh bindings on the derived SecondsTime and
        /// MillisecondsTime values.
        /// </summary>
        public void NotifyPropertyChanged(string szPropertyName)
        {
            if (PropertyChanged != null) 
            {
                PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
            }
        }

        /// <summary>
        /// Wires the six fields to Time and builds the visual tree; the field initializers for
        /// YearBox through SecondBox have already run, so the boxes exist here. Each field gets the
        /// same binding shape: a converter holding that box for its focus check, a TimeValidation
        /// rule, Foreground from this control, and the same three event handlers.
        /// </summary>
        public TimeBox()
        {
            // A factory is needed because ItemsPanelTemplate takes a visual tree description
            // rather than a panel instance; it lays fields and separators out left to right.
            FrameworkElementFactory gFrameworkElementFactory = new FrameworkElementFactory(typeof(StackPanel));
            gFrameworkElementFactory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            ControlBox = new ItemsControl()
            {
                ItemsPanel = new ItemsPanelTemplate()
                {
                    VisualTree = gFrameworkElementFactory
                },
                VerticalAlignment = VerticalAlignment.Center
            };
            // Aligns the whole row of fields inside the border using this control's own
            // HorizontalContentAlignment property.
            ControlBox.SetBinding(ItemsControl.HorizontalAlignmentProperty, new Binding("HorizontalContentAlignment")
            {
                Source = this
            });
            // ItemsSource follows Controls, which ApplyFormat replaces with a new collection each
            // time it runs.
            ControlBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Controls") 
            {
                Source = this
            });

            // PropertyChanged as trigger pushes every keystroke through validation and, when it
            // passes, through ConvertBack into Time.
            Binding gYearsBinding = new Binding()
            {
                Source = this,
                Path = new PropertyPath("Time"),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            // The converter needs the box itself: while that box has focus it returns the typed
            // text instead of the formatted year, so a partial entry such as '2' is not rewritten
            // to '0002' when Time changes.
            gYearsBinding.Converter = new YearsConverter(this, YearBox);
            // The rule checks all six fields, not only this one; see TimeValidation.
            gYearsBinding.ValidationRules.Add(new TimeValidation(this, YearBox));
            YearBox.SetBinding(TextBox.TextProperty, gYearsBinding);
            YearBox.SetBinding(TextBox.ForegroundProperty, new Binding("Foreground")
            {
                Source = this
            });
            // Leaving the field pushes its text through validation again even if nothing was
            // typed; see LostFocusUpdateSource.
            YearBox.LostFocus += LostFocusUpdateSource;
            YearBox.SelectionChanged += TextBoxSelectionChanged;
            YearBox.PreviewKeyDown += TextBoxPreviewKeyDown;

            // Same binding shape as the year field; only the converter differs, and the remaining
            // four fields repeat it once more each.
            Binding gMonthsBinding = new Binding()
            {
                Source = this,
                Path = new PropertyPath("Time"),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            gMonthsBinding.Converter = new MonthsConverter(this, MonthBox);
            gMonthsBinding.ValidationRules.Add(new TimeValidation(this, MonthBox));
            MonthBox.SetBinding(TextBox.TextProperty, gMonthsBinding);
            MonthBox.SetBinding(TextBox.ForegroundProperty, new Binding("Foreground")
            {
                Source = this
            });
            MonthBox.LostFocus += LostFocusUpdateSource;
            MonthBox.SelectionChanged += TextBoxSelectionChanged;
            MonthBox.PreviewKeyDown += TextBoxPreviewKeyDown;

            Binding gDaysBinding = new Binding()
            {
                Source = this,
                Path = new PropertyPath("Time"),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            gDaysBinding.Converter = new DaysConverter(this, DayBox);
            gDaysBinding.ValidationRules.Add(new TimeValidation(this, DayBox));
            DayBox.SetBinding(TextBox.TextProperty, gDaysBinding);
            DayBox.SetBinding(TextBox.ForegroundProperty, new Binding("Foreground")
            {
                Source = this
            });
            DayBox.LostFocus += LostFocusUpdateSource;
            DayBox.SelectionChanged += TextBoxSelectionChanged;
            DayBox.PreviewKeyDown += TextBoxPreviewKeyDown;

            Binding gHoursBinding = new Binding()
            {
                Source = this,
                Path = new PropertyPath("Time"),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            gHoursBinding.Converter = new HoursConverter(this, HourBox);
            gHoursBinding.ValidationRules.Add(new TimeValidation(this, HourBox));
            HourBox.SetBinding(TextBox.TextProperty, gHoursBinding);
            HourBox.SetBinding(TextBox.ForegroundProperty, new Binding("Foreground")
            {
                Source = this
            });
            HourBox.LostFocus += LostFocusUpdateSource;
            HourBox.SelectionChanged += TextBoxSelectionChanged;
            HourBox.PreviewKeyDown += TextBoxPreviewKeyDown;

            Binding gMinutesBinding = new Binding()
            {
                Source = this,
                Path = new PropertyPath("Time"),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            gMinutesBinding.Converter = new MinutesConverter(this, MinuteBox);
            gMinutesBinding.ValidationRules.Add(new TimeValidation(this, MinuteBox));
            MinuteBox.SetBinding(TextBox.TextProperty, gMinutesBinding);
            MinuteBox.SetBinding(TextBox.ForegroundProperty, new Binding("Foreground")
            {
                Source = this
            });
            MinuteBox.LostFocus += LostFocusUpdateSource;
            MinuteBox.SelectionChanged += TextBoxSelectionChanged;
            MinuteBox.PreviewKeyDown += TextBoxPreviewKeyDown;

            Binding gSecondsBinding = new Binding()
            {
                Source = this,
                Path = new PropertyPath("Time"),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            gSecondsBinding.Converter = new SecondsConverter(this, SecondBox);
            gSecondsBinding.ValidationRules.Add(new TimeValidation(this, SecondBox));
            SecondBox.SetBinding(TextBox.TextProperty, gSecondsBinding);
            SecondBox.SetBinding(TextBox.ForegroundProperty, new Binding("Foreground")
            {
                Source = this
            });
            SecondBox.LostFocus += LostFocusUpdateSource;
            SecondBox.SelectionChanged += TextBoxSelectionChanged;
            SecondBox.PreviewKeyDown += TextBoxPreviewKeyDown;

            // The Border carries the outer look; each property is bound to the same-named property
            // of this control, so setting it on TimeBox restyles the frame.
            Border gBorder = new Border();
            gBorder.SetBinding(Border.PaddingProperty, new Binding("Padding")
            {
                Source = this
            });
            gBorder.SetBinding(Border.BackgroundProperty, new Binding("Background")
            {
                Source = this
            });
            gBorder.SetBinding(Border.BorderBrushProperty, new Binding("BorderBrush")
            {
                Source = this
            });
            gBorder.SetBinding(Border.CornerRadiusProperty, new Binding("CornerRadius")
            {
                Source = this
            });
            gBorder.SetBinding(Border.BorderThicknessProperty, new Binding("BorderThickness")
            {
                Source = this
            });

            // Content is the border, so the fields appear only through ControlBox.
            gBorder.Child = ControlBox;
            Content = gBorder;

            // ApplyFormat runs again on every Loaded, so the field layout follows the UI culture
            // current at that point.
            Loaded += TimeBoxLoaded;

            // Called directly because the VisibleErrorState default of true does not raise its
            // change callback, so the error template would otherwise not be attached until the
            // property changes.
            VisibleErrorStateChangedCallback();
        }

        /// <summary>
        /// Base for the six field converters: Convert is per field, while ConvertBack is shared and
        /// ignores the incoming value, rebuilding the whole DateTime from all six boxes' texts.
        /// </summary>
        private abstract class TimeBoxConverter : IValueConverter
        {
            private TimeBox TimeBox;

            public TimeBoxConverter(TimeBox oTimeBox)
            {
                TimeBox = oTimeBox;
            }

            public abstract object Convert(object oValue, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture);

            /// <summary>
            /// int.Parse and the DateTime constructor throw on empty, non-numeric or impossible
            /// input, so this relies on TimeValidation having passed, since a failing rule stops
            /// the update before conversion. Example: fields 2024, 02, 29, 13, 05, 00 give
            /// 2024-02-29 13:05:00.
            /// </summary>
            public virtual object ConvertBack(object oValue, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture)
            {
                return new DateTime(
                    int.Parse(TimeBox.YearBox.Text),
                    int.Parse(TimeBox.MonthBox.Text),
                    int.Parse(TimeBox.DayBox.Text),
                    int.Parse(TimeBox.HourBox.Text),
                    int.Parse(TimeBox.MinuteBox.Text),
                    int.Parse(TimeBox.SecondBox.Text)
                );
            }
        }

        /// <summary>
        /// Shows the year as four digits, e.g. 7 becomes '0007' and 2024 stays '2024'.
        /// </summary>
        private class YearsConverter : TimeBoxConverter
        {
            private TextBox TextBox;

            public YearsConverter(TimeBox oTimeBox, TextBox oTextBox) : base(oTimeBox)
            {
                TextBox = oTextBox;
            }

            /// <summary>
            /// GetLineText(0) returns what the user has typed so far, so the focused field keeps
            /// its raw text while Time updates from it.
            /// </summary>
            public override object Convert(object oValue, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture)
            {
                if(TextBox != null && TextBox.IsFocused){
                    return TextBox.GetLineText(0);
                }

                return ((DateTime)oValue).Year.ToString("D4");
            }
        }

        /// <summary>
        /// Two-digit month, e.g. 3 shows as '03'; like the other field converters it returns the
        /// raw text while its box is focused.
        /// </summary>
        private class MonthsConverter : TimeBoxConverter
        {
            private TextBox TextBox;

            public MonthsConverter(TimeBox oTimeBox, TextBox oTextBox) : base(oTimeBox)
            {
                TextBox = oTextBox;
            }

            public override object Convert(object oValue, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture)
            {
                if(TextBox != null && TextBox.IsFocused){
                    return TextBox.GetLineText(0);
                }

                return ((DateTime)oValue).Month.ToString("D2");
            }
        }

        /// <summary>
        /// Two-digit day of month, e.g. 9 shows as '09'.
        /// </summary>
        private class DaysConverter : TimeBoxConverter
        {
            private TextBox TextBox;

            public DaysConverter(TimeBox oTimeBox, TextBox oTextBox) : base(oTimeBox)
            {
                TextBox = oTextBox;
            }

            public override object Convert(object oValue, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture)
            {
                if(TextBox != null && TextBox.IsFocused){
                    return TextBox.GetLineText(0);
                }

                return ((DateTime)oValue).Day.ToString("D2");
            }
        }

        /// <summary>
        /// Hour in 24-hour form with two digits, e.g. 5 shows as '05' and 17 as '17', whether the
        /// pattern used 'h' or 'H'.
        /// </summary>
        private class HoursConverter : TimeBoxConverter
        {
            private TextBox TextBox;

            public HoursConverter(TimeBox oTimeBox, TextBox oTextBox) : base(oTimeBox)
            {
                TextBox = oTextBox;
            }

            public override object Convert(object oValue, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture)
            {
                if(TextBox != null && TextBox.IsFocused){
                    return TextBox.GetLineText(0);
                }

                return ((DateTime)oValue).Hour.ToString("D2");
            }
        }

        /// <summary>
        /// Two-digit minute, e.g. 4 shows as '04'.
        /// </summary>
        private class MinutesConverter : TimeBoxConverter
        {
            private TextBox TextBox;

            public MinutesConverter(TimeBox oTimeBox, TextBox oTextBox) : base(oTimeBox)
            {
                TextBox = oTextBox;
            }

            public override object Convert(object oValue, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture)
            {
                if(TextBox != null && TextBox.IsFocused){
                    return TextBox.GetLineText(0);
                }

                return ((DateTime)oValue).Minute.ToString("D2");
            }
        }

        /// <summary>
        /// Two-digit second, e.g. 0 shows as '00'.
        /// </summary>
        private class SecondsConverter : TimeBoxConverter
        {
            private TextBox TextBox;

            public SecondsConverter(TimeBox oTimeBox, TextBox oTextBox) : base(oTimeBox)
            {
                TextBox = oTextBox;
            }

            public override object Convert(object oValue, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture)
            {
                if(TextBox != null && TextBox.IsFocused){
                    return TextBox.GetLineText(0);
                }

                return ((DateTime)oValue).Second.ToString("D2");
            }
        }

        /// <summary>
        /// Range check on one field's text, inclusive at both ends; parse failures, including null
        /// or empty text, become a failed result carrying the exception message instead of
        /// escaping.
        /// </summary>
        private class MinMaxValidation : ValidationRule
        {
            private int Min;
            private int Max;

            public MinMaxValidation(int nMin, int nMax)
            {
                Min = nMin;
                Max = nMax;
            }

            public override ValidationResult Validate(object oValue, System.Globalization.CultureInfo oCultureInfo)
            {
                try
                {
                    // oValue as string gives null for non-string input, which int.Parse rejects
                    // and the catch turns into a failure.
                    int nValue = int.Parse(oValue as string);
                    if (nValue < Min || nValue > Max)
                    {
                        // Example: MinMaxValidation(1, 12) on '13' fails with a German message
                        // naming 1 and 12; on '12' it passes.
                        return new ValidationResult(false, string.Format("Der Wert ist ungültig. Er muss {0} bis {1} sein.", Min, Max));
                    }
                }
                catch(Exception oException)
                {
                    return new ValidationResult(false, oException.Message);
                }

                return new ValidationResult(true, null);
            }
        }

        /// <summary>
        /// Rule attached to every field binding; whichever field changes, it re-checks the current
        /// texts of all six boxes and sets the error state of all six together, plus IsInvalid and
        /// ErrorMessage on the TimeBox.
        /// </summary>
        private class TimeValidation : ValidationRule
        {
            private TimeBox TimeBox;
            private TextBox TextBox;

            public TimeValidation(TimeBox oTimeBox, TextBox oTextBox)
            {
                TimeBox = oTimeBox;
                TextBox = oTextBox;
            }

            /// <summary>
            /// Clears or sets a manual validation error on one box's Text binding; MarkInvalid lets
            /// fields whose own binding did not run this time show the shared error as well.
            /// </summary>
            private void SetTextBoxValid(TextBox oTextBox, bool bIsValid, string szErrorContent = null)
            {
                if(bIsValid == true)
                {
                    Validation.ClearInvalid(
                        oTextBox.GetBindingExpression(TextBox.TextProperty)
                    );
                }
                else
                {
                    ValidationError oValidationError = new ValidationError(
                        this,
                        TimeBox.YearBox.GetBindingExpression(TextBox.TextProperty)
                    );
                    oValidationError.ErrorContent = szErrorContent;

                    Validation.MarkInvalid(
                        oTextBox.GetBindingExpression(TextBox.TextProperty),
                        oValidationError
                    );
                }
            }

            public override ValidationResult Validate(object oValue, System.Globalization.CultureInfo oCultureInfo) 
            {
                try
                {
                    // Each field is checked on its own range first; the results are kept so all
                    // failures can be reported together.
                    ValidationResult oHourValidationResult = new MinMaxValidation(0, 23).Validate(
                        TimeBox.HourBox.Text,
                        oCultureInfo
                    );
                    ValidationResult oMinuteValidationResult = new MinMaxValidation(0, 59).Validate(
                        TimeBox.MinuteBox.Text,
                        oCultureInfo
                    );
                    ValidationResult oSecondValidationResult = new MinMaxValidation(0, 59).Validate(
                        TimeBox.SecondBox.Text,
                        oCultureInfo
                    );
                    ValidationResult oMonthValidationResult = new MinMaxValidation(1, 12).Validate(
                        TimeBox.MonthBox.Text,
                        oCultureInfo
                    );
                    // IsUseUIntTime narrows the year to 2000–2099, which keeps Time within about
                    // 3.16 billion seconds after ReferenceTime, inside the uint range SecondsTime
                    // converts to; otherwise any year DateTime accepts, 1–9999, passes.
                    ValidationResult oYearValidationResult;
                    if(TimeBox.IsUseUIntTime == true)
                    {
                        oYearValidationResult = new MinMaxValidation(2000, 2099).Validate(
                            TimeBox.YearBox.Text,
                            oCultureInfo
                        );
                    }
                    else
                    {
                        oYearValidationResult = new MinMaxValidation(1, 9999).Validate(
                            TimeBox.YearBox.Text,
                            oCultureInfo
                        );
                    }

                    // Starts as failed and is set valid only by the check below, so whenever year,
                    // month or day fails on its own, this message is reported too.
                    ValidationResult oDayMonthYearValidationResult = new ValidationResult(
                        false,
                        "Die Eingabe ist ungültig. Aus dem Werten kann kein gültiges Datum ermittelt werden."
                    );
                    // 1–31 is only a first filter; the real upper bound depends on month and year.
                    ValidationResult oDayValidationResult = new MinMaxValidation(1, 31).Validate(
                        TimeBox.DayBox.Text,
                        oCultureInfo
                    );

                    if(
                        oYearValidationResult.IsValid == true &&
                        oMonthValidationResult.IsValid == true &&
                        oDayValidationResult.IsValid == true 
                    )
                    {
                        // Parsing cannot fail here because all three fields just passed
                        // MinMaxValidation, which parses the same text.
                        int nYear = int.Parse(TimeBox.YearBox.Text);
                        int nMonth = int.Parse(TimeBox.MonthBox.Text);

                        // Example: year 2023 and month 2 give a bound of 28, so day '29' fails;
                        // year 2024 gives 29 and it passes.
                        MinMaxValidation oMinMaxValidation = new MinMaxValidation(
                            1,
                            DateTime.DaysInMonth(nYear, nMonth)
                        );
                        ValidationResult oDayValidationResult2 = oMinMaxValidation.Validate(
                            TimeBox.DayBox.Text,
                            oCultureInfo
                        );

                        if(oDayValidationResult2.IsValid == true)
                        {
                            oDayMonthYearValidationResult = new ValidationResult(true, null);
                        }
                    }

                    // All seven results must pass; only then is the error state cleared from every
                    // field, not only the one being edited.
                    if(
                        oYearValidationResult.IsValid == true &&
                        oMonthValidationResult.IsValid == true &&
                        oDayValidationResult.IsValid == true &&

                        oHourValidationResult.IsValid == true &&
                        oMinuteValidationResult.IsValid == true &&
                        oSecondValidationResult.IsValid == true &&

                        oDayMonthYearValidationResult.IsValid == true
                    )
                    {
                        Validation.ClearInvalid(
                            TimeBox.YearBox.GetBindingExpression(TextBox.TextProperty)
                        );
                        Validation.ClearInvalid(
                            TimeBox.MonthBox.GetBindingExpression(TextBox.TextProperty)
                        );
                        Validation.ClearInvalid(
                            TimeBox.DayBox.GetBindingExpression(TextBox.TextProperty)
                        );

                        Validation.ClearInvalid(
                            TimeBox.HourBox.GetBindingExpression(TextBox.TextProperty)
                        );
                        Validation.ClearInvalid(
                            TimeBox.MinuteBox.GetBindingExpression(TextBox.TextProperty)
                        );
                        Validation.ClearInvalid(
                            TimeBox.SecondBox.GetBindingExpression(TextBox.TextProperty)
                        );

                        // IsInvalid and ErrorMessage mirror the combined result for code outside
                        // the control.
                        TimeBox.IsInvalid = false;
                        TimeBox.ErrorMessage = null;

                        return new ValidationResult(true, null);
                    }

                    // Builds one text with a line per failed check, the combined date message
                    // first without a header. Example: month '13' yields the date message, then '-
                    // Monat: ' with the range message, joined by a newline.
                    string szError = "";
                    AddError(
                        ref szError,
                        "",
                        oDayMonthYearValidationResult
                    );
                    AddError(
                        ref szError,
                        "- Jahr: ",
                        oYearValidationResult
                    );
                    AddError(
                        ref szError,
                        "- Monat: ",
                        oMonthValidationResult
                    );
                    AddError(
                        ref szError,
                        "- Tag: ",
                        oDayValidationResult
                    );

                    AddError(
                        ref szError,
                        "- Stunde: ",
                        oHourValidationResult
                    );
                    AddError(
                        ref szError,
                        "- Minute: ",
                        oMinuteValidationResult
                    );
                    AddError(
                        ref szError,
                        "- Sekunde: ",
                        oSecondValidationResult
                    );

                    // Every field is marked with the same full message, so the error template
                    // appears on all six even though only one binding ran this rule.
                    TimeBox.IsInvalid = true;
                    TimeBox.ErrorMessage = szError;

                    SetTextBoxValid(
                        TimeBox.YearBox,
                        false,
                        szError
                    );
                    SetTextBoxValid(
                        TimeBox.MonthBox,
                        false,
                        szError
                    );
                    SetTextBoxValid(
                        TimeBox.DayBox,
                        false,
                        szError
                    );

                    SetTextBoxValid(
                        TimeBox.HourBox,
                        false,
                        szError
                    );
                    SetTextBoxValid(
                        TimeBox.MinuteBox,
                        false,
                        szError
                    );
                    SetTextBoxValid(
                        TimeBox.SecondBox,
                        false,
                        szError
                    );

                    // Returning false also stops this binding from updating Time, so Time keeps
                    // its last valid value while the fields show the bad input.
                    return new ValidationResult(false, szError);
                }
                catch(Exception oException)
                {
                    // Any exception becomes a failed result carrying its message for the binding
                    // that ran the rule; steps after the throwing one are skipped.
                    return new ValidationResult(false, oException.Message);
                }
            }

            /// <summary>
            /// Appends one failed result as header plus its ErrorContent, separated from earlier
            /// entries by a newline; valid results add nothing, so an all-valid set leaves the text
            /// empty.
            /// </summary>
            private void AddError(ref string szError, string szHeader, ValidationResult oValidationResult)
            {
                if(oValidationResult.IsValid == true)
                {
                    return;
                }

                if(szError.Length > 0)
                {
                    szError += "\n";
                }

                szError += szHeader + oValidationResult.ErrorContent;
            }
        }

        /// <summary>
        /// Time is a dependency property so the six field bindings can use it as source; its
        /// callback announces the two derived properties because they are plain CLR properties with
        /// no change notification of their own.
        /// </summary>
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register("Time", typeof(DateTime), typeof(TimeBox), new UIPropertyMetadata(default(DateTime), new PropertyChangedCallback((DependencyObject d, DependencyPropertyChangedEventArgs e) =>
        {
            (d as TimeBox).NotifyPropertyChanged("SecondsTime");
            (d as TimeBox).NotifyPropertyChanged("MillisecondsTime");
        })));

        public DateTime Time
        {
            get { return (DateTime)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        /// <summary>
        /// Zero point for the numeric forms of Time: midnight on 1 January 2000.
        /// </summary>
        public static readonly DateTime ReferenceTime = new DateTime(2000, 1, 1, 0, 0, 0, 0);
        /// <summary>
        /// Whole seconds since ReferenceTime, truncated by the cast; e.g. 2000-01-02 00:00:30 gives
        /// 86430, and setting 60 gives 2000-01-01 00:01:00.
        /// </summary>
        public uint SecondsTime
        {
            get { return (uint)(Time - ReferenceTime).TotalSeconds; }
            set { Time = ReferenceTime + TimeSpan.FromSeconds(value); }
        }

        /// <summary>
        /// Same as SecondsTime in milliseconds; e.g. 2000-01-01 00:00:01.5 gives 1500.
        /// </summary>
        public ulong MillisecondsTime
        {
            get { return (ulong)(Time - ReferenceTime).TotalMilliseconds; }
            set { Time = ReferenceTime + TimeSpan.FromMilliseconds(value); }
        }

        /// <summary>
        /// Changing Format or CustomFormat rebuilds the field row at once through ApplyFormat.
        /// </summary>
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(TimeBoxFormats), typeof(TimeBox), new UIPropertyMetadata(TimeBoxFormats.Full, new PropertyChangedCallback(
            (DependencyObject d, DependencyPropertyChangedEventArgs e) => (d as TimeBox).ApplyFormat()
        )));

        public TimeBoxFormats Format
        {
            get { return (TimeBoxFormats)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        /// <summary>
        /// Pattern used only when Format is Custom; the letters y, M, d, h or H, m and s select
        /// fields, and other characters are shown as literal text.
        /// </summary>
        public static readonly DependencyProperty CustomFormatProperty = DependencyProperty.Register("CustomFormat", typeof(string), typeof(TimeBox), new UIPropertyMetadata("", new PropertyChangedCallback(
            (DependencyObject d, DependencyPropertyChangedEventArgs e) => (d as TimeBox).ApplyFormat()
        )));

        public string CustomFormat
        {
            get { return (string)GetValue(CustomFormatProperty); }
            set { SetValue(CustomFormatProperty, value); }
        }

        /// <summary>
        /// Set only by TimeValidation; true while the last validation of the fields failed.
        /// </summary>
        public static readonly DependencyProperty IsInvalidProperty = DependencyProperty.Register("IsInvalid", typeof(bool), typeof(TimeBox), new UIPropertyMetadata(false));

        public bool IsInvalid
        {
            get { return (bool)GetValue(IsInvalidProperty); }
            set { SetValue(IsInvalidProperty, value); }
        }

        /// <summary>
        /// The multi-line text TimeValidation built for the last failure, or null after a
        /// successful check.
        /// </summary>
        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register("ErrorMessage", typeof(string), typeof(TimeBox), new UIPropertyMetadata(null));

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        /// <summary>
        /// Switches the error template on or off for all six fields; validation itself and
        /// IsInvalid are unaffected.
        /// </summary>
        public static readonly DependencyProperty VisibleErrorStateProperty = DependencyProperty.Register("VisibleErrorState", typeof(bool), typeof(TimeBox), new UIPropertyMetadata(true, new PropertyChangedCallback(
            (DependencyObject d, DependencyPropertyChangedEventArgs e) => (d as TimeBox).VisibleErrorStateChangedCallback()
        )));

        public bool VisibleErrorState
        {
            get { return (bool)GetValue(VisibleErrorStateProperty); }
            set { SetValue(VisibleErrorStateProperty, value); }
        }

        /// <summary>
        /// Read by TimeValidation each time it runs; changing it does not revalidate by itself.
        /// </summary>
        public static readonly DependencyProperty IsUseUIntTimeProperty = DependencyProperty.Register("IsUseUIntTime", typeof(bool), typeof(TimeBox), new UIPropertyMetadata(false));

        public bool IsUseUIntTime
        {
            get { return (bool)GetValue(IsUseUIntTimeProperty); }
            set { SetValue(IsUseUIntTimeProperty, value); }
        }

        /// <summary>
        /// Aligns the field row inside the border rather than the text inside each field.
        /// </summary>
        public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(TimeBox), new UIPropertyMetadata(HorizontalAlignment.Left));

        public HorizontalAlignment HorizontalContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }

        /// <summary>
        /// Padding, border, background and corner values feed only the Border built in the
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(TimeBox), new UIPropertyMetadata(new Thickness(2)));

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(TimeBox), new UIPropertyMetadata(new Thickness(1)));

        public Thickness BorderThickness
        {
            get { return (Thickness)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(TimeBox), new UIPropertyMetadata(SystemColors.WindowBrush));

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        /// <summary>
        /// Applied to every field's text and to the separator TextBlocks through bindings.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(TimeBox), new UIPropertyMetadata(SystemColors.WindowTextBrush));

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(TimeBox), new UIPropertyMetadata(SystemColors.WindowFrameBrush));

        public Brush BorderBrush
        {
            get { return (Brush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(TimeBox), new UIPropertyMetadata(new CornerRadius(0)));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }   

        /// <summary>
        /// Ordered list of fields and separators shown by ControlBox and used by the keyboard and
        /// selection handlers to find neighboring fields.
        /// </summary>
        internal static readonly DependencyProperty ControlsProperty = DependencyProperty.Register("Controls", typeof(ObservableCollection<FrameworkElement>), typeof(TimeBox), new UIPropertyMetadata(new ObservableCollection<FrameworkElement>()));

        internal ObservableCollection<FrameworkElement> Controls
        {
            get { return (ObservableCollection<FrameworkElement>)GetValue(ControlsProperty); }
            set { SetValue(ControlsProperty, value); }
        }

        /// <summary>
        /// The six fields are created once per TimeBox and reused by every ApplyFormat run;
        /// MaxLength 4 here and 2 on the others match the 'D4' and 'D2' formats of the converters.
        /// </summary>
        internal TextBox YearBox = new TextBox()
        {
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(),
            Padding = new Thickness(),
            HorizontalContentAlignment = HorizontalAlignment.Right,
            MaxLength = 4
        };

        internal TextBox MonthBox = new TextBox()
        {
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(),
            Padding = new Thickness(),
            HorizontalContentAlignment = HorizontalAlignment.Right,
            MaxLength = 2
        };

        internal TextBox DayBox = new TextBox()
        {
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(),
            Padding = new Thickness(),
            HorizontalContentAlignment = HorizontalAlignment.Right,
            MaxLength = 2
        };

        internal TextBox HourBox = new TextBox()
        {
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(),
            Padding = new Thickness(),
            HorizontalContentAlignment = HorizontalAlignment.Right,
            MaxLength = 2
        };

        internal TextBox MinuteBox = new TextBox()
        {
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(),
            Padding = new Thickness(),
            HorizontalContentAlignment = HorizontalAlignment.Right,
            MaxLength = 2
        };

        internal TextBox SecondBox = new TextBox()
        {
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(),
            Padding = new Thickness(),
            HorizontalContentAlignment = HorizontalAlignment.Right,
            MaxLength = 2
        };

        /// <summary>
        /// Rebuilds Controls from a date pattern: each field letter adds its box once, at the
        /// position of its first occurrence, and each run of other characters becomes one
        /// TextBlock. Example: 'HH:mm:ss dd.MM.yyyy' gives hour, ':', minute, ':', second, ' ',
        /// day, '.', month, '.', year.
        /// </summary>
        private void ApplyFormat()
        {
            // Empties the collection currently shown before its boxes are placed into the new
            // collection assigned at the end.
            Controls.Clear();

            ObservableCollection<FrameworkElement> oObservableCollection = new ObservableCollection<FrameworkElement>();
            // Patterns come from the UI culture of the calling thread, so the order and separators
            // follow that culture.
            System.Globalization.DateTimeFormatInfo oDateTimeFormatInfo = System.Threading.Thread.CurrentThread.CurrentUICulture.DateTimeFormat;

            string szFormat = "";
            // Full puts the time before the date; a Format value not listed here leaves the
            // pattern empty and Controls empty.
            switch (Format)
            {
                case TimeBoxFormats.Full:
                    szFormat = oDateTimeFormatInfo.LongTimePattern + " " + oDateTimeFormatInfo.ShortDatePattern;
                    break;

                case TimeBoxFormats.Clock:
                    szFormat = oDateTimeFormatInfo.LongTimePattern;
                    break;

                case TimeBoxFormats.Date:
                    szFormat = oDateTimeFormatInfo.ShortDatePattern;
                    break;

                case TimeBoxFormats.Custom:
                    szFormat = CustomFormat;
                    break;
            }

            // With no case below for t or z, any of these letters left in the pattern would be
            // shown as literal separator text.
            szFormat = szFormat.Replace(new string[] { "t", "z" }, "");
            // Current separator block; set to null after each field so the next literal starts a
            // new TextBlock.
            TextBlock oTextBlock = null;

            while (szFormat.Length > 0)
            {
                switch (szFormat[0])
                {
                    case 'y':
                        // Removing every 'y' at once both consumes a run like 'yyyy' and keeps
                        // YearBox from being added twice, and it also removes a 'y' that appears
                        // later in the pattern.
                        szFormat = szFormat.Replace("y", "");

                        oObservableCollection.Add(YearBox);
                        oTextBlock = null;
                        break;

                    case 'M':
                        szFormat = szFormat.Replace("M", "");

                        oObservableCollection.Add(MonthBox);
                        oTextBlock = null;
                        break;

                    case 'd':
                        szFormat = szFormat.Replace("d", "");

                        oObservableCollection.Add(DayBox);
                        oTextBlock = null;
                        break;

                    case 'h':
                    case 'H':
                        // A 12-hour 'h' maps to the same HourBox, whose rule still expects 0–23.
                        szFormat = szFormat.Replace(new string[] { "h", "H" }, "");

                        oObservableCollection.Add(HourBox);
                        oTextBlock = null;
                        break;

                    // Lowercase 'm' is minutes and uppercase 'M' months, since these Replace calls
                    // are case-sensitive.
                    case 'm':
                        szFormat = szFormat.Replace("m", "");

                        oObservableCollection.Add(MinuteBox);
                        oTextBlock = null;
                        break;

                    case 's':
                        szFormat = szFormat.Replace("s", "");

                        oObservableCollection.Add(SecondBox);
                        oTextBlock = null;
                        break;

                    default:
                        // The negative side margins pull separators closer to the neighboring
                        // fields.
                        if (oTextBlock == null)
                        {
                            oTextBlock = new TextBlock
                            {
                                Margin = new Thickness(-1, 0, -1, 0)
                            };
                            oTextBlock.SetBinding(TextBox.ForegroundProperty, new Binding("Foreground")
                            {
                                Source = this
                            });

                            oObservableCollection.Add(oTextBlock);
                        }

                        // Only this character is consumed, so a run such as ' - ' builds one
                        // TextBlock character by character.
                        oTextBlock.Text += szFormat[0];
                        szFormat = szFormat.Substring(1);
                        break;
                }
            }

            // Assigning a new collection rather than filling the old one resets ItemsSource
            // through the binding.
            Controls = oObservableCollection;
        }

        /// <summary>
        /// Lays out the fields, then fixes each box's MinWidth at its current ActualWidth so later,
        /// shorter text does not shrink it below that width.
        /// </summary>
        private void TimeBoxLoaded(object sender, RoutedEventArgs e)
        {
            ApplyFormat();

            // Only TextBoxes get a MinWidth; TextBlock separators keep their natural size.
            foreach(FrameworkElement oFrameworkElement in Controls)
            {
                TextBox oTextBox = oFrameworkElement as TextBox;
                if(oTextBox != null)
                {
                    oTextBox.MinWidth = oTextBox.ActualWidth;
                }
            }
        }

        /// <summary>
        /// Gives overwrite-style editing: a bare caret inside the text is widened to select one
        /// digit, and a caret at the end moves focus to the next field. Example: in '05' with '0'
        /// selected, typing 1 gives '15' with the caret at 1, which selects '5'; typing 2 gives
        /// '12' with the caret at 2, and focus moves on.
        /// </summary>
        private void TextBoxSelectionChanged(object sender, RoutedEventArgs e) 
        { 
            TextBox oTextBox = sender as TextBox;
            if(oTextBox == null){
                return;
            }

            string szText = oTextBox.GetLineText(0);
            if(szText == null){
                return;
            }

            // If we currently can select 0 characters, but there are some, select the one.
            if(oTextBox.SelectionStart < szText.Length && oTextBox.SelectionLength < 1)
            {
                // Returning here leaves focus in this field; the next typed digit replaces the
                // selected one.
                oTextBox.SelectionLength = 1;
                return;
            }

            // If we can't select any more, but are still able to select, focus next element.
            if(oTextBox.SelectionStart >= szText.Length)
            {
                // Searches forward in Controls, skipping TextBlocks, so the next field starts at
                // its first digit; in the last field nothing moves.
                int nIndex = Controls.IndexOf(oTextBox);
                while((nIndex = nIndex + 1) < Controls.Count) 
                {
                    if(Controls[nIndex] is TextBox)
                    {
                        TextBox oNextTextBox = Controls[nIndex] as TextBox;
                        oNextTextBox.Focus();
                        oNextTextBox.SelectionStart = 0;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Filters keys before the TextBox sees them: digits pass through unchanged, Left, Right
        /// and Tab are consumed and turned into moves, and every other key, including Backspace,
        /// Delete and letters, is consumed and ignored. Without Backspace or Delete, text changes
        /// only by typing digits over the current selection or caret.
        /// </summary>
        private void TextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox oTextBox = sender as TextBox;
            if(oTextBox == null){
                return;
            }

            bool bToLeft = false;
            bool bToRight = false;

            string szText = oTextBox.GetLineText(0);
            switch(e.Key)
            {
                case Key.Left:
                    bToLeft = true;
                    e.Handled = true;
                    break;

                case Key.Right:
                    bToRight = true;
                    e.Handled = true;
                    break;    

                case Key.Tab:
                    // Shift+Tab moves left and Tab moves right instead of the normal focus
                    // traversal, so from a field Tab does not move focus out of the control.
                    if(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)){
                        bToLeft = true;
                    }else{
                        bToRight = true;
                    }

                    e.Handled = true;
                    break;

                case Key.D0:
                case Key.D1:
                case Key.D2:
                case Key.D3:
                case Key.D4:
                case Key.D5:
                case Key.D6:
                case Key.D7:
                case Key.D8:
                case Key.D9:
                case Key.NumPad0:
                case Key.NumPad1:
                case Key.NumPad2:
                case Key.NumPad3:
                case Key.NumPad4:
                case Key.NumPad5:
                case Key.NumPad6:
                case Key.NumPad7:
                case Key.NumPad8:
                case Key.NumPad9:
                    break;

                case Key.Up:
                case Key.Down:
                case Key.Select:
                case Key.Print:
                case Key.Execute:
                case Key.Snapshot:
                case Key.Insert:
                case Key.Delete:
                case Key.Help:
                // The listed keys behave exactly like the default branch.
                default:
                    e.Handled = true;
                    break;
            }

            if(bToLeft == true)
            {
                // At the first digit, focus goes to the nearest earlier field with its last digit
                // selected; Math.Max keeps the start at 0 when that field is empty. From the first
                // field nothing moves.
                if(oTextBox.SelectionStart == 0)
                {
                    int nIndex = Controls.IndexOf(oTextBox);
                    while((nIndex = nIndex - 1) >= 0) 
                    {
                        if(Controls[nIndex] is TextBox)
                        {
                            TextBox oPreviousTextBox = Controls[nIndex] as TextBox;
                            string szLastText = oPreviousTextBox.GetLineText(0);

                            oPreviousTextBox.SelectionStart = Math.Max(0, szLastText.Length - 1);
                            oPreviousTextBox.SelectionLength = 1;
                            oPreviousTextBox.Focus();
                            break;
                        }
                    }
                }
                else
                {
                    // Otherwise the selection steps one digit left, e.g. from index 2 to 1,
                    // covering one character.
                    oTextBox.SelectionStart--;
                    oTextBox.SelectionLength = 1;
                }
            }

            if(bToRight == true)
            {
                // The move leaves the field once the selection is on the last digit: in '2024'
                // with index 3 selected, 3 + 1 >= 4, so the next field gets its first digit
                // selected; at index 1 the selection steps to index 2.
                if(oTextBox.SelectionStart + 1 >= szText.Length)
                {
                    int nIndex = Controls.IndexOf(oTextBox);
                    while((nIndex = nIndex + 1) < Controls.Count) 
                    {
                        if(Controls[nIndex] is TextBox)
                        {
                            TextBox oNextTextBox = Controls[nIndex] as TextBox;
                            string szNextText = oNextTextBox.GetLineText(0);

                            oNextTextBox.SelectionStart = 0;
                            oNextTextBox.SelectionLength = 1;
                            oNextTextBox.Focus();
                            break;
                        }
                    }
                }
                else
                {
                    oTextBox.SelectionStart++;
                    oTextBox.SelectionLength = 1;
                }
            }
        }

        /// <summary>
        /// Pushes the field's text through validation and ConvertBack when it loses focus, even if
        /// it was not edited since the last update, so leaving a field re-runs the check on all
        /// six.
        /// </summary>
        private void LostFocusUpdateSource(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        /// <summary>
        /// Builds the error template from inline XAML and shares one instance among all six fields:
        /// a red background at 10% opacity behind the field. With VisibleErrorState false the
        /// template is removed, so invalid fields look normal while IsInvalid and ErrorMessage
        /// still report the state.
        /// </summary>
        private void VisibleErrorStateChangedCallback()
        {
            if(VisibleErrorState == true)
            {
                const string szValidationErrorTemplateXaml =
                    "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' " +
                    "TargetType='Control'>" +
                    "   <DockPanel>" +
                    "      <DockPanel.Background>" +
                    "         <SolidColorBrush Color='Red' Opacity='0.1'/>" +
                    "      </DockPanel.Background>" +
                    "      <AdornedElementPlaceholder Name='adornedElement'/>" + 
                    "   </DockPanel>" +
                    "</ControlTemplate>";
                // XamlReader.Load parses the string at run time; the xmlns declaration in the
                // markup lets the parser resolve the WPF element names.
                global::System.Windows.Controls.ControlTemplate gErrorTemplate = System.Windows.Markup.XamlReader.Load(
                    System.Xml.XmlReader.Create(new global::System.IO.StringReader(szValidationErrorTemplateXaml))
                ) as ControlTemplate;
                Validation.SetErrorTemplate(YearBox, gErrorTemplate);
                Validation.SetErrorTemplate(MonthBox, gErrorTemplate);
                Validation.SetErrorTemplate(DayBox, gErrorTemplate);

                Validation.SetErrorTemplate(HourBox, gErrorTemplate);
                Validation.SetErrorTemplate(MinuteBox, gErrorTemplate);
                Validation.SetErrorTemplate(SecondBox, gErrorTemplate);
            }
            else
            {
                Validation.SetErrorTemplate(YearBox, null);
                Validation.SetErrorTemplate(MonthBox, null);
                Validation.SetErrorTemplate(DayBox, null);

                Validation.SetErrorTemplate(HourBox, null);
                Validation.SetErrorTemplate(MinuteBox, null);
                Validation.SetErrorTemplate(SecondBox, null);
            }
        }
    }
}
