/*
 * Asks for one gift card of a tenant by its id; the response wraps that card's GiftCardModel.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Models;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Queries.GetGiftCardDetails;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record GetGiftCardDetailsQuery(Guid TenantId, Guid GiftCardId);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record GetGiftCardDetailsQueryResponse(GiftCardModel GiftCard);
