/*
 * A fixed-size help dialog built in code that shows one bitmap from the application's resources
 * above an OK button, which closes the window.
 */
using System;
using System.IO.Compression;
using System.Linq.Expressions;
using System.Numerics;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel.Design;
using System.Windows.Media.Effects;

namespace NiweletaDrogi;

public class HelpWindow : Window
{
    public HelpWindow()
    {
        Title = "Pomoc";
        Width = 400;
        Height = 500;
        // CenterOwner centres only when Owner is set, as GBHelp_Click does before ShowDialog.
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        ResizeMode = ResizeMode.NoResize;

        // Obraz (bitmapa)
        var image = new System.Windows.Controls.Image
        {
            Source = new BitmapImage(new Uri("pack://application:,,,/Resources/TrescPomocy.bmp")),
            Stretch = System.Windows.Media.Stretch.Uniform,
            Margin = new Thickness(10)
        };

        // Przycisk OK
        var okButton = new System.Windows.Controls.Button
        {
            Content = "OK",
            Width = 80,
            Margin = new Thickness(0, 10, 0, 0),
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center
        };
        okButton.Click += (s, e) => Close();

        // Layout
        var panel = new StackPanel();
        panel.Children.Add(image);
        panel.Children.Add(okButton);
        Content = panel;
    }
}
