/*
 * Drives GiftCardsClient against the running service through a card's life: draft, update,
 * publishing with a PIN, payment, refund and unpublishing, plus the refusals along the way. Each
 * test makes its own cards with fresh numbers, so tests sharing the service never touch each
 * other's balances. One correlation id serves every call of a test instance.
 */
using Weltetor.Wildcat.Card.Communication.Client.GiftCards;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1.Checks.Sales;
using Weltetor.Wildcat.Domain.Abstractions.Enums;
using Weltetor.Wildcat.Domain.Abstractions.Exceptions;
using static Weltetor.Wildcat.Card.Communication.Client.Tests.CardServiceFixture;

namespace Weltetor.Wildcat.Card.Communication.Client.Tests;

[Collection(nameof(CardServiceFixture))]
public class GiftCardsClientTests(CardServiceFixture service)
{
    private readonly GiftCardsClient _client = new(service.Options(), Logger);
    private readonly FixedCorrelationId _correlation = new(Guid.NewGuid());

    /// <summary>
    /// The amount given to the draft becomes its starting balance, as the first test asserts.
    /// </summary>
    private async Task<Guid> CreateDraft(string number, decimal amount) =>
        (await _client.CreateDraftGiftCard(OutletId, number, CardNumberTypes.Barcode, new MoneyModel(amount), _correlation, default)).Id;

    /// <summary>
    /// Creates a draft and publishes it through a one-line check that puts the card in the gift
    /// card slot and nothing in the wallet slot; publishing yields the PIN needed to pay, and 7 is
    /// the order number read back later.
    /// </summary>
    private async Task<(Guid Id, string Pin)> Sell(decimal amount)
    {
        var id = await CreateDraft(NewNumber(), amount);
        var check = new CheckModel(Guid.NewGuid(), [new CheckItemModel(id, null, new MoneyModel(amount))]);
        var published = await _client.PublishGiftCards(TenantId, check, 7, DateTime.UtcNow, _correlation, default);
        return (id, published.GiftCards.Single().Pin);
    }

    private async Task<decimal> Balance(Guid id) =>
        (await _client.GetGiftCardDetails(TenantId, id, _correlation, default)).GiftCard.Balance.Amount;

    [Fact]
    public async Task A_draft_is_unpublished_with_its_amount_as_balance()
    {
        var id = await CreateDraft(NewNumber(), 25);

        var card = (await _client.GetGiftCardDetails(TenantId, id, _correlation, default)).GiftCard;

        Assert.False(card.IsPublished);
        Assert.Equal(25, card.Balance.Amount);
    }

    [Fact]
    public async Task An_updated_draft_is_found_by_its_new_number_and_filters()
    {
        var id = await CreateDraft(NewNumber(), 10);
        var number = NewNumber();

        await _client.UpdateDraftGiftCard(OutletId, id, number, CardNumberTypes.QrCode, new MoneyModel(40), _correlation, default);

        // The new number with the outlet and the Internal provider finds the card. The same number
        // with no outlet and the External provider is expected to find nothing.
        var card = (await _client.GetGiftCardDetailsByNumber(TenantId, number, OutletId, GiftCardProviderTypes.Internal, _correlation, default)).GiftCard;
        Assert.Equal((id, CardNumberTypes.QrCode, 40m), (card.Id, card.NumberType, card.Balance.Amount));
        await Assert.ThrowsAsync<NotFoundException>(async () =>
            await _client.GetGiftCardDetailsByNumber(TenantId, number, null, GiftCardProviderTypes.External, _correlation, default));
    }

    [Fact]
    public async Task Published_cards_get_a_pin_and_are_active_until_unpublished()
    {
        var (id, pin) = await Sell(30);

        // A PIN is exactly four digits.
        Assert.Matches("^[0-9]{4}$", pin);
        var card = (await _client.GetActiveGiftCardsListAsync(TenantId, _correlation, default)).GiftCards.Single(c => c.Id == id);
        // The order number passed on publishing comes back on the active card.
        Assert.Equal(7, card.OrderNo);

        await _client.UnPublishGiftCards(TenantId, [id], _correlation, default);

        // The ?? [] covers a list that comes back null when no card is active.
        var active = (await _client.GetActiveGiftCardsListAsync(TenantId, _correlation, default)).GiftCards ?? [];
        Assert.DoesNotContain(active, c => c.Id == id);
    }

    [Fact]
    public async Task A_payment_lowers_the_balance_and_a_refund_gives_back_what_is_left_of_it()
    {
        var (id, pin) = await Sell(50);

        var payment = await _client.UseGiftCard(OutletId, id, new MoneyModel(30), Guid.NewGuid(), 1, pin, _correlation, default);
        Assert.Equal(20, payment.Balance.Amount);
        // A refund of the full 30 just paid is valid right after the payment.
        Assert.True((await _client.ValidateGiftCardRefund(TenantId, id, new MoneyModel(30), _correlation, default)).IsValid);

        var refund = await _client.RefundGiftCardPayment(TenantId, id, null, payment.TransactionId, OutletId, "returned",
            new MoneyModel(10), null, null, _correlation, default);

        // Worked numbers: 50 sold, less 30 paid, leaves 20. Refunding 10 of the 30 brings the
        // balance to 30, and only 20 of that payment is left to refund, so 21 fails validation and
        // the refund of 21 is refused.
        Assert.Equal(30, refund.Balance.Amount);
        Assert.False((await _client.ValidateGiftCardRefund(TenantId, id, new MoneyModel(21), _correlation, default)).IsValid);
        await Assert.ThrowsAsync<BadRequestException>(async () => await _client.RefundGiftCardPayment(TenantId, id, null,
            payment.TransactionId, OutletId, "again", new MoneyModel(21), null, null, _correlation, default));
    }

    [Fact]
    public async Task A_wrong_pin_or_a_payment_above_the_balance_is_refused_and_takes_nothing()
    {
        var (id, pin) = await Sell(20);

        // A PIN that surely differs from the real one: 0001 when the real one is 0000, otherwise
        // 0000.
        await Assert.ThrowsAsync<BadRequestException>(async () =>
            await _client.UseGiftCard(OutletId, id, new MoneyModel(5), Guid.NewGuid(), 1, pin == "0000" ? "0001" : "0000", _correlation, default));
        await Assert.ThrowsAsync<BadRequestException>(async () =>
            await _client.UseGiftCard(OutletId, id, new MoneyModel(21), Guid.NewGuid(), 1, pin, _correlation, default));

        // Neither refusal takes anything, so the balance stays at the 20 the card was sold with.
        Assert.Equal(20, await Balance(id));
    }

    [Fact]
    public async Task Unknown_cards_and_wrong_credentials_are_refused_by_status()
    {
        var error = await Assert.ThrowsAsync<NotFoundException>(async () =>
            await _client.GetGiftCardDetails(TenantId, Guid.NewGuid(), _correlation, default));
        // The refusal carries a non-empty error code read from the service's trailer.
        Assert.NotEqual(Guid.Empty, error.ErrorCode);

        // A client with a wrong password is refused as unauthenticated, which the client is
        // expected to raise as UnauthorizedException.
        using var stranger = new GiftCardsClient(service.Options(password: "wrong"), Logger);
        await Assert.ThrowsAsync<UnauthorizedException>(() => stranger.GetActiveGiftCardsListAsync(TenantId, _correlation, default));
    }
}
