/*
 * Declares the gift card calls a client makes on the card service through protobuf-net's
 * code-first gRPC. Each method takes one request record and an optional CallContext, and returns a
 * response record or just completes. The operation names come from the method names, so renaming a
 * method changes the contract that both sides must share. PublishGiftCards returns each published
 * card's PIN, and UseGiftCard takes that PIN back.
 */
using ProtoBuf.Grpc;
using ProtoBuf.Grpc.Configuration;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.CreateDraftGiftCard;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.CreatePayment;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.Publish;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.Refund;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.UnPublish;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.UpdateDraftGiftCard;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.ValidateGiftCardRefund;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Queries.DetailByNumber;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Queries.GetActiveGiftCardsList;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Queries.GetGiftCardDetails;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards;

/// <summary>
/// The remote card service's gift card calls, over code-first gRPC.
/// </summary>
[Service]
public interface IGiftCardService
{
    Task<GetActiveGiftCardsListQueryResponse> GetActiveGiftCardsListAsync(GetActiveGiftCardsListQuery request, CallContext context = default);

    Task<CreatedResponse> CreateDraftGiftCard(CreateDraftGiftCardCommand request, CallContext context = default);

    ValueTask UpdateDraftGiftCard(UpdateDraftGiftCardCommand request, CallContext context = default);

    ValueTask<DetailGiftCardByNumberQueryResponse> GetGiftCardDetailsByNumber(DetailGiftCardByNumberQuery request, CallContext context = default);

    ValueTask<GetGiftCardDetailsQueryResponse> GetGiftCardDetails(GetGiftCardDetailsQuery request, CallContext context = default);

    /// <summary>
    /// The response's transaction id is what RefundGiftCardPayment later names in its request.
    /// </summary>
    ValueTask<CreatePaymentCommandResponse> UseGiftCard(CreatePaymentCommand request, CallContext context = default);

    ValueTask<ValidateGiftCardRefundCommandResponse> ValidateGiftCardRefund(ValidateGiftCardRefundCommand request, CallContext context = default);

    /// <summary>
    /// The check's items pick the cards to publish, and the response gives each published card's
    /// number and PIN.
    /// </summary>
    ValueTask<PublishGiftCardCommandResponse> PublishGiftCards(PublishGiftCardCommand request, CallContext context = default);

    ValueTask UnPublishGiftCards(UnPublishGiftCardCommand request, CallContext context = default);

    ValueTask<RefundPaymentCommandResponse> RefundGiftCardPayment(RefundPaymentCommand request, CallContext context = default);
}
