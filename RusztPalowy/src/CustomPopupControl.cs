/*
 * Defines a ContentControl that draws its look from a default style keyed to its own type. It
 * exposes a ContentText string property, empty by default, that the template can bind to. It keeps
 * a reference to the template's PART_PopupContent TextBlock after each template is applied.
 */
using System.Windows;
using System.Windows.Controls;

namespace RusztPalowy
{
    [TemplatePart(Name = PART_PopupContent, Type = typeof(TextBlock))]
    public class CustomPopupControl : ContentControl
    {
        private const string PART_PopupContent = "PART_PopupContent";

        private TextBlock _contentBlock;

        public static readonly DependencyProperty ContentTextProperty =
            DependencyProperty.Register("ContentText",
                typeof(string), typeof(CustomPopupControl),
                new UIPropertyMetadata(string.Empty));

        static CustomPopupControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(CustomPopupControl),
                  new FrameworkPropertyMetadata(
                      typeof(CustomPopupControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Null when the template has no such part or when the part is not a TextBlock.
            _contentBlock = GetTemplateChild(PART_PopupContent) as TextBlock;
        }


        public string ContentText
        {
            get { return (string)GetValue(ContentTextProperty); }
            set { SetValue(ContentTextProperty, value); }
        }

    }
}
