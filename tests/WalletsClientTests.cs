/*
 * Drives WalletsClient against the running service. It covers the tenant's seeded wallets, drafts
 * and their updates, discount paging and moves, and filtered lists. It also covers publishing and
 * topping up by check, payments with or without a wallet, refunds, unpublishing and links. Wallets
 * that tests pay with start from fresh draft numbers, while the discount, list and link tests rely
 * on the seeded wallets named below. The discount-move test leaves the seeded wallet of the second
 * discount with no discount afterwards.
 */
using Weltetor.Wildcat.Card.Communication.Client.Wallets;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1.Checks.Sales;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.CreatePayment;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Models;
using Weltetor.Wildcat.Domain.Abstractions.Enums;
using Weltetor.Wildcat.Domain.Abstractions.Exceptions;
using static Weltetor.Wildcat.Card.Communication.Client.Tests.CardServiceFixture;

namespace Weltetor.Wildcat.Card.Communication.Client.Tests;

[Collection(nameof(CardServiceFixture))]
public class WalletsClientTests(CardServiceFixture service)
{
    // Seed wallets of appsettings.json: two of the tenant share the first discount, one has the second.
    private static readonly Guid FirstDiscountId = Guid.Parse("d15c0a7e-0000-4000-8000-000000000001");
    private static readonly Guid SecondDiscountId = Guid.Parse("d15c0a7e-0000-4000-8000-000000000002");
    /// <summary>
    /// A published seeded wallet of the tenant; the filtered-list test expects it alone among
    /// published matches.
    /// </summary>
    private const string SeedNumber = "+10000000002";

    private readonly WalletsClient _client = new(service.Options(), Logger);
    private readonly FixedCorrelationId _correlation = new(Guid.NewGuid());

    private async Task<Guid> CreateDraft(string number) =>
        (await _client.CreateDraftWalletAsync(OutletId, number, WalletNumberTypes.Card, _correlation, default)).Id;

    /// <summary>
    /// Publishes a new draft through a one-line check with the wallet in the wallet slot; the check
    /// id is returned because the later top-up is looked up by it.
    /// </summary>
    private async Task<(Guid Id, Guid CheckId, List<Guid> Published)> Publish(decimal amount)
    {
        var id = await CreateDraft(NewNumber());
        var check = new CheckModel(Guid.NewGuid(), [new CheckItemModel(null, id, new MoneyModel(amount))]);
        var published = await _client.PublishWalletsAsync(TenantId, check, 3, DateTime.UtcNow, _correlation, default);
        return (id, check.Id, published.WalletIds);
    }

    /// <summary>
    /// Single is used because the check holds one wallet line.
    /// </summary>
    private async Task<WalletModel> TopUp(Guid checkId, Guid paymentId, decimal total) =>
        (await _client.TopUpWalletsAsync(OutletId, checkId, paymentId, new MoneyModel(total), WalletProviderTypes.Internal,
            _correlation, default)).Wallets.Single();

    /// <summary>
    /// A published wallet has no balance until its check is topped up, so selling takes both steps
    /// with a fresh payment id.
    /// </summary>
    private async Task<Guid> Sell(decimal amount)
    {
        var (id, checkId, _) = await Publish(amount);
        await TopUp(checkId, Guid.NewGuid(), amount);
        return id;
    }

    /// <summary>
    /// A null wallet id makes a payment that rests on a QR code for the same check and payment.
    /// </summary>
    private Task<CreatePaymentWalletCommandResponse> Pay(Guid? walletId, decimal amount, Guid checkId, Guid paymentId) =>
        _client.UseWalletAsync(OutletId, walletId, new MoneyModel(amount), Guid.NewGuid(), 9, WalletProviderTypes.Internal,
            checkId, paymentId, _correlation, default);

    private async Task<WalletModel> Get(Guid id) => (await _client.GetWalletByIdAsync(TenantId, id, _correlation, default)).Wallet;

    [Fact]
    public async Task The_tenant_list_holds_its_own_wallets_only()
    {
        var wallets = (await _client.GetWalletsAsync(TenantId, _correlation, default)).Wallets;

        Assert.Contains(wallets, w => w.Number == SeedNumber);
        Assert.All(wallets, w => Assert.Equal(TenantId, w.TenantId));
    }

    [Fact]
    public async Task A_draft_has_no_balance_and_is_found_by_id_and_by_its_changed_number()
    {
        var id = await CreateDraft(NewNumber());
        var draft = await Get(id);
        // A new draft starts at zero and unpublished.
        Assert.Equal((0m, false), (draft.Balance.Amount, draft.IsPublished));
        var number = NewNumber();

        await _client.UpdateDraftWalletAsync(id, OutletId, number, WalletNumberTypes.Phone, _correlation, default);

        Assert.Equal(id, (await _client.GetWalletByNumberAsync(TenantId, number, WalletNumberTypes.Phone, _correlation, default)).Wallet.Id);
    }

    [Fact]
    public async Task The_wallets_of_a_discount_come_in_pages_with_the_total_count()
    {
        // Offset 1 and limit 1 over the two seeded wallets of the first discount give one wallet
        // on the page and a total count of 2.
        var page = await _client.GetWalletsByDiscountIdAsync(TenantId, FirstDiscountId, 1, 1, _correlation, default);

        Assert.Equal((1, 2), (page.Wallets.Count, page.TotalCount));
    }

