using System.Windows;

namespace NiweletaDrogi;

public class App : Application
{
    [System.Diagnostics.DebuggerNonUserCode()]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "9.0.4.0")]
    public void InitializeComponent()
    {
        this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
    }
    
    [System.STAThreadAttribute()]
    [System.Diagnostics.DebuggerNonUserCode()]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "9.0.4.0")]
    public static void Main()
    {
        var app = new App();
        app.InitializeComponent();
        app.Run();
    }
}
