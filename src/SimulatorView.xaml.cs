using System.Windows;
using System.Windows.Controls;

namespace ElviLor.Enc.Net;

/// <summary>
/// Interaction logic for SimulatorView.xaml
/// </summary>
public partial class SimulatorView : UserControl
{
    /// <summary>
    /// Code-behind only loads the XAML; behaviour lives in the view models.
    /// </summary>
    public SimulatorView()
    {
        InitializeComponent();
    }
}
