/*
 * Wraps a remote gift card service behind typed async methods, each making one gRPC call over a
 * channel held by BaseClient. Every method follows the same path: pack its arguments into one
 * command or query object, get an IGiftCardService proxy from ProtoBuf.Grpc's GrpcClientFactory
 * over that channel, and run the call inside ExecuteWithErrorHandlingAsync. The call context comes
 * from GetCallContext, built from the caller's correlation id provider, the shared timeout and the
 * cancellation token. The only state is the timeout set in the constructor and the inherited
 * channel, so the methods need no call order.
 */
using Microsoft.Extensions.Options;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.Publish;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Queries.DetailByNumber;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Models;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Queries.GetActiveGiftCardsList;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;
using ProtoBuf.Grpc.Client;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.CreatePayment;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.UnPublish;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Queries.GetGiftCardDetails;
using Weltetor.Wildcat.Domain.Abstractions.Enums;
using Weltetor.Wildcat.Domain.Abstractions.Services;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.Refund;
using Weltetor.Wildcat.Card.Communication.Common.V1.GiftCards.V0.Commands.ValidateGiftCardRefund;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1.Checks.Sales;

namespace Weltetor.Wildcat.Card.Communication.Client.GiftCards;

/// <summary>
/// Every method takes a correlation id provider and a cancellation token, and the implementation
/// passes both into the per-call context rather than into the request body.
/// </summary>
public interface IGiftCardsClient
{
    /// <summary>
    /// Gives back the service's list of active gift cards for the one tenant passed in.
    /// </summary>
    Task<GetActiveGiftCardsListQueryResponse> GetActiveGiftCardsListAsync(
        Guid tenantId,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);

    /// <summary>
    /// Outlet, number, number type and amount travel together in one create-draft command, and the
    /// service's CreatedResponse is returned unchanged.
    /// </summary>
    Task<CreatedResponse> CreateDraftGiftCard(
        Guid outletId,
        string giftCardNumber,
        CardNumberTypes giftCardNumberType,
        MoneyModel amount,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);

    /// <summary>
    /// Returns no value, so a caller sees an update fail only through what the error-handling
    /// wrapper does with a failed call.
    /// </summary>
    ValueTask UpdateDraftGiftCard(
          Guid outletId,
          Guid draftId,
          string giftCardNumber,
          CardNumberTypes giftCardNumberType,
          MoneyModel amount,
          IXCorrelationIdProvider correlationIdProvider,
          CancellationToken cancellationToken);

    /// <summary>
    /// Both outletId and providerType may be null and go into the query as they are; any filtering
    /// they cause is decided by the service.
    /// </summary>
    ValueTask<DetailGiftCardByNumberQueryResponse> GetGiftCardDetailsByNumber(
          Guid tenantId,
          string giftCardNumber,
          Guid? outletId,
          GiftCardProviderTypes? providerType,
          IXCorrelationIdProvider correlationIdProvider,
          CancellationToken cancellationToken);

    ValueTask<GetGiftCardDetailsQueryResponse> GetGiftCardDetails(
       Guid tenantId,
       Guid giftCardId,
       IXCorrelationIdProvider correlationIdProvider,
       CancellationToken cancellationToken);

    /// <summary>
    /// The PIN, tenant user and order number all go inside the payment command itself.
    /// </summary>
    ValueTask<CreatePaymentCommandResponse> UseGiftCard(
       Guid outletId,
       Guid giftCardId,
       MoneyModel payment,
       Guid tenantUserId,
       long orderNumber,
       string cardPin,
       IXCorrelationIdProvider correlationIdProvider,
       CancellationToken cancellationToken);

    /// <summary>
    /// Sends a refund amount for one card to its own endpoint; the shown code never calls this from
    /// RefundGiftCardPayment, so callers that want both must call each.
    /// </summary>
    ValueTask<ValidateGiftCardRefundCommandResponse> ValidateGiftCardRefund(
        Guid tenantId,
        Guid giftCardId,
        MoneyModel refundAmount,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);

    /// <summary>
    /// Publishes from a whole check model together with the order number and payment time.
    /// </summary>
    ValueTask<PublishGiftCardCommandResponse> PublishGiftCards(
       Guid tenantId,
       CheckModel check,
       long orderNo,
       DateTime paidAt,
       IXCorrelationIdProvider correlationIdProvider,
       CancellationToken cancellationToken);

    /// <summary>
    /// The id list is handed to the command as given; an empty or duplicate-filled list is not
    /// checked here.
    /// </summary>
    ValueTask UnPublishGiftCards(
        Guid tenantId,
        List<Guid> giftCardIds,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);

