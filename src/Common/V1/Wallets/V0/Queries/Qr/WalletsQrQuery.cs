/*
 * Asks for a QR code, as a string, to pay or top up an amount for a check and a payment through a
 * wallet provider.
 */
using ProtoBuf;
using Weltetor.Wildcat.Domain.Abstractions.Enums;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.Qr;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record WalletsQrQuery(WalletProviderTypes WalletProviderType, Guid TenantId, decimal Amount, Guid CheckId, Guid PaymentId, WalletQrTypes Type);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record WalletsQrQueryResponse(string QrCode);
