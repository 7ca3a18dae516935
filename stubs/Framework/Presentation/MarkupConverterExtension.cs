// Stand-in for the maker's presentation host framework: a value converter usable as a markup extension.
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace ElviLor.Enc.Presentation;

public abstract class MarkupConverterExtension<T> : MarkupExtension, IValueConverter
    where T : class, new()
{
    private static T? _converter;

    public override object ProvideValue(IServiceProvider serviceProvider) => _converter ??= new T();

    public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

    public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
}
