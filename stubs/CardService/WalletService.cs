using System.Reflection;
using ProtoBuf.Grpc;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1.Checks.Sales;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.CreateDraft;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.CreatePayment;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.ManageWalletLinks;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.Publish;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.Refund;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.TopUp;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.UnPublish;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.UpdateDiscount;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.UpdateDraft;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.ValidateWalletRefund;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Models;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.GetWalletList;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.ListByDiscountId;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.ListTenantWallets;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.Qr;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.WalletDetailById;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.WalletDetailByNumber;
using Weltetor.Wildcat.Domain.Abstractions.Enums;

/// <summary>
/// The stand-in's wallets, starting from those that the settings hold.
/// </summary>
class WalletService(IConfiguration config) : InMemoryService(config), IWalletService
{
    private readonly Dictionary<Guid, WalletModel> _wallets = config.GetSection("Wallets").GetChildren().Select(w => new WalletModel(
        w.GetValue<Guid>("Id"), w.GetValue<Guid>("TenantId"), w.GetValue<Guid>("OutletId"), w["Number"],
        w.GetValue<WalletNumberTypes>("NumberType"), new MoneyModel(w.GetValue<decimal>("Balance")), w.GetValue<Guid?>("DiscountId"),
        w.GetValue<bool>("IsPublished"), [])).ToDictionary(w => w.Id);
    private readonly Dictionary<Guid, List<CheckItemModel>> _checkWalletLines = new();
    private readonly HashSet<(Guid CheckId, Guid PaymentId)> _toppedUp = new();
    private readonly Dictionary<(Guid CheckId, Guid PaymentId), (Guid TenantId, WalletQrTypes Type, decimal Amount)> _qrCodes = new();
    private readonly Ledger _ledger = new();

    private IEnumerable<WalletModel> WalletsOf(Guid tenantId) => _wallets.Values.Where(w => w.TenantId == tenantId);

    private WalletModel WalletOf(Guid tenantId, Guid walletId) =>
        Found(WalletsOf(tenantId).FirstOrDefault(w => w.Id == walletId), "Wallet");

    private WalletModel Save(WalletModel wallet) => _wallets[wallet.Id] = wallet;

    public Task<ListTenantWalletsQueryResponse> GetWalletsAsync(ListTenantWalletsQuery request, CallContext context = default) =>
        Locked(() => new ListTenantWalletsQueryResponse(WalletsOf(request.TenantId).ToList())).AsTask();

    public Task<CreatedResponse> CreateDraftWalletAsync(CreateDraftWalletCommand request, CallContext context = default) =>
        Locked(() =>
        {
            var tenantId = TenantOf(request.OutletId);
            CheckNumber(request.WalletNumber, WalletsOf(tenantId).Select(w => w.Number));
            return new CreatedResponse(Save(new WalletModel(Guid.NewGuid(), tenantId, request.OutletId, request.WalletNumber,
                request.WalletNumberType, new MoneyModel(0), null, false, [])).Id);
        }).AsTask();

    public Task UpdateDraftWalletAsync(UpdateDraftWalletCommand request, CallContext context = default) =>
        Locked(() =>
        {
            var tenantId = TenantOf(request.OutletId);
            var draft = WalletOf(tenantId, request.DraftId);
            Check(!draft.IsPublished, "Only an unpublished wallet can be changed");
            CheckNumber(request.WalletNumber, WalletsOf(tenantId).Where(w => w.Id != draft.Id).Select(w => w.Number));
            Save(draft with { OutletId = request.OutletId, Number = request.WalletNumber, NumberType = request.WalletNumberType });
        }).AsTask();

    public Task<ListWalletsByDiscountIdQueryResponse> GetWalletsByDiscountIdAsync(ListWalletsByDiscountIdQuery request, CallContext context = default) =>
        Locked(() =>
        {
            var wallets = WalletsOf(request.TenantId).Where(w => w.DiscountId == request.DiscountId).ToList();
            return new ListWalletsByDiscountIdQueryResponse(wallets.Skip(request.Offset).Take(request.Limit).ToList(), wallets.Count);
        }).AsTask();

    public Task UpdateDiscountsByOldDiscountIdAsync(UpdateDiscountCommand request, CallContext context = default) =>
        Locked(() =>
        {
            foreach (var wallet in WalletsOf(request.TenantId).Where(w => w.DiscountId == request.OldDiscountId).ToList())
                Save(wallet with { DiscountId = request.NewDiscountId });
        }).AsTask();

    public Task<ListWalletsQueryResponse> GetWalletListAsync(ListWalletsQuery request, CallContext context = default) =>
        Locked(() =>
        {
            var wallets = _wallets.Values.AsEnumerable();
            foreach (var (key, values) in request.Filter ?? [])
            {
                var property = typeof(WalletModel).GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                Check(property is not null, "Unknown filter key");
                wallets = wallets.Where(w => values?.Contains(property.GetValue(w)?.ToString(), StringComparer.OrdinalIgnoreCase) == true);
            }
            return new ListWalletsQueryResponse(wallets.ToList());
        }).AsTask();

    public Task<DetailWalletQueryResponse> GetWalletByIdAsync(DetailWalletQuery request, CallContext context = default) =>
        Locked(() => new DetailWalletQueryResponse(WalletOf(request.TenantId, request.WalletId))).AsTask();

    public Task<DetailWalletByNumberQueryRespnose> GetWalletByNumberAsync(DetailWalletByNumberQuery request, CallContext context = default) =>
        Locked(() => new DetailWalletByNumberQueryRespnose(Found(WalletsOf(request.TenantId).FirstOrDefault(w =>
            w.Number == request.WalletNumber && w.NumberType == request.WalletNumberType), "Wallet"))).AsTask();

