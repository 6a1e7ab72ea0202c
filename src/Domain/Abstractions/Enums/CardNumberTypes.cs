/*
 * Card number types; their values, 0 to 2, follow the member order.
 */
namespace Weltetor.Wildcat.Domain.Abstractions.Enums;

public enum CardNumberTypes
{
    Barcode,
    QrCode,
    Magnetic
}
