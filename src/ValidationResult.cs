/*
 * Pairs a validity flag with its error text, both set by the constructor as init-only properties.
 */
namespace ElviLor.Enc.Net;

public class ValidationResult : IValidationResult
{
    public bool IsValid { get; init; }
    public string Error { get; init; }

    public ValidationResult(bool isValid, string error)
    {
        IsValid = isValid;
        Error = error;
    }
}
