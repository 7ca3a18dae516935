/*
 * Holds a paged list's state as bindable dependency properties: total and shown counts, current
 * page, offset, page size and a loading flag. It has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElviLor.Enc.Net.UI.Controls;

/// <summary>
/// Shows where a paged child list stands: its page, offset, size and counts.
/// </summary>
public class PagingControl : Control
{
    /// <summary>
    /// Every count defaults to 0, and nothing here keeps CurrentPage within the page count or any
    /// value non-negative.
    /// </summary>
    public static readonly DependencyProperty TotalCountProperty = Register(nameof(TotalCount), 0);
    public static readonly DependencyProperty CurrentPageProperty = Register(nameof(CurrentPage), 0);
    public static readonly DependencyProperty PageOffsetProperty = Register(nameof(PageOffset), 0);
    public static readonly DependencyProperty PageSizeProperty = Register(nameof(PageSize), 0);
    public static readonly DependencyProperty DataCountProperty = Register(nameof(DataCount), 0);
    public static readonly DependencyProperty IsLoadingProperty = Register(nameof(IsLoading), false);

    /// <summary>
    /// The property type comes from T, inferred from the default value: 0 registers an int property
    /// and false a bool one, matching the casts in the getters below.
    /// </summary>
    static DependencyProperty Register<T>(string name, T defaultValue) =>
        DependencyProperty.Register(name, typeof(T), typeof(PagingControl), new PropertyMetadata(defaultValue));

    public int TotalCount { get => (int)GetValue(TotalCountProperty); set => SetValue(TotalCountProperty, value); }
    public int CurrentPage { get => (int)GetValue(CurrentPageProperty); set => SetValue(CurrentPageProperty, value); }
    public int PageOffset { get => (int)GetValue(PageOffsetProperty); set => SetValue(PageOffsetProperty, value); }
    public int PageSize { get => (int)GetValue(PageSizeProperty); set => SetValue(PageSizeProperty, value); }
    public int DataCount { get => (int)GetValue(DataCountProperty); set => SetValue(DataCountProperty, value); }
    public bool IsLoading { get => (bool)GetValue(IsLoadingProperty); set => SetValue(IsLoadingProperty, value); }
}
