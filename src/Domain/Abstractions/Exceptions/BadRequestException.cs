namespace Weltetor.Wildcat.Domain.Abstractions.Exceptions;

/// <summary>
/// The service refused the call because it breaks one of its rules.
/// </summary>
public class BadRequestException(Guid errorCode, string message, object additionalData) : Exception(message)
{
    public Guid ErrorCode { get; } = errorCode;
    public object AdditionalData { get; } = additionalData;
}
