/*
 * Request for a new gift card draft: the outlet, the card number and its type, and the amount; the
 * service answers with the draft's id.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;
using Weltetor.Wildcat.Domain.Abstractions.Enums;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.CreateDraftGiftCard;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record CreateDraftGiftCardCommand(Guid OutletId, string GiftCardNumber, CardNumberTypes GiftCardNumberType, MoneyModel Amount);
