/*
 * Rule that fails every sample, reporting its channel and the sample value's type name, blank when
 * null.
 */
using System.Diagnostics.CodeAnalysis;

namespace ElviLor.Enc.Net;

public class AbsoluteErrorValidator : IMonitoringRule
{
    public IValidationResult Validate(IMonitoringSample sample)
    {
        bool isValid = false;
        return new ValidationResult(isValid, $"{sample.Channel} {sample.Sample?.GetType().Name ?? ""} 에러가 발생했습니다.");
    }
}
