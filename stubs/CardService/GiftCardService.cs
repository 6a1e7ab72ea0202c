/*
 * Keeps gift cards, their PINs and a payment ledger in memory and answers each IGiftCardService
 * call from them. A card is found only through the tenant that TenantOf gives for its outlet. A
 * draft's balance starts at its amount. Publishing marks the check's unpublished cards, stores the
 * order number and payment time, and draws a four-digit PIN from 0000 to 9999. A payment needs a
 * published card, the matching PIN and CheckPayment's approval, and it lowers the balance. A
 * refund raises the balance by the amount refunded.
 */
using ProtoBuf.Grpc;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.CreateDraftGiftCard;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.CreatePayment;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.Publish;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.Refund;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.UnPublish;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.UpdateDraftGiftCard;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.ValidateGiftCardRefund;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Models;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Queries.DetailByNumber;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Queries.GetActiveGiftCardsList;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Queries.GetGiftCardDetails;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;
using Weltetor.Wildcat.Domain.Abstractions.Enums;

/// <summary>
/// The stand-in's gift cards. A card belongs to the tenant of the outlet that made it.
/// </summary>
class GiftCardService(IConfiguration config) : InMemoryService(config), IGiftCardService
{
    private readonly Dictionary<Guid, GiftCardModel> _cards = new();
    private readonly Dictionary<Guid, string> _pins = new();
    private readonly Ledger _ledger = new();

    private IEnumerable<GiftCardModel> CardsOf(Guid tenantId) => _cards.Values.Where(c => TenantOf(c.OutletId) == tenantId);

    private GiftCardModel CardOf(Guid tenantId, Guid giftCardId) =>
        Found(CardsOf(tenantId).FirstOrDefault(c => c.Id == giftCardId), "Gift card");

    private void SaveDraft(GiftCardModel card)
    {
        CheckNumber(card.Number, CardsOf(TenantOf(card.OutletId)).Where(c => c.Id != card.Id).Select(c => c.Number));
        Check(AmountOf(card.Amount) > 0, "The amount must be above zero");
        _cards[card.Id] = card;
    }

    public Task<GetActiveGiftCardsListQueryResponse> GetActiveGiftCardsListAsync(GetActiveGiftCardsListQuery request, CallContext context = default) =>
        Locked(() => new GetActiveGiftCardsListQueryResponse(CardsOf(request.TenantId).Where(c => c.IsPublished).ToList())).AsTask();

    public Task<CreatedResponse> CreateDraftGiftCard(CreateDraftGiftCardCommand request, CallContext context = default) =>
        Locked(() =>
        {
            var card = new GiftCardModel(Guid.NewGuid(), request.OutletId, request.GiftCardNumber, request.GiftCardNumberType,
                GiftCardProviderTypes.Internal, request.Amount, request.Amount, false, null, null);
            SaveDraft(card);
            return new CreatedResponse(card.Id);
        }).AsTask();

    public ValueTask UpdateDraftGiftCard(UpdateDraftGiftCardCommand request, CallContext context = default) =>
        Locked(() =>
        {
            var draft = CardOf(TenantOf(request.OutletId), request.DraftId);
            Check(!draft.IsPublished, "Only an unpublished gift card can be changed");
            SaveDraft(draft with
            {
                OutletId = request.OutletId, Number = request.GiftCardNumber, NumberType = request.GiftCardNumberType,
                Amount = request.Amount, Balance = request.Amount
            });
        });

    public ValueTask<DetailGiftCardByNumberQueryResponse> GetGiftCardDetailsByNumber(DetailGiftCardByNumberQuery request, CallContext context = default) =>
        Locked(() => new DetailGiftCardByNumberQueryResponse(Found(CardsOf(request.TenantId).FirstOrDefault(c =>
            c.Number == request.GiftCardNumber
            && c.OutletId == (request.OutletId ?? c.OutletId)
            && c.ProviderType == (request.ProviderType ?? c.ProviderType)), "Gift card")));

    public ValueTask<GetGiftCardDetailsQueryResponse> GetGiftCardDetails(GetGiftCardDetailsQuery request, CallContext context = default) =>
        Locked(() => new GetGiftCardDetailsQueryResponse(CardOf(request.TenantId, request.GiftCardId)));

    public ValueTask<CreatePaymentCommandResponse> UseGiftCard(CreatePaymentCommand request, CallContext context = default) =>
        Locked(() =>
        {
            var card = CardOf(TenantOf(request.OutletId), request.GiftCardId);
            Check(card.IsPublished, "The gift card is not published");
            Check(_pins[card.Id] == request.CardPin, "The PIN is wrong");
            CheckPayment(request.Payment, card.Balance);
            var amount = AmountOf(request.Payment);
            _cards[card.Id] = card with { Balance = Add(card.Balance, -amount) };
            return new CreatePaymentCommandResponse(_ledger.Pay(card.Id, amount), _cards[card.Id].Balance);
        });

    public ValueTask<ValidateGiftCardRefundCommandResponse> ValidateGiftCardRefund(ValidateGiftCardRefundCommand request, CallContext context = default) =>
        Locked(() =>
        {
            var card = CardOf(request.TenantId, request.GiftCardId);
            return new ValidateGiftCardRefundCommandResponse(card.IsPublished && AmountOf(request.RefundAmount) <= _ledger.LeftOf(card.Id));
        });

    public ValueTask<PublishGiftCardCommandResponse> PublishGiftCards(PublishGiftCardCommand request, CallContext context = default) =>
        Locked(() =>
        {
            var soldIds = request.Check?.Items?.Select(i => i.GiftCardId).ToList() ?? [];
            var published = new List<PublishedGiftCardModel>();
            foreach (var card in CardsOf(request.TenantId).Where(c => !c.IsPublished && soldIds.Contains(c.Id)).ToList())
            {
                _cards[card.Id] = card with { IsPublished = true, OrderNo = request.OrderNo, PaidAt = request.PaidAt };
                _pins[card.Id] = Random.Shared.Next(10000).ToString("D4");
                published.Add(new PublishedGiftCardModel(card.Id, card.Number, _pins[card.Id]));
            }
            return new PublishGiftCardCommandResponse(published);
        });

    public ValueTask UnPublishGiftCards(UnPublishGiftCardCommand request, CallContext context = default) =>
        Locked(() =>
        {
            foreach (var card in CardsOf(request.TenantId).Where(c => request.GiftCardIds?.Contains(c.Id) == true).ToList())
                _cards[card.Id] = card with { IsPublished = false };
        });

    public ValueTask<RefundPaymentCommandResponse> RefundGiftCardPayment(RefundPaymentCommand request, CallContext context = default) =>
        Locked(() =>
        {
            var card = CardOf(request.TenantId, request.GiftCardId);
            var amount = AmountOf(request.RefundAmount);
            var (transactionId, _) = _ledger.Refund(request.TransactionId, card.Id, amount);
            _cards[card.Id] = card with { Balance = Add(card.Balance, amount) };
            return new RefundPaymentCommandResponse(transactionId, _cards[card.Id].Balance);
        });
}
