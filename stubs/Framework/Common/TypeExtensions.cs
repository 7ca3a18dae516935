// Stand-in for the maker's common library (not served by any registry): the reflection helpers that
// the type inspector, the property tree and the serializer rest on.
using System.Reflection;

namespace ElviLor.Enc.Common;

/// <summary>
/// A public property or field of a type, read and written the same way.
/// </summary>
public class PropertyMember(MemberInfo member)
{
    public string Name => member.Name;

    public Type GetActualType() => member is PropertyInfo p ? p.PropertyType : ((FieldInfo)member).FieldType;

    public object? GetValue(object? target) => member is PropertyInfo p ? p.GetValue(target) : ((FieldInfo)member).GetValue(target);

    public void SetValue(object? target, object? value)
    {
        if (member is PropertyInfo p) p.SetValue(target, value);
        else ((FieldInfo)member).SetValue(target, value);
    }
}

public static class TypeExtensions
{
    private static readonly Type[] numericTypes =
    [
        typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
        typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal),
    ];

    public static IEnumerable<Type> NumericTypes() => numericTypes;

    /// <summary>
    /// True for a value that is shown and stored as one leaf: a primitive, an enum, a string or a
    /// decimal (or their nullable forms). With arrayAsPrimitive, an array of such elements counts too.
    /// </summary>
    public static bool CheckPrimitive(this Type? type, bool arrayAsPrimitive)
    {
        if (type is null) return false;
        type = Nullable.GetUnderlyingType(type) ?? type;
        if (type.IsArray) return arrayAsPrimitive && type.GetElementType().CheckPrimitive(false);
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
    }

    /// <summary>
    /// The readable, non-indexed properties of the type in declaration order, then its fields when
    /// includeFields is set.
    /// </summary>
    public static IEnumerable<PropertyMember> GetPropertyMembers(this Type type, BindingFlags flags, bool includeFields)
    {
        var members = type.GetProperties(flags)
            .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
            .Select(p => new PropertyMember(p));
        return includeFields ? members.Concat(type.GetFields(flags).Where(f => !f.IsSpecialName).Select(f => new PropertyMember(f))) : members;
    }

    /// <summary>
    /// Every index tuple of the array in row-major order, e.g. [0,0], [0,1], [1,0], [1,1].
    /// </summary>
    public static IEnumerable<int[]> Indices(this Array array)
    {
        if (array.Length == 0) yield break;
        var index = new int[array.Rank];
        for (var d = 0; d < array.Rank; d++) index[d] = array.GetLowerBound(d);
        while (true)
        {
            yield return (int[])index.Clone();
            var dim = array.Rank - 1;
            while (dim >= 0 && ++index[dim] > array.GetUpperBound(dim))
            {
                index[dim] = array.GetLowerBound(dim);
                dim--;
            }
            if (dim < 0) yield break;
        }
    }
}
