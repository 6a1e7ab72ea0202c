/*
 * Request to publish the wallets sold on a check, with an order number and a payment time; the
 * response lists the ids of the published wallets.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1.Checks.Sales;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.Publish;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record PublishWalletCommand(Guid TenantId, CheckModel Check, long OrderNo, DateTime PaidAt);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record PublishWalletCommandResponse(List<Guid> WalletIds);
