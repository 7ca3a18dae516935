namespace ElviLor.Enc.Net;
/// <summary>
/// LoggingView.xaml에 대한 상호 작용 논리
/// </summary>
public partial class LoggingView : System.Windows.Controls.UserControl
{
    /// <summary>
    /// Hosts the logging screen; its data comes from the bound view model.
    /// </summary>
    public LoggingView()
    {
        InitializeComponent();
    }
}
