/*
 * Two routed UI commands with Polish display texts, owned by this class and bound to keyboard
 * shortcuts.
 */
using System.Windows.Input;

namespace RusztPalowy
{/// <summary>
/// Implementacja komend obsługiwanych przez program.
/// </summary>
    public static class MyCommands
    {
        /// <summary>
        /// Ctrl+G raises it; a CommandBinding on the route decides what actually runs.
        /// </summary>
        public static readonly RoutedUICommand GenerateReport = new RoutedUICommand
            (
                "Generuj raport",
                "Generate",
                typeof(MyCommands),
                new InputGestureCollection()
                {
                    new KeyGesture(Key.G, ModifierKeys.Control)
                }
            );

        /// <summary>
        /// Ctrl+Shift+G; the added Shift keeps it distinct from GenerateReport's Ctrl+G.
        /// </summary>
        public static readonly RoutedUICommand ImportPilesSetsBA = new RoutedUICommand
            (
                "Importuj układy pali",
                "Import piles sets",
                typeof(MyCommands),
                new InputGestureCollection()
                {
                    new KeyGesture(Key.G, ModifierKeys.Control | ModifierKeys.Shift)
                }
            );
    }
}
