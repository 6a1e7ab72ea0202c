/*
 * Request to withdraw publication of the listed gift cards of a tenant.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.UnPublish;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record UnPublishGiftCardCommand(Guid TenantId, List<Guid> GiftCardIds);
