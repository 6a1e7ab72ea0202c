namespace Weltetor.Wildcat.Domain.Abstractions.Exceptions;

/// <summary>
/// The service did not accept the caller's credentials.
/// </summary>
public class UnauthorizedException(string message) : Exception(message);
