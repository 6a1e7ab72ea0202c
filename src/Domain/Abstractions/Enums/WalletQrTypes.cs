/*
 * QR code purposes: Payment is 0 and TopUp is 1.
 */
namespace Weltetor.Wildcat.Domain.Abstractions.Enums;

public enum WalletQrTypes
{
    Payment,
    TopUp
}
