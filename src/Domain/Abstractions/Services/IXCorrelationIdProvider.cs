namespace Weltetor.Wildcat.Domain.Abstractions.Services;

/// <summary>
/// Gives the id that ties a call to the caller's own request. The caller hands it in.
/// </summary>
public interface IXCorrelationIdProvider
{
    Guid? CorrelationId { get; }
}
