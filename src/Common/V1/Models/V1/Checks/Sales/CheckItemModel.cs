/*
 * One line of a sales check: an amount, a nullable gift card id and a nullable wallet id, which
 * the example sets one at a time.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1.Checks.Sales;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record CheckItemModel(Guid? GiftCardId, Guid? WalletId, MoneyModel Amount);
