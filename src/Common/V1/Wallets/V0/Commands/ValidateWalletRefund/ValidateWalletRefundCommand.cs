/*
 * Asks whether a wallet of a tenant can take a refund; unlike the gift card check, no amount is
 * sent.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.ValidateWalletRefund;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record ValidateWalletRefundCommand(Guid TenantId, Guid WalletId);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record ValidateWalletRefundCommandResponse(bool IsValid);
