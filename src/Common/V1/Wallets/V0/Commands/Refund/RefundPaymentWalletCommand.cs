/*
 * Request and response for refunding a wallet payment named by its transaction id. Unlike the gift
 * card refund, ExternalRefundReference here is a string, and a provider type is sent.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;
using Weltetor.Wildcat.Domain.Abstractions.Enums;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.Refund;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record RefundPaymentWalletCommand(Guid TenantId, Guid? WalletId, Guid OutletId, Guid? OrderId, string TransactionId, string Message,
    MoneyModel RefundAmount, string ExternalRefundReference, WalletProviderTypes WalletProviderType);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record RefundPaymentWalletCommandResponse(string TransactionId, MoneyModel Balance);
