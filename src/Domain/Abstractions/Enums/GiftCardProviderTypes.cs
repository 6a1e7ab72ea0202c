/*
 * Gift card providers; Internal is 0, so it is the default.
 */
namespace Weltetor.Wildcat.Domain.Abstractions.Enums;

public enum GiftCardProviderTypes
{
    Internal,
    External
}
