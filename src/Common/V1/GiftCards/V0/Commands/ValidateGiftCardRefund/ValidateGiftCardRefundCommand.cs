/*
 * Asks whether refunding RefundAmount from the given gift card of a tenant would be accepted; the
 * response holds only the yes or no.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.ValidateGiftCardRefund;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record ValidateGiftCardRefundCommand(Guid TenantId, Guid GiftCardId, MoneyModel RefundAmount);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record ValidateGiftCardRefundCommandResponse(bool IsValid);