    /// <summary>
    /// The nullable ids, transaction id and message pass through unchanged, in this order, into one
    /// refund command.
    /// </summary>
    ValueTask<RefundPaymentCommandResponse> RefundGiftCardPayment(
        Guid tenantId,
        Guid giftCardId,
        Guid? orderId,
        string transactionId,
        Guid? outletId,
        string message,
        MoneyModel refundAmount,
        Guid? externalRefundReference,
        Guid? clientId,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);
}

/// <summary>
/// Relies on BaseClient for the channel, logger, GetCallContext and ExecuteWithErrorHandlingAsync;
/// this class adds only the timeout and one method per remote operation.
/// </summary>
public class GiftCardsClient : BaseClient, IGiftCardsClient
{
    /// <summary>
    /// Computed once and reused for every call, so all operations share the same per-call timeout.
    /// </summary>
    private readonly TimeSpan _timeout;
    public GiftCardsClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
    {
        // The option is read as seconds: a TimeOut of 30 gives a 30-second timeout, and a value
        // too large for TimeSpan makes FromSeconds throw, so construction fails.
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
    }

    public async Task<GetActiveGiftCardsListQueryResponse> GetActiveGiftCardsListAsync(
        Guid tenantId,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // The query holds only the tenant id; correlation data does not go into it.
        var query = new GetActiveGiftCardsListQuery(tenantId);

        // A proxy is asked for on each call, while the channel it wraps stays the one shared by
        // all methods.
        var giftCardService = GrpcClientFactory
                 .CreateGrpcService<IGiftCardService>(_grpcChannel);

        // The lambda defers the remote call so the wrapper runs it and sees any exception it
        // throws; the call context is built inside the lambda, at call time.
        return await ExecuteWithErrorHandlingAsync(async () =>
             await giftCardService.GetActiveGiftCardsListAsync(
                    request: query,
                    context: GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<CreatedResponse> CreateDraftGiftCard(
        Guid outletId,
        string giftCardNumber,
        CardNumberTypes giftCardNumberType,
        MoneyModel amount,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // The command's namespace is not in the using list, so the type is named through the
        // Common.V1 path, which resolves relative to the enclosing
        // Weltetor.Wildcat.Card.Communication namespace.
        var command = new Common.V1.GiftCards.V0.Commands.CreateDraftGiftCard.CreateDraftGiftCardCommand(
            outletId,
            giftCardNumber,
            giftCardNumberType,
            amount);

        var giftCardService = GrpcClientFactory
                 .CreateGrpcService<IGiftCardService>(_grpcChannel);

        // The CreatedResponse comes straight from the service through the wrapper, with nothing
        // added.
        return await ExecuteWithErrorHandlingAsync(async () =>
             await giftCardService.CreateDraftGiftCard(
                    request: command,
                    context: GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async ValueTask UpdateDraftGiftCard(
       Guid outletId,
       Guid draftId,
       string giftCardNumber,
       CardNumberTypes giftCardNumberType,
       MoneyModel amount,
       IXCorrelationIdProvider correlationIdProvider,
       CancellationToken cancellationToken)
    {
        // Same namespace path as the create command; draftId names the draft being changed, the
        // other fields replace its values.
        var command = new Common.V1.GiftCards.V0.Commands.UpdateDraftGiftCard.UpdateDraftGiftCardCommand(
            outletId,
            draftId,
            giftCardNumber,
            giftCardNumberType,
            amount);

        var giftCardService = GrpcClientFactory
                 .CreateGrpcService<IGiftCardService>(_grpcChannel);

        // Awaited without a result, so this goes through the form of the wrapper that takes a call
        // with no return value.
        await ExecuteWithErrorHandlingAsync(async () =>
             await giftCardService.UpdateDraftGiftCard(
                    request: command,
                    context: GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async ValueTask<DetailGiftCardByNumberQueryResponse> GetGiftCardDetailsByNumber(
        Guid tenantId,
       string giftCardNumber,
       Guid? outletId,
       GiftCardProviderTypes? providerType,
       IXCorrelationIdProvider correlationIdProvider,
       CancellationToken cancellationToken)
    {
        // Constructor order is tenant, number, outlet, provider; swapping the two nullable
        // arguments would not compile, since their types differ.
        var query = new DetailGiftCardByNumberQuery(tenantId, giftCardNumber, outletId, providerType);

        var giftCardService = GrpcClientFactory
                 .CreateGrpcService<IGiftCardService>(_grpcChannel);

        return await ExecuteWithErrorHandlingAsync(async () =>
             await giftCardService.GetGiftCardDetailsByNumber(
                    request: query,
                    context: GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async ValueTask<GetGiftCardDetailsQueryResponse> GetGiftCardDetails(
       Guid tenantId,
       Guid giftCardId,
       IXCorrelationIdProvider correlationIdProvider,
       CancellationToken cancellationToken)
    {
        // Lookup by card id, scoped by tenant, unlike the number lookup, which also takes an
        // outlet and provider type.
        var query = new GetGiftCardDetailsQuery(tenantId, giftCardId);

        var giftCardService = GrpcClientFactory
                 .CreateGrpcService<IGiftCardService>(_grpcChannel);

        return await ExecuteWithErrorHandlingAsync(async () =>
             await giftCardService.GetGiftCardDetails(
                    request: query,
                    context: GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async ValueTask<CreatePaymentCommandResponse> UseGiftCard(
       Guid outletId,
       Guid giftCardId,
       MoneyModel payment,
       Guid tenantUserId,
       long orderNumber,
       string cardPin,
       IXCorrelationIdProvider correlationIdProvider,
       CancellationToken cancellationToken)
    {
        // Argument order must match the CreatePaymentCommand constructor: outlet, card, amount,
        // user, order number, PIN.
        var command = new CreatePaymentCommand(outletId, giftCardId, payment, tenantUserId, orderNumber, cardPin);

        var giftCardService = GrpcClientFactory
                 .CreateGrpcService<IGiftCardService>(_grpcChannel);

        return await ExecuteWithErrorHandlingAsync(async () =>
             await giftCardService.UseGiftCard(
                    request: command,
                    context: GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async ValueTask<ValidateGiftCardRefundCommandResponse> ValidateGiftCardRefund(
        Guid tenantId,
        Guid giftCardId,
        MoneyModel refundAmount,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // Builds a validation command with the same tenant, card and amount as a refund would
        // carry, but it goes to the separate ValidateGiftCardRefund endpoint.
        var command = new ValidateGiftCardRefundCommand(tenantId, giftCardId, refundAmount);

        var giftCardService = GrpcClientFactory
                 .CreateGrpcService<IGiftCardService>(_grpcChannel);

        return await ExecuteWithErrorHandlingAsync(async () =>
             await giftCardService.ValidateGiftCardRefund(
                    request: command,
                    context: GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async ValueTask<PublishGiftCardCommandResponse> PublishGiftCards(
      Guid tenantId,
      CheckModel check,
      long orderNo,
      DateTime paidAt,
      IXCorrelationIdProvider correlationIdProvider,
      CancellationToken cancellationToken)
    {
        // The full check is sent with the order number and paidAt; which cards the check yields is
        // decided by the service, not here.
        var command = new PublishGiftCardCommand(tenantId, check, orderNo, paidAt);

        var giftCardService = GrpcClientFactory
                 .CreateGrpcService<IGiftCardService>(_grpcChannel);

        return await ExecuteWithErrorHandlingAsync(async () =>
             await giftCardService.PublishGiftCards(
                    request: command,
                    context: GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async ValueTask UnPublishGiftCards(
      Guid tenantId,
      List<Guid> giftCardIds,
      IXCorrelationIdProvider correlationIdProvider,
      CancellationToken cancellationToken)
    {
        // Tenant and id list go into one command, so every listed card is sent in a single remote
        // call.
        var command = new UnPublishGiftCardCommand(tenantId, giftCardIds);

        var giftCardService = GrpcClientFactory
                 .CreateGrpcService<IGiftCardService>(_grpcChannel);

        // Like UpdateDraftGiftCard, the result is discarded and only the wrapper's error handling
        // shows a failure.
        await ExecuteWithErrorHandlingAsync(async () =>
             await giftCardService.UnPublishGiftCards(
                    request: command,
                    context: GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async ValueTask<RefundPaymentCommandResponse> RefundGiftCardPayment(
        Guid tenantId,
        Guid giftCardId,
        Guid? orderId,
        string transactionId,
        Guid? outletId,
        string message,
        MoneyModel refundAmount,
        Guid? externalRefundReference,
        Guid? clientId,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // Nine positional arguments; the string and nullable Guid parameters sit next to each
        // other, so a reordering here could still compile while sending values into the wrong
        // fields.
        var command = new RefundPaymentCommand(
            tenantId,
            giftCardId,
            orderId,
            transactionId,
            outletId,
            message,
            refundAmount,
            externalRefundReference,
            clientId);

        var giftCardService = GrpcClientFactory
                 .CreateGrpcService<IGiftCardService>(_grpcChannel);

        // The refund response from the service is returned through the wrapper unchanged.
        return await ExecuteWithErrorHandlingAsync(async () =>
             await giftCardService.RefundGiftCardPayment(
                    request: command,
                    context: GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }
}