    /// <summary>
    /// Without a wallet id, the payment stands on a payment QR code made for the same check,
    /// payment and amount, and is kept without a wallet.
    /// </summary>
    public Task<CreatePaymentWalletCommandResponse> UseWalletAsync(CreatePaymentWalletCommand request, CallContext context = default) =>
        Locked(() =>
        {
            var tenantId = TenantOf(request.OutletId);
            var amount = AmountOf(request.Payment);
            if (request.WalletId is not Guid walletId)
            {
                Check(_qrCodes.TryGetValue((request.CheckId, request.PaymentId), out var qrCode) && qrCode == (tenantId, WalletQrTypes.Payment, amount),
                    "No payment QR code was made for this check, payment and amount");
                return new CreatePaymentWalletCommandResponse(_ledger.Pay(null, amount), null);
            }

            var wallet = WalletOf(tenantId, walletId);
            Check(wallet.IsPublished, "The wallet is not published");
            CheckPayment(request.Payment, wallet.Balance);
            wallet = Save(wallet with { Balance = Add(wallet.Balance, -amount) });
            return new CreatePaymentWalletCommandResponse(_ledger.Pay(wallet.Id, amount), wallet.Balance);
        }).AsTask();

    public Task<RefundPaymentWalletCommandResponse> RefundWalletAsync(RefundPaymentWalletCommand request, CallContext context = default) =>
        Locked(() =>
        {
            if (request.WalletId is Guid givenWalletId)
                WalletOf(request.TenantId, givenWalletId);
            var amount = AmountOf(request.RefundAmount);
            var (transactionId, walletId) = _ledger.Refund(request.TransactionId, request.WalletId, amount);
            if (walletId is not Guid paidWalletId)
                return new RefundPaymentWalletCommandResponse(transactionId, null);

            var wallet = _wallets[paidWalletId];
            return new RefundPaymentWalletCommandResponse(transactionId,
                Save(wallet with { Balance = Add(wallet.Balance, amount) }).Balance);
        }).AsTask();

    public Task<ValidateWalletRefundCommandResponse> ValidateWalletRefundAsync(ValidateWalletRefundCommand request, CallContext context = default) =>
        Locked(() => new ValidateWalletRefundCommandResponse(WalletOf(request.TenantId, request.WalletId).IsPublished)).AsTask();

    /// <summary>
    /// Publishes the check's unpublished wallets, and keeps the check's wallet lines for its top-up.
    /// </summary>
    public Task<PublishWalletCommandResponse> PublishWalletsAsync(PublishWalletCommand request, CallContext context = default) =>
        Locked(() =>
        {
            var lines = request.Check?.Items?.Where(i => WalletsOf(request.TenantId).Any(w => w.Id == i.WalletId)).ToList() ?? [];
            if (lines.Count > 0)
                _checkWalletLines[request.Check.Id] = lines;

            var drafts = WalletsOf(request.TenantId).Where(w => !w.IsPublished && lines.Any(l => l.WalletId == w.Id)).ToList();
            return new PublishWalletCommandResponse(drafts.Select(w => Save(w with { IsPublished = true }).Id).ToList());
        }).AsTask();

    public Task UnPublishWalletsAsync(UnPublishWalletsCommand request, CallContext context = default) =>
        Locked(() =>
        {
            foreach (var wallet in WalletsOf(request.TenantId).Where(w => request.WalletIds?.Contains(w.Id) == true).ToList())
                Save(wallet with { IsPublished = false });
        }).AsTask();

    public Task<TopUpWalletCommandResponse> TopUpWalletsAsync(TopUpWalletCommand request, CallContext context = default) =>
        Locked(() =>
        {
            TenantOf(request.OutletId);
            var lines = Found(_checkWalletLines.GetValueOrDefault(request.CheckId), "Check");
            Check(!_toppedUp.Contains((request.CheckId, request.PaymentId)), "This check payment has topped up already");
            Check(AmountOf(request.TotalAmount) == lines.Sum(l => AmountOf(l.Amount)), "The total must equal the check's wallet lines");
            _toppedUp.Add((request.CheckId, request.PaymentId));

            return new TopUpWalletCommandResponse(lines.Select(line =>
            {
                var wallet = _wallets[line.WalletId.Value];
                return Save(wallet with { Balance = Add(wallet.Balance, AmountOf(line.Amount)) });
            }).ToList());
        }).AsTask();

    public Task<WalletsQrQueryResponse> GetWalletQrCodeAsync(WalletsQrQuery request, CallContext context = default) =>
        Locked(() =>
        {
            _qrCodes[(request.CheckId, request.PaymentId)] = (request.TenantId, request.Type, request.Amount);
            return new WalletsQrQueryResponse(FormattableString.Invariant(
                $"{request.WalletProviderType}:{request.Type}:{request.CheckId}:{request.PaymentId}:{request.Amount}"));
        }).AsTask();

    public Task ManageWalletLinks(ManageWalletLinksCommand request, CallContext context = default) =>
        Locked(() =>
        {
            var tenantId = TenantOf(request.OutletId);
            var wallet = WalletOf(tenantId, request.WalletId);
            Found(WalletsOf(tenantId).FirstOrDefault(w => w.Number == request.LinkingWalletNumber), "Linking wallet");
            var linked = wallet.LinkedWalletNumbers ?? [];
            if (!linked.Contains(request.LinkingWalletNumber))
                Save(wallet with { LinkedWalletNumbers = [.. linked, request.LinkingWalletNumber] });
        }).AsTask();
}
