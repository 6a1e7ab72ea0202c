/*
 * Forwards wallet operations to a remote gRPC wallet service: drafts, discounts, lookups,
 * payments, refunds, publishing, top-ups, QR codes and wallet links. Every method follows the same
 * three steps: pack its arguments positionally into a command or query object, create an
 * IWalletService proxy from the base class's channel, and await the remote call inside
 * ExecuteWithErrorHandlingAsync. Each call gets its context from GetCallContext, built from the
 * caller's correlation id provider, the shared timeout and the caller's cancellation token. The
 * only state kept here is that timeout, set once in the constructor and only read afterwards.
 */
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1.Checks.Sales;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.Publish;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.CreateDraft;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.CreatePayment;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.Refund;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.UnPublish;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.UpdateDraft;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.UpdateDiscount;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.ValidateWalletRefund;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.GetWalletList;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.ListByDiscountId;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.ListTenantWallets;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.Qr;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.TopUp;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.WalletDetailById;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.WalletDetailByNumber;
using Weltetor.Wildcat.Domain.Abstractions.Enums;
using Weltetor.Wildcat.Domain.Abstractions.Services;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.ManageWalletLinks;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Serilog;

namespace Weltetor.Wildcat.Card.Communication.Client.Wallets;

/// <summary>
/// The channel, GetCallContext and ExecuteWithErrorHandlingAsync come from BaseClient; this class
/// only chooses the request object and the remote method for each operation.
/// </summary>
public class WalletsClient : BaseClient, IWalletsClient
{
    /// <summary>
    /// Read-only after construction, so every call made through this instance uses the same
    /// deadline value.
    /// </summary>
    private readonly TimeSpan _timeout;
    public WalletsClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
    {
        // The configured TimeOut is read as seconds, so a value of 30 gives a 30-second span that
        // is passed to every call context.
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
    }

