using System.Windows.Controls;

namespace ElviLor.Enc.Net;

/// <summary>
/// Interaction logic for SimulationDataView.xaml
/// </summary>
public partial class SimulationDataView : UserControl
{
    /// <summary>
    /// The tree binds TypePath, and each node binds Childrens.
    /// </summary>
    public SimulationDataView()
    {
        InitializeComponent();
    }
}
