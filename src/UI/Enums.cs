/*
 * Two enums whose members are numbered explicitly from zero.
 */
namespace ElviLor.Enc.Net.UI;

public enum AddSubtract
{
    Add = 0,
    Subtract = 1
}

public enum PagerType
{
    Default = 0,
    Complex = 1
}
