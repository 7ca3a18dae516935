using System.Windows.Controls;

namespace ElviLor.Enc.Net;

/// <summary>
/// Interaction logic for LogViewer.xaml
/// </summary>
public partial class LogViewer : ItemsControl
{
    /// <summary>
    /// Item template shows each LogEntry's Log in a recycling virtualized panel.
    /// </summary>
    public LogViewer()
    {
        InitializeComponent();
    }
}
