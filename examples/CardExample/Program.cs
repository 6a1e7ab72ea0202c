// Sells a gift card and a wallet through the library and prints each result.
// Arguments: [host] [user name] [password]; by default the stand-in card service and a user of its settings.
using Microsoft.Extensions.Options;
using Serilog;
using Weltetor.Wildcat.Card.Communication.Client;
using Weltetor.Wildcat.Card.Communication.Client.GiftCards;
using Weltetor.Wildcat.Card.Communication.Client.Wallets;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1.Checks.Sales;
using Weltetor.Wildcat.Domain.Abstractions.Enums;
using Weltetor.Wildcat.Domain.Abstractions.Services;

// A missing argument makes ElementAtOrDefault give null, so its default is used instead; both
// clients below share these options.
var options = Options.Create(new ClientOptions
{
    Host = args.ElementAtOrDefault(0) ?? "http://127.0.0.1:5080",
    UserName = args.ElementAtOrDefault(1) ?? "pos",
    Password = args.ElementAtOrDefault(2) ?? "pos-secret",
    TimeOut = 10
});
var logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();
// One provider for the whole run, so every call below sends the same correlation id.
var correlation = new NewCorrelationId();
// An outlet of the stand-in's settings and its tenant.
var outletId = Guid.Parse("0b1c0a8e-53a3-4a0e-9d7e-1f4f6f3b2a01");
var tenantId = Guid.Parse("7d2f3c9a-1b4e-4c8d-a5f6-3e2d1c0b9a01");
// Ten digits, from 1000000000 to 9999999998, since the upper bound of NextInt64 is exclusive; the
// gift card and the wallet both get this number.
var number = Random.Shared.NextInt64(1_000_000_000, 9_999_999_999).ToString();

using var giftCards = new GiftCardsClient(options, logger);
var cardId = (await giftCards.CreateDraftGiftCard(outletId, number, CardNumberTypes.Barcode, new MoneyModel(50), correlation, default)).Id;
Console.WriteLine($"Gift card draft {cardId}, number {number}");
var cardCheck = new CheckModel(Guid.NewGuid(), [new CheckItemModel(cardId, null, new MoneyModel(50))]);
// The check's one item names the draft with its 50; Single throws unless exactly one card comes
// back, and that card's PIN is needed for the payment below.
var pin = (await giftCards.PublishGiftCards(tenantId, cardCheck, 1, DateTime.UtcNow, correlation, default)).GiftCards.Single().Pin;
Console.WriteLine($"Published with PIN {pin}");
var cardPayment = await giftCards.UseGiftCard(outletId, cardId, new MoneyModel(20), Guid.NewGuid(), 1, pin, correlation, default);
Console.WriteLine($"Paid 20: transaction {cardPayment.TransactionId}");
var card = (await giftCards.GetGiftCardDetails(tenantId, cardId, correlation, default)).GiftCard;
// Against the service in stubs, the balance starts at the draft's 50 and the payment adds -20 to
// it, so this shows a balance of 30 of 50.
Console.WriteLine($"Gift card {card.Number}: published {card.IsPublished}, order {card.OrderNo}, balance {card.Balance.Amount} of {card.Amount.Amount}");

using var wallets = new WalletsClient(options, logger);
var walletId = (await wallets.CreateDraftWalletAsync(outletId, number, WalletNumberTypes.Card, correlation, default)).Id;
Console.WriteLine($"Wallet draft {walletId}, number {number}");
// The wallet's sale goes through a check item with no gift card id, and this check's id later
// names the top-up.
var walletCheck = new CheckModel(Guid.NewGuid(), [new CheckItemModel(null, walletId, new MoneyModel(30))]);
await wallets.PublishWalletsAsync(tenantId, walletCheck, 2, DateTime.UtcNow, correlation, default);
var topUp = await wallets.TopUpWalletsAsync(outletId, walletCheck.Id, Guid.NewGuid(), new MoneyModel(30), WalletProviderTypes.Internal,
    correlation, default);
// Single throws unless the top-up returns exactly one wallet.
Console.WriteLine($"Published and topped up: balance {topUp.Wallets.Single().Balance.Amount}");
// The payment is under order 2, and the three fresh Guids fill the tenant user, check and payment
// ids.
var walletPayment = await wallets.UseWalletAsync(outletId, walletId, new MoneyModel(12), Guid.NewGuid(), 2, WalletProviderTypes.Internal,
    Guid.NewGuid(), Guid.NewGuid(), correlation, default);
Console.WriteLine($"Paid 12: transaction {walletPayment.TransactionId}");
var wallet = (await wallets.GetWalletByIdAsync(tenantId, walletId, correlation, default)).Wallet;
Console.WriteLine($"Wallet {wallet.Number}: published {wallet.IsPublished}, balance {wallet.Balance.Amount}");

class NewCorrelationId : IXCorrelationIdProvider
{
    /// <summary>
    /// Set once when the object is made, so every read gives the same id.
    /// </summary>
    public Guid? CorrelationId { get; } = Guid.NewGuid();
}
