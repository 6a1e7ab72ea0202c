/*
 * Asks for one wallet of a tenant by its id; the response wraps that wallet's WalletModel.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Models;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.WalletDetailById;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record DetailWalletQuery(Guid TenantId, Guid WalletId);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record DetailWalletQueryResponse(WalletModel Wallet);
