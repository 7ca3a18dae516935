namespace ElviLor.Enc.Net;

/// <summary>
/// RecorderSettingView.xaml에 대한 상호 작용 논리
/// </summary>
public partial class RecorderSettingView : System.Windows.Controls.UserControl
{
    /// <summary>
    /// Hosts the recorder settings screen; its data comes from the bound view model.
    /// </summary>
    public RecorderSettingView()
    {
        InitializeComponent();
    }
}
