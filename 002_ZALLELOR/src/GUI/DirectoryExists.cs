/*
 * A WPF validation rule that accepts a value only when it is a non-empty string naming an existing
 * directory; a value that is not a string becomes null through the as cast and fails with the
 * empty-path message.
 */
using System;
using System.Windows.Controls;
using System.Globalization;
using System.IO;

namespace ZALLELOR.GUI
{
    public class DirectoryExists : ValidationRule
    {
        public override ValidationResult Validate(object oValue, CultureInfo oCulture)
        {
            string szDir = oValue as string;
            if (String.IsNullOrEmpty(szDir))
            {
                return new ValidationResult(false, "Die Pathangabe ist leer.");
            }

            if (!Directory.Exists(szDir))
            {
                return new ValidationResult(false, "Das angegebene Verzeichnis ist nicht vorhanden.");
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
    }
}
