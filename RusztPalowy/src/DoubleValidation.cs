/*
 * Checks that a TextBox string parses as a double between Min and Max inclusive. Dots are first
 * swapped for the current culture's decimal separator, and the text is then parsed under that
 * culture. A parse failure, or a null value whose Length lookup throws, becomes an error that
 * carries the exception message. Empty text skips parsing and is tested as 0.
 */
using System;
using System.Windows.Controls;

namespace RusztPalowy
{    /// <summary>
     /// This Validation Rule applies only to TextBoxes   
     /// </summary>
    public class DoubleValidation : ValidationRule
    {
        public double Min { get; set; }
        public double Max { get; set; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, null);
            double proposedValue = 0;

            try
            {
                string valueAsString = ((string)value);

                if (valueAsString.Length > 0)
                {
                    // Turns dots into the current culture's decimal separator so that either separator
                    // parses under a comma-decimal culture.
                    valueAsString = valueAsString.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    proposedValue = Double.Parse(valueAsString);
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, "Niepoprawny ciąg znaków lub " + e.Message);
            }

            // Both bounds are inclusive: with Min 0 and Max 10, both 0 and 10 pass.
            if ((proposedValue < Min) || (proposedValue > Max))
            {
                return new ValidationResult(false, $"Podaj wartość z zakresu: {Min}÷{Max}.");
            }

            return result;
        }
    }
}
