namespace Weltetor.Wildcat.Domain.Abstractions.Exceptions;

/// <summary>
/// The service knows no object under the id, number or transaction that the call named.
/// </summary>
public class NotFoundException(Guid errorCode, string message) : Exception(message)
{
    public Guid ErrorCode { get; } = errorCode;
}
