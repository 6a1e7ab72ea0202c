/*
 * Request and response for paying with a gift card. The request carries the PIN from publishing,
 * and the response returns a transaction id and a balance.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.CreatePayment;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record CreatePaymentCommand(Guid OutletId, Guid GiftCardId, MoneyModel Payment, Guid TenantUserId, long OrderNumber, string CardPin);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record CreatePaymentCommandResponse(string TransactionId, MoneyModel Balance);
