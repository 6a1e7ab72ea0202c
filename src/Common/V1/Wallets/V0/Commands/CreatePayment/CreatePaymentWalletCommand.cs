/*
 * Request and response for paying from a wallet. WalletId is nullable, the example fills CheckId
 * and PaymentId with fresh Guids, and the response gives a transaction id and a balance.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;
using Weltetor.Wildcat.Domain.Abstractions.Enums;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.CreatePayment;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record CreatePaymentWalletCommand(Guid OutletId, Guid? WalletId, MoneyModel Payment, Guid TenantUserId, long OrderNumber,
    WalletProviderTypes WalletProviderType, Guid CheckId, Guid PaymentId);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record CreatePaymentWalletCommandResponse(string TransactionId, MoneyModel Balance);
