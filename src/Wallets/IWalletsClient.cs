/*
 * Declares the asynchronous wallet operations a client exposes: listing and looking up wallets,
 * creating and updating draft wallets, reassigning discounts, paying from, refunding, topping up,
 * publishing and unpublishing wallets, and requesting payment QR codes. Every member ends with a
 * correlation id provider and a cancellation token. Members that return a plain Task give the
 * caller only completion or failure, with no response body.
 */
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1.Checks.Sales;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.CreatePayment;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.Publish;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.Refund;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.TopUp;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.ValidateWalletRefund;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.GetWalletList;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.ListByDiscountId;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.ListTenantWallets;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.Qr;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.WalletDetailById;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.WalletDetailByNumber;
using Weltetor.Wildcat.Domain.Abstractions.Enums;
using Weltetor.Wildcat.Domain.Abstractions.Services;

namespace Weltetor.Wildcat.Card.Communication.Client.Wallets;

public interface IWalletsClient
{
    /// <summary>
    /// Scoped only by tenant id and takes no paging arguments, unlike the discount query below.
    /// </summary>
    Task<ListTenantWalletsQueryResponse> GetWalletsAsync(Guid tenantId,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);

    /// <summary>
    /// A draft is described by outlet, number and number type; the returned CreatedResponse is what
    /// a caller holds for the later update.
    /// </summary>
    Task<CreatedResponse> CreateDraftWalletAsync(Guid outletId, string walletNumber, WalletNumberTypes walletNumberType,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);
    
    /// <summary>
    /// Takes the draft id first, then the same four fields as creation, so every field is supplied
    /// again.
    /// </summary>
    Task UpdateDraftWalletAsync(
        Guid draftId, 
        Guid outletId, 
        string walletNumber, 
        WalletNumberTypes walletNumberType,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);
    
    /// <summary>
    /// The offset and limit arguments page the result within one tenant and discount.
    /// </summary>
    Task<ListWalletsByDiscountIdQueryResponse> GetWalletsByDiscountIdAsync(Guid tenantId, Guid discountId, int offset, int limit,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);
    
    /// <summary>
    /// The old discount id is required, but the new one is nullable, so callers may pass null for
    /// it.
    /// </summary>
    Task UpdateDiscountsByOldDiscountIdAsync(Guid tenantId, Guid oldDiscountId, Guid? newDiscountId,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);

    /// <summary>
    /// Each filter key maps to an array of values, so one key can carry several values; this is the
    /// only query here with no tenant id argument.
    /// </summary>
    Task<ListWalletsQueryResponse> GetWalletListAsync(Dictionary<string, string[]> filter,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);

    /// <summary>
    /// Looks up one wallet by its id within a tenant.
    /// </summary>
    Task<DetailWalletQueryResponse> GetWalletByIdAsync(
        Guid tenantId,
        Guid walletId,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);

    /// <summary>
    /// Looks up by number and number type rather than id, both within a tenant.
    /// </summary>
    Task<DetailWalletByNumberQueryRespnose> GetWalletByNumberAsync(
        Guid tenantId,
        string walletNumber,
        WalletNumberTypes walletNumberType,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);

    /// <summary>
    /// The wallet id is nullable; the payment amount is a MoneyModel, tied to the check, payment
    /// and order number.
    /// </summary>
    Task<CreatePaymentWalletCommandResponse> UseWalletAsync(
        Guid outletId,
        Guid? walletId,
        MoneyModel payment,
        Guid tenantUserId,
        long orderNumber,
        WalletProviderTypes walletProviderType,
        Guid checkId,
        Guid paymentId,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);

    /// <summary>
    /// Both the wallet id and the order id are nullable; the transaction id and external refund
    /// reference are strings.
    /// </summary>
    Task<RefundPaymentWalletCommandResponse> RefundWalletAsync(
        Guid tenantId,
        Guid? walletId,
        Guid outletId,
        Guid? orderId,
        string transactionId,
        string message,
        MoneyModel refundAmount,
        string externalRefundReference,
        WalletProviderTypes walletProviderType,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);

    /// <summary>
    /// Takes only tenant and wallet ids, apart from RefundWalletAsync and its amounts.
    /// </summary>
    Task<ValidateWalletRefundCommandResponse> ValidateWalletRefundAsync(Guid tenantId,
        Guid walletId,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);
    
    /// <summary>
    /// Works from a whole check with its order number and paid time, not from wallet ids.
    /// </summary>
    Task<PublishWalletCommandResponse> PublishWalletsAsync(
        Guid tenantId,
        CheckModel check,
        long orderNo,
        DateTime paidAt,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);

    /// <summary>
    /// Works from an explicit list of wallet ids, unlike publishing, and returns no response.
    /// </summary>
    Task UnPublishWalletsAsync(
        Guid tenantId,
        List<Guid> walletIds,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);
    
    Task<TopUpWalletCommandResponse> TopUpWalletsAsync(
        Guid outletId,
        Guid checkId,
        Guid paymentId,
        MoneyModel totalAmount,
        WalletProviderTypes walletProviderType,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);
    
    /// <summary>
    /// The amount here is a plain decimal, not a MoneyModel as in payment and refund.
    /// </summary>
    Task<WalletsQrQueryResponse> GetWalletQrCodeAsync(
        WalletProviderTypes walletProviderType,
        Guid tenantId,
        decimal amount,
        Guid checkId,
        Guid paymentId,
        WalletQrTypes type,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);

    /// <summary>
    /// The wallet to link is given by number, while the target wallet is given by id.
    /// </summary>
    Task ManageWalletLinks(
        Guid outletId,
        Guid walletId,
        string linkingWalletNumber,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);
}
