// Stand-in for the Windows API Code Pack dialogs (not served by any registry): the open, folder and
// save dialogs, handing on to WPF's own Microsoft.Win32 dialogs.
using System.Collections.ObjectModel;
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs;

/// <summary>
/// Shows WPF's Microsoft.Win32 dialogs instead of the Windows shell dialog that the Code Pack calls
/// directly; any result other than true reads as Cancel.
/// </summary>
public enum CommonFileDialogResult
{
    None,
    Ok,
    Cancel,
}

public class CommonFileDialogFilter(string displayName, string extensionList)
{
    public override string ToString() => $"{displayName}|{extensionList}";
}

public abstract class CommonFileDialog
{
    public Collection<CommonFileDialogFilter> Filters { get; } = [];
    public string? InitialDirectory { get; set; }
    public string? FileName { get; protected set; }

    protected string Filter => string.Join("|", Filters);

    public CommonFileDialogResult ShowDialog()
    {
        var dialog = CreateDialog();
        if (InitialDirectory != null) dialog.InitialDirectory = System.IO.Path.GetFullPath(InitialDirectory);
        if (dialog.ShowDialog() != true) return CommonFileDialogResult.Cancel;
        FileName = dialog is OpenFolderDialog folder ? folder.FolderName : ((FileDialog)dialog).FileName;
        return CommonFileDialogResult.Ok;
    }

    private protected abstract CommonItemDialog CreateDialog();
}

public class CommonOpenFileDialog : CommonFileDialog
{
    public bool IsFolderPicker { get; set; }

    private protected override CommonItemDialog CreateDialog() =>
        IsFolderPicker ? new OpenFolderDialog() : new OpenFileDialog { Filter = Filter };
}

public class CommonSaveFileDialog : CommonFileDialog
{
    private protected override CommonItemDialog CreateDialog() => new SaveFileDialog { Filter = Filter };
}
