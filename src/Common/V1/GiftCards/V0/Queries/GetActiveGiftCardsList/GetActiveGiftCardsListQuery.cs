/*
 * Asks for a tenant's active gift cards; the response lists them as GiftCardModel records.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Models;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Queries.GetActiveGiftCardsList;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record GetActiveGiftCardsListQuery(Guid TenantId);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record GetActiveGiftCardsListQueryResponse(List<GiftCardModel> GiftCards);
