/*
 * Asks for the wallets of one tenant; the response lists them as WalletModel records.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Models;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.ListTenantWallets;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record ListTenantWalletsQuery(Guid TenantId);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record ListTenantWalletsQueryResponse(List<WalletModel> Wallets);
