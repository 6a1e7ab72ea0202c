/*
 * Wallet number types: Phone is 0 and Card is 1.
 */
namespace Weltetor.Wildcat.Domain.Abstractions.Enums;

public enum WalletNumberTypes
{
    Phone,
    Card
}
