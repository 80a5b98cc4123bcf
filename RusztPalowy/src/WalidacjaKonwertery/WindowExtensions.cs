/*
 * Extension methods that return a window's screen left and top even when it is maximized, where
 * Window.Left and Top hold the restored position instead. In the maximized state they read WPF's
 * private _actualLeft and _actualTop fields by reflection.
 */
using System.Reflection;
using System.Windows;

namespace RusztPalowy.WalidacjaKonwertery
{
    // https://stackoverflow.com/questions/22135659/main-window-left-and-top-when-maximized
    public static class WindowExtensions
    {
        public static double GetWindowLeft(this Window window)
        {
            if (window.WindowState == WindowState.Maximized)
            {
                // Depends on this internal field name. If the field is absent, GetField returns
                // null and the next line throws.
                FieldInfo leftField = typeof(Window).GetField("_actualLeft", BindingFlags.Instance | BindingFlags.NonPublic);
                var actualLeft = (double)leftField.GetValue(window);
                return actualLeft;
            }
            return window.Left;
        }

        public static double GetWindowTop(this Window window)
        {
            if (window.WindowState == WindowState.Maximized)
            {
                FieldInfo topField = typeof(Window).GetField("_actualTop", BindingFlags.Instance | BindingFlags.NonPublic);
                var actualTop = (double)topField.GetValue(window);
                return actualTop;
            }
            return window.Top;
        }
    }


}
