// Test helper, not built into the program: Mono has no WPF, so PresentationFramework doesn't load
// there, and every class that holds one of its types can't be loaded at all (008's Property keeps
// a ValidationResult). This stands in for the few PresentationFramework types that the libraries'
// logic holds, so that the tests can run it under Mono. A message box has no screen here: Show
// throws, so that a test that reaches one fails.
using System;

namespace System.Windows.Controls
{
    public class ValidationResult
    {
        public ValidationResult(bool isValid, object errorContent)
        {
            IsValid = isValid;
            ErrorContent = errorContent;
        }

        public bool IsValid { get; }
        public object ErrorContent { get; }
        public static ValidationResult ValidResult { get; } = new ValidationResult(true, null);

        public static bool operator ==(ValidationResult left, ValidationResult right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ValidationResult left, ValidationResult right)
        {
            return !Equals(left, right);
        }

        public override bool Equals(object obj)
        {
            return obj is ValidationResult other && IsValid == other.IsValid && Equals(ErrorContent, other.ErrorContent);
        }

        public override int GetHashCode()
        {
            return IsValid.GetHashCode() ^ (ErrorContent?.GetHashCode() ?? 0);
        }
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
    }
}

namespace System.Windows
{
    public enum MessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }
    public enum MessageBoxImage { None = 0, Hand = 16, Question = 32, Exclamation = 48, Asterisk = 64 }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            throw new InvalidOperationException("message box: " + messageBoxText);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            throw new InvalidOperationException("message box: " + caption + ": " + messageBoxText);
        }
    }
}
