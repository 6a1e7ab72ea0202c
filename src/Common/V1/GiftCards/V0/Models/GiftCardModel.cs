/*
 * A gift card as the service reports it, with its face Amount and its current Balance; OrderNo and
 * PaidAt may be null.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;
using Weltetor.Wildcat.Domain.Abstractions.Enums;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Models;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record GiftCardModel(Guid Id, Guid OutletId, string Number, CardNumberTypes NumberType,
    GiftCardProviderTypes ProviderType, MoneyModel Amount, MoneyModel Balance, bool IsPublished,
    long? OrderNo, DateTime? PaidAt);
