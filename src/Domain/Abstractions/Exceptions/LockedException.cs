namespace Weltetor.Wildcat.Domain.Abstractions.Exceptions;

/// <summary>
/// The object that the call needs is locked on the service for the given time.
/// </summary>
public class LockedException(Guid objectId, Type objectType, TimeSpan timeout)
    : Exception($"{objectType?.Name} {objectId} is locked for {timeout}")
{
    public Guid ObjectId { get; } = objectId;
    public Type ObjectType { get; } = objectType;
    public TimeSpan Timeout { get; } = timeout;
}
