/*
 * Request to publish the gift cards sold on a check, under an order number and a payment time, and
 * the response listing each published card with its PIN.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1.Checks.Sales;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Models;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.Publish;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record PublishGiftCardCommand(Guid TenantId, CheckModel Check, long OrderNo, DateTime PaidAt);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record PublishGiftCardCommandResponse(List<PublishedGiftCardModel> GiftCards);
