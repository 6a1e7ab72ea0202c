/*
 * Declares the wallet calls a client makes on the card service through protobuf-net's code-first
 * gRPC. Each method takes one request record and an optional CallContext, and returns a response
 * record or just completes. Operation names follow the method names, so renaming a method breaks
 * callers built against the old name. The example uses them in this order: create a draft, publish
 * it through a sales check, top up against that check's id, pay, then read the wallet back.
 */
using ProtoBuf.Grpc;
using ProtoBuf.Grpc.Configuration;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;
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
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.GetWalletList;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.ListByDiscountId;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.ListTenantWallets;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.Qr;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.WalletDetailById;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.WalletDetailByNumber;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets;

/// <summary>
/// The remote card service's wallet calls, over code-first gRPC.
/// </summary>
[Service]
public interface IWalletService
{
    Task<ListTenantWalletsQueryResponse> GetWalletsAsync(ListTenantWalletsQuery request, CallContext context = default);

    /// <summary>
    /// Returns the new draft's id, which the check item sent to PublishWalletsAsync then names.
    /// </summary>
    Task<CreatedResponse> CreateDraftWalletAsync(CreateDraftWalletCommand request, CallContext context = default);

    Task UpdateDraftWalletAsync(UpdateDraftWalletCommand request, CallContext context = default);

    Task<ListWalletsByDiscountIdQueryResponse> GetWalletsByDiscountIdAsync(ListWalletsByDiscountIdQuery request, CallContext context = default);

    Task UpdateDiscountsByOldDiscountIdAsync(UpdateDiscountCommand request, CallContext context = default);

    Task<ListWalletsQueryResponse> GetWalletListAsync(ListWalletsQuery request, CallContext context = default);

    Task<DetailWalletQueryResponse> GetWalletByIdAsync(DetailWalletQuery request, CallContext context = default);

    Task<DetailWalletByNumberQueryRespnose> GetWalletByNumberAsync(DetailWalletByNumberQuery request, CallContext context = default);

    /// <summary>
    /// The response's transaction id is what RefundWalletAsync later names in its request.
    /// </summary>
    Task<CreatePaymentWalletCommandResponse> UseWalletAsync(CreatePaymentWalletCommand request, CallContext context = default);

    Task<RefundPaymentWalletCommandResponse> RefundWalletAsync(RefundPaymentWalletCommand request, CallContext context = default);

    Task<ValidateWalletRefundCommandResponse> ValidateWalletRefundAsync(ValidateWalletRefundCommand request, CallContext context = default);

    Task<PublishWalletCommandResponse> PublishWalletsAsync(PublishWalletCommand request, CallContext context = default);

    Task UnPublishWalletsAsync(UnPublishWalletsCommand request, CallContext context = default);

    /// <summary>
    /// The example passes the id of the check that published the wallet, and it expects the
    /// returned list to hold one wallet.
    /// </summary>
    Task<TopUpWalletCommandResponse> TopUpWalletsAsync(TopUpWalletCommand request, CallContext context = default);

    /// <summary>
    /// Returns a QR code as a string, for a payment or a top-up as WalletQrTypes chooses.
    /// </summary>
    Task<WalletsQrQueryResponse> GetWalletQrCodeAsync(WalletsQrQuery request, CallContext context = default);

    /// <summary>
    /// Links another wallet, named by its number, to the wallet with WalletId at an outlet.
    /// </summary>
    Task ManageWalletLinks(ManageWalletLinksCommand request, CallContext context = default);
}