    public async Task<ListTenantWalletsQueryResponse> GetWalletsAsync(Guid tenantId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var query = new ListTenantWalletsQuery(tenantId);

        // A new proxy is created inside each method rather than kept in a field, so no proxy state
        // carries over from one call to the next.
        var walletService = _grpcChannel.CreateGrpcService<IWalletService>();

        // The remote call is wrapped in a lambda so the base class runs it inside its own error
        // handling; the awaited service response is returned unchanged.
        return await ExecuteWithErrorHandlingAsync(async () =>
            await walletService.GetWalletsAsync(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<CreatedResponse> CreateDraftWalletAsync(Guid outletId, string walletNumber,
        WalletNumberTypes walletNumberType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // Arguments go straight into the command with no checks here, so an empty or null wallet
        // number reaches the server as it is.
        var command = new CreateDraftWalletCommand(outletId, walletNumber, walletNumberType);

        var walletService = _grpcChannel.CreateGrpcService<IWalletService>();
        
        return await ExecuteWithErrorHandlingAsync(async () =>
             await walletService.CreateDraftWalletAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task UpdateDraftWalletAsync(Guid draftId, Guid outletId, string walletNumber,
        WalletNumberTypes walletNumberType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var command = new UpdateDraftWalletCommand(draftId, outletId, walletNumber, walletNumberType);

        var walletService = _grpcChannel.CreateGrpcService<IWalletService>();

        // The response is awaited only so that errors surface through the wrapper; no value is
        // returned to the caller.
        await ExecuteWithErrorHandlingAsync(async () =>
            await walletService.UpdateDraftWalletAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<ListWalletsByDiscountIdQueryResponse> GetWalletsByDiscountIdAsync(Guid tenantId, Guid discountId, int offset, int limit,
        IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // Offset and limit are passed through without bounds checks; offset 20 with limit 10 asks
        // the server for the page of up to ten wallets after the first twenty.
        var query = new ListWalletsByDiscountIdQuery(tenantId, discountId, offset, limit);

        var walletService = _grpcChannel.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () =>
            await walletService.GetWalletsByDiscountIdAsync(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task UpdateDiscountsByOldDiscountIdAsync(Guid tenantId, Guid oldDiscountId, Guid? newDiscountId,
        IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // newDiscountId is nullable and goes into the command as given; how the server treats null
        // is decided remotely, not here.
        var command = new UpdateDiscountCommand(tenantId, oldDiscountId, newDiscountId);

        var walletService = _grpcChannel.CreateGrpcService<IWalletService>();

        await ExecuteWithErrorHandlingAsync(async () =>
            await walletService.UpdateDiscountsByOldDiscountIdAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<ListWalletsQueryResponse> GetWalletListAsync(Dictionary<string, string[]> filter, IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // The filter dictionary maps each key to an array of values and is handed over as the same
        // instance, not copied.
        var query = new ListWalletsQuery(filter);

        var walletService = _grpcChannel.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () =>
            await walletService.GetWalletListAsync(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<DetailWalletQueryResponse> GetWalletByIdAsync(Guid tenantId, Guid walletId, IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var query = new DetailWalletQuery(tenantId, walletId);

        var walletService = _grpcChannel.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () =>
            await walletService.GetWalletByIdAsync(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<DetailWalletByNumberQueryRespnose> GetWalletByNumberAsync(Guid tenantId, string walletNumber,
        WalletNumberTypes walletNumberType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // The number and its type travel together, so the same number string can identify
        // different wallets depending on walletNumberType.
        var query = new DetailWalletByNumberQuery(tenantId, walletNumber, walletNumberType);

        var walletService = _grpcChannel.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () =>
            await walletService.GetWalletByNumberAsync(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<CreatePaymentWalletCommandResponse> UseWalletAsync(Guid outletId, Guid? walletId, MoneyModel payment,
        Guid tenantUserId, long orderNumber, WalletProviderTypes walletProviderType, Guid checkId, Guid paymentId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // The constructor arguments are positional, and outletId, tenantUserId, checkId and
        // paymentId are all Guids. Swapping any two of them still compiles but sends the wrong ids
        // to the server.
        var command = new CreatePaymentWalletCommand(outletId, walletId, payment, tenantUserId, orderNumber, walletProviderType, checkId, paymentId);

        var walletService = _grpcChannel.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () =>
            await walletService.UseWalletAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<RefundPaymentWalletCommandResponse> RefundWalletAsync(Guid tenantId, Guid? walletId,
        Guid outletId, Guid? orderId, string transactionId, string message, MoneyModel refundAmount,
        string externalRefundReference, WalletProviderTypes walletProviderType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // The command takes the parameters in the same order as this method declares them. When
        // adding or reordering parameters, keep both orders in step, because the neighbouring
        // strings and Guids would not raise a type error if mixed up.
        var command = new RefundPaymentWalletCommand(tenantId, walletId, outletId, orderId, transactionId, message,
            refundAmount, externalRefundReference, walletProviderType);

        var walletService = _grpcChannel.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () =>
            await walletService.RefundWalletAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<ValidateWalletRefundCommandResponse> ValidateWalletRefundAsync(Guid tenantId, Guid walletId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // Unlike RefundWalletAsync, walletId is not nullable here, so this request always names
        // one concrete wallet.
        var command = new ValidateWalletRefundCommand(tenantId, walletId);

        var walletService = _grpcChannel.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () =>
            await walletService.ValidateWalletRefundAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<PublishWalletCommandResponse> PublishWalletsAsync(Guid tenantId, CheckModel check, long orderNo,
        DateTime paidAt, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // The whole check model is forwarded together with the order number. paidAt goes out with
        // whatever DateTimeKind the caller gave it, since nothing here converts it.
        var command = new PublishWalletCommand(tenantId, check, orderNo, paidAt);

        var walletService = _grpcChannel.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () => await walletService.PublishWalletsAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task UnPublishWalletsAsync(Guid tenantId, List<Guid> walletIds, IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // The id list is passed as the same instance and not copied, so changing it before the
        // call is sent would change what the server receives.
        var command = new UnPublishWalletsCommand(tenantId, walletIds);

        var walletService = _grpcChannel.CreateGrpcService<IWalletService>();

        await ExecuteWithErrorHandlingAsync(async () => await walletService.UnPublishWalletsAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<TopUpWalletCommandResponse> TopUpWalletsAsync(Guid outletId, Guid checkId, Guid paymentId,
        MoneyModel totalAmount, WalletProviderTypes walletProviderType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // The amount is a MoneyModel, the same type UseWalletAsync and RefundWalletAsync use,
        // while the QR query below takes a bare decimal.
        var command = new TopUpWalletCommand(outletId, checkId, paymentId, totalAmount, walletProviderType);

        var walletService = _grpcChannel.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () => await walletService.TopUpWalletsAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }
    
    public async Task<WalletsQrQueryResponse> GetWalletQrCodeAsync(WalletProviderTypes walletProviderType, Guid tenantId, decimal amount, Guid checkId,
        Guid paymentId, WalletQrTypes type, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // The amount is a plain decimal with no currency attached, and checkId with paymentId tie
        // the QR code to one payment within a check.
        var query = new WalletsQrQuery(walletProviderType, tenantId, amount, checkId, paymentId, type);

        var walletService = _grpcChannel.CreateGrpcService<IWalletService>();

        return await ExecuteWithErrorHandlingAsync(async () => await walletService.GetWalletQrCodeAsync(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task ManageWalletLinks(Guid outletId,Guid walletId, string linkingWalletNumber, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // The link target is given by wallet number rather than by id, while the wallet being
        // changed is given by walletId.
        var command = new ManageWalletLinksCommand(outletId, walletId, linkingWalletNumber);

        var walletService = _grpcChannel.CreateGrpcService<IWalletService>();

        // Like the other methods without a result, this awaits only for errors and cancellation,
        // and returns nothing once the call succeeds.
        await ExecuteWithErrorHandlingAsync(async () => await walletService.ManageWalletLinks(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }
}
