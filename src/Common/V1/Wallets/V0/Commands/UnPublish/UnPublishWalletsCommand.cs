/*
 * Request to withdraw publication of the listed wallets of a tenant.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.UnPublish;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record UnPublishWalletsCommand(Guid TenantId, List<Guid> WalletIds);
