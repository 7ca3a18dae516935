using System.Windows.Controls;

namespace ElviLor.Enc.Net;

/// <summary>
/// Interaction logic for SimulatorSubView.xaml
/// </summary>
public partial class SimulatorSubView : UserControl
{
    public SimulatorSubView()
    {
        InitializeComponent();
    }
}