    [Fact]
    public async Task Wallets_move_from_an_old_discount_to_a_new_one_or_to_none()
    {
        var newDiscountId = Guid.NewGuid();

        await _client.UpdateDiscountsByOldDiscountIdAsync(TenantId, SecondDiscountId, newDiscountId, _correlation, default);
        var moved = await _client.GetWalletsByDiscountIdAsync(TenantId, newDiscountId, 0, 10, _correlation, default);
        // Moves the wallet on from the new discount to none; the count of 1 before the move and 0
        // after it shows both moves.
        await _client.UpdateDiscountsByOldDiscountIdAsync(TenantId, newDiscountId, null, _correlation, default);

        Assert.Equal(1, moved.TotalCount);
        Assert.Equal(0, (await _client.GetWalletsByDiscountIdAsync(TenantId, newDiscountId, 0, 10, _correlation, default)).TotalCount);
    }

    [Fact]
    public async Task The_filtered_list_matches_property_names_in_any_case_and_refuses_unknown_ones()
    {
        var draftNumber = NewNumber();
        await CreateDraft(draftNumber);

        // Keys differ in case from the property names. Within a key any listed value matches, and
        // across keys all must match, so the unpublished draft drops out and only the seeded
        // wallet remains.
        var wallets = (await _client.GetWalletListAsync(new() { ["number"] = [SeedNumber, draftNumber], ["ISPUBLISHED"] = ["true"] },
            _correlation, default)).Wallets;

        Assert.Equal(SeedNumber, Assert.Single(wallets).Number);
        // A key that names no wallet property is refused as a bad request.
        await Assert.ThrowsAsync<BadRequestException>(() =>
            _client.GetWalletListAsync(new() { ["colour"] = ["red"] }, _correlation, default));
    }

    [Fact]
    public async Task A_published_check_tops_up_its_wallets_once_by_its_total()
    {
        var (id, checkId, published) = await Publish(40);
        var paymentId = Guid.NewGuid();

        // The wallet on the check was an unpublished draft, so it alone is reported as published.
        Assert.Equal([id], published);
        // A total of 39 against a line of 40 is refused and does not count as a top-up, so the
        // same payment id then succeeds with 40, and a repeat of that payment is refused.
        await Assert.ThrowsAsync<BadRequestException>(() => TopUp(checkId, paymentId, 39));
        Assert.Equal(40, (await TopUp(checkId, paymentId, 40)).Balance.Amount);
        await Assert.ThrowsAsync<BadRequestException>(() => TopUp(checkId, paymentId, 40));
    }

    [Fact]
    public async Task A_wallet_payment_lowers_the_balance_and_its_refund_raises_it()
    {
        var id = await Sell(40);
        var payment = await Pay(id, 15, Guid.NewGuid(), Guid.NewGuid());
        // 40 topped up less 15 paid leaves 25; refunding 5 of the payment brings it to 30.
        Assert.Equal(25, payment.Balance.Amount);
        Assert.True((await _client.ValidateWalletRefundAsync(TenantId, id, _correlation, default)).IsValid);

        var refund = await _client.RefundWalletAsync(TenantId, id, OutletId, null, payment.TransactionId, "returned", new MoneyModel(5),
            "R-1", WalletProviderTypes.Internal, _correlation, default);

        Assert.Equal(30, refund.Balance.Amount);
    }

    [Fact]
    public async Task A_payment_above_the_balance_is_refused()
    {
        var id = await Sell(10);

        await Assert.ThrowsAsync<BadRequestException>(() => Pay(id, 11, Guid.NewGuid(), Guid.NewGuid()));

        Assert.Equal(10, (await Get(id)).Balance.Amount);
    }

    [Fact]
    public async Task A_payment_without_a_wallet_needs_a_payment_qr_code_for_its_check_payment_and_amount()
    {
        var (checkId, paymentId) = (Guid.NewGuid(), Guid.NewGuid());

        var qrCode = await _client.GetWalletQrCodeAsync(WalletProviderTypes.External, TenantId, 12.5m, checkId, paymentId,
            WalletQrTypes.Payment, _correlation, default);

        // The code joins provider, type, check id, payment id and amount with colons, the amount
        // written invariantly as 12.5.
        Assert.Equal($"External:Payment:{checkId}:{paymentId}:12.5", qrCode.QrCode);
        // A payment without a wallet must match the QR code's amount and payment id; 12 instead of
        // 12.5, or another payment id, is refused.
        await Assert.ThrowsAsync<BadRequestException>(() => Pay(null, 12, checkId, paymentId));
        await Assert.ThrowsAsync<BadRequestException>(() => Pay(null, 12.5m, checkId, Guid.NewGuid()));
        await Pay(null, 12.5m, checkId, paymentId);
    }

    [Fact]
    public async Task An_unpublished_wallet_takes_no_refund()
    {
        var id = await Sell(10);

        // Unpublishing the sold wallet makes its refund check fail.
        await _client.UnPublishWalletsAsync(TenantId, [id], _correlation, default);

        Assert.False((await _client.ValidateWalletRefundAsync(TenantId, id, _correlation, default)).IsValid);
    }

    [Fact]
    public async Task A_wallet_links_another_wallet_number_once()
    {
        var id = await CreateDraft(NewNumber());

        await _client.ManageWalletLinks(OutletId, id, SeedNumber, _correlation, default);
        // The second, identical link adds nothing, so the number appears once.
        await _client.ManageWalletLinks(OutletId, id, SeedNumber, _correlation, default);

        Assert.Equal([SeedNumber], (await Get(id)).LinkedWalletNumbers);
    }
}
