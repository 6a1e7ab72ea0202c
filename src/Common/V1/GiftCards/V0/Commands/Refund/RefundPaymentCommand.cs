/*
 * Request to refund an amount of a gift card payment named by its transaction id, with several
 * nullable ids, and the response with a transaction id and a balance.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.Refund;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record RefundPaymentCommand(Guid TenantId, Guid GiftCardId, Guid? OrderId, string TransactionId, Guid? OutletId, string Message,
    MoneyModel RefundAmount, Guid? ExternalRefundReference, Guid? ClientId);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record RefundPaymentCommandResponse(string TransactionId, MoneyModel Balance);
