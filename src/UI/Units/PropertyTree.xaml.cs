using System.Windows.Controls;

namespace ElviLor.Enc.Net.UI.Units;

/// <summary>
/// PropertyTree.xaml에 대한 상호 작용 논리
/// </summary>
public partial class PropertyTree : UserControl
{
    /// <summary>
    /// Hosts the property tree view; its markup holds no content of its own.
    /// </summary>
    public PropertyTree()
    {
        InitializeComponent();
    }
}
