using System.Windows;
using System.Windows.Controls;

namespace ElviLor.Enc.Net;

/// <summary>
/// Interaction logic for MonitoringView.xaml
/// </summary>
public partial class MonitoringView : UserControl
{
    /// <summary>
    /// DataContext is expected to supply the bindings the XAML uses.
    /// </summary>
    public MonitoringView()
    {
        InitializeComponent();
    }
}
