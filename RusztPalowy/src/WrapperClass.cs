/*
 * Two TextBox rules check that text parses as an int within a range. IntegerValidation uses a
 * fixed Min and Max, while IntValidation uses a fixed Min and a Max read from a Wrapper. Wrapper
 * is a DependencyObject, so its Max is a dependency property, defaulting to int.MaxValue, that can
 * receive a binding, which a ValidationRule cannot. Empty text skips parsing and is checked as 0.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Globalization;
using System.Windows;

namespace RusztPalowy
{/// <summary>
/// This Validation Rule applies only to TextBoxes   
/// </summary>
    public class IntegerValidation : ValidationRule
    {
        public int Min { get; set; }
        public int Max { get; set; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, null);
            double proposedValue = 0;
            try
            {
                string valueAsString = ((string)value);
                if (valueAsString.Length > 0)
                {
                    // int.Parse under the current culture rejects decimals such as "1.5", and the
                    // failure's message becomes the error text.
                    proposedValue = int.Parse(valueAsString);
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, "Niepoprawny ciąg znaków lub " + e.Message);
            }

            if ((proposedValue < Min) || (proposedValue > Max))
            {
                return new ValidationResult(false, $"Podaj wartość z zakresu: {Min}÷{Max}.");
            }

            return result;
        }
    }
    /// <summary>
    /// This Validation Rule applies only to TextBoxes   
    /// </summary>
    public class IntValidation : ValidationRule
    {
        public double Min { get; set; }
        public Wrapper Wrapper { get; set; }

        /// <summary>
        /// Wrapper must be set: Wrapper.Max is read outside the try, so a null Wrapper throws
        /// instead of failing validation.
        /// </summary>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, null);
            double proposedValue = 0;
            try
            {
                string valueAsString = ((string)value);
                if (valueAsString.Length > 0)
                {
                    proposedValue = int.Parse(valueAsString);
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, "Niepoprawny ciąg znaków lub " + e.Message);
            }

            if ((proposedValue < Min) || (proposedValue > Wrapper.Max))
            {
                return new ValidationResult(false, $"Podaj wartość z zakresu: {Min}÷{Wrapper.Max}.");
            }

            return result;
        }
    }
    public class Wrapper : DependencyObject
    {
        /// <summary>
        /// With the default of int.MaxValue, an unbound Max leaves only Min limiting IntValidation.
        /// </summary>
        public static readonly DependencyProperty MaxProperty =
  DependencyProperty.Register(
      "Max",
      typeof(int),
      typeof(Wrapper),
      new FrameworkPropertyMetadata(int.MaxValue));

        public int Max
        {
            get { return (int)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

    }
}
