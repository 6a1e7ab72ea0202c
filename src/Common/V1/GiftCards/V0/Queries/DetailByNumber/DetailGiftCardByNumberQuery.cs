/*
 * Looks up one gift card of a tenant by its number; OutletId and ProviderType are nullable and may
 * be left out.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Models;
using Weltetor.Wildcat.Domain.Abstractions.Enums;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Queries.DetailByNumber;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record DetailGiftCardByNumberQuery(Guid TenantId, string GiftCardNumber, Guid? OutletId, GiftCardProviderTypes? ProviderType);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record DetailGiftCardByNumberQueryResponse(GiftCardModel GiftCard);
