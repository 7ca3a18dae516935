using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using ElviLor.Enc.Net.UI.Controls;
using ElviLor.Enc.Net.UI.Models;
using ElviLor.Enc.Presentation;

using Microsoft.Extensions.Configuration;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace ElviLor.Enc.Net;

[Navigatable(nameof(SimulationDataView), CacheMode = ViewCacheMode.Required)]
public partial class SimulationDataViewModel : ObservableObject, IDisposable
{
    /// <summary>
    /// Shared by the JSON paths so enums are written and read as their names rather than numbers.
    /// </summary>
    private static JsonSerializerOptions _defaultSerializerOptions = new()
    {
        Converters = { new JsonStringEnumConverter(), new NumericArrayConverterFactory() },
    };

    [ObservableProperty]
    private bool _isReadOnly;

    [ObservableProperty]
    [NotNull]
    private IPropertyTree? _tree;

    [ObservableProperty]
    [NotNull]
    private ISerializer _binarySerializer = new BinarySerializer(0, true);

    public IConfiguration configuration;

    public PropertyNodeSelector Editors { get; private set; } = new();

    public SimulationDataViewModel(IConfiguration config)
    {
        configuration = config;
    }

    public SimulationDataViewModel()
    {
        configuration = ContainerProvider.Resolve<IConfiguration>();
    }

    private Type? Type => Tree?.Type;

    /// <summary>
    /// The top-level nodes of the current sample, built anew each time it is raised.
    /// </summary>
    public IEnumerable<TypeInspectionData> TypePath => TypeInspector.GetTypePath(Tree?.Source!).Values;

    /// <summary>
    /// The view binds the nodes once, so TypePath is raised again whenever the tree's sample is
    /// replaced: an update, a JSON load or a binary load.
    /// </summary>
    partial void OnTreeChanged(IPropertyTree? value)
    {
        if (value != null)
        {
            value.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(IPropertyTree.Source)) OnPropertyChanged(nameof(TypePath));
            };
        }
        OnPropertyChanged(nameof(TypePath));
    }

    /// <summary>
    /// Returns an empty string when the tree produces no JSON, so callers can always write the
    /// result to a file.
    /// </summary>
    public async Task<string> CreateJsonData(JsonSerializerOptions? options = null)
    {
        var result = await Tree.Save(options ?? _defaultSerializerOptions);
        return result ?? string.Empty;
    }

    public void LoadJsonData(string jsonString, JsonSerializerOptions? options = null)
    {
        Tree.Load(jsonString, options ?? _defaultSerializerOptions);
    }

    /// <summary>
    /// Completes with 0 both after a successful write and when encoding fails; an exception thrown
    /// before the write starts, or a failed write or flush, faults the task.
    /// </summary>
    public Task SaveBinary(string path)
    {
        // Opened for async I/O with a 4096-byte buffer; the file is created or truncated before
        // encoding is attempted.
        var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read, 4096, true);
        // Continuations run asynchronously so awaiters don't resume inline on the thread-pool
        // continuation that disposes the stream.
        var tcs = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
        try
        {
            if (BinarySerializer.Encode(Tree.Source, out var buffer) == true)
            {
                // Flush only follows a successful write; the stream is disposed in the last
                // continuation whatever the outcome, and a fault is handed on to the caller.
                stream.WriteAsync(buffer.AsMemory()).AsTask()
                    .ContinueWith(v => v.IsCompletedSuccessfully ? stream.FlushAsync() : v)
                    .Unwrap()
                    .ContinueWith(v =>
                    {
                        stream.Dispose();
                        return v.IsFaulted ? tcs.TrySetException(v.Exception.InnerExceptions) : tcs.TrySetResult(0);
                    });
            }
            else
            {
                stream.Dispose();
                tcs.TrySetResult(0);
            }
        }
        catch (Exception ex)
        {
            tcs.TrySetException(ex);
            stream.Dispose();
        }
        return tcs.Task;
    }

    /// <summary>
    /// Reads the sample before the player is disposed, then updates the tree on the UI thread
    /// through the dispatcher.
    /// </summary>
    public async Task LoadBinary(string path)
    {
        var player = new BinaryPlayerSchema(path, Type, BinarySerializer as BinarySerializer);
        try
        {
            var data = await player.ReadAsync();
            ContainerProvider.Resolve<IDispatcherService>().Invoke(() => UpdateSource(data!));
        }
        finally
        {
            if (player is not null) await player.DisposeAsync();
        }
    }

    /// <summary>
    /// A null source is ignored; the first non-null source builds the tree, and later ones update
    /// it in place.
    /// </summary>
    public void UpdateSource(object source)
    {
        if (source == null) return;
        if (Tree == null)
        {
            Tree = PropertyNodeBuilder.CreateNode(source);
            return;
        }
        Tree.Update(source);
    }

    [RelayCommand]
    private async Task DoSaveSimulationData()
    {
        // Files are routed by extension, and the match is case-sensitive, so ".JSON" or any other
        // extension saves nothing.
        var dialog = new CommonSaveFileDialog();
        dialog.Filters.Add(new CommonFileDialogFilter("Data File", "*.bin"));
        dialog.Filters.Add(new CommonFileDialogFilter("Json File", "*.json"));
        if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
        {
            var filePath = dialog.FileName!;
            var ext = Path.GetExtension(filePath);
            switch (ext)
            {
                case ".json":
                    var jsonString = await CreateJsonData();
                    // Continues off the UI context after the write; nothing after this touches UI
                    // state.
                    await File.WriteAllTextAsync(filePath, jsonString).ConfigureAwait(false);
                    break;

                case ".bin":
                    await SaveBinary(filePath);
                    break;
            }
        }
    }

    [RelayCommand]
    private async Task DoLoadSimulationData()
    {
        // As with saving, only the exact lowercase ".json" and ".bin" extensions are loaded.
        var dialog = new CommonOpenFileDialog();
        dialog.Filters.Add(new CommonFileDialogFilter("Data File", "*.bin"));
        dialog.Filters.Add(new CommonFileDialogFilter("Json File", "*.json"));
        if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
        {
            var filePath = dialog.FileName!;
            var ext = Path.GetExtension(filePath);
            switch (ext)
            {
                case ".json":
                    var jsonString = await File.ReadAllTextAsync(filePath);
                    LoadJsonData(jsonString);
                    break;

                case ".bin":
                    await LoadBinary(filePath);
                    break;
            }
        }
    }

    public void Dispose()
    {
        Tree?.Dispose();
    }
}
