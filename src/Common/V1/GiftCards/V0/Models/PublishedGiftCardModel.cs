/*
 * One card published by a check, with the PIN needed to pay.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Models;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record PublishedGiftCardModel(Guid Id, string Number, string Pin);
