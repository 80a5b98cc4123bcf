/*
 * WPF validation rule that accepts a string only if, after underscores and hyphens are removed, it
 * is non-empty and every character is a letter or digit.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace RusztPalowy
{
    public class StringValidation : ValidationRule
    {

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ValidationResult result = ValidationResult.ValidResult;

            bool stringIsCorrect = true;
            try
            {
                // A null or non-string value throws here and is reported with the err_signs text
                // plus the exception message.
                var text = ((string)value).Replace("_", "").Replace("-", "");
                stringIsCorrect = text.All(c => char.IsLetterOrDigit(c));
                // All returns true for an empty string, so this check rejects inputs like "_-"
                // that strip to nothing.
                if (text.Trim() == "")
                    stringIsCorrect = false;
            }
            catch (Exception ex)
            {
                string text = TranslationSource.DDD("err_signs");
                return new ValidationResult(false, text + ex.Message);
            }

            if (!stringIsCorrect)
            {
                string text = TranslationSource.DDD("err_signs2");
                return new ValidationResult(false, text);
            }

            return result;
        }
    }

}
