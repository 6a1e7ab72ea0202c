/*
 * Asks for one page of a tenant's wallets with a given discount, chosen by Offset and Limit; the
 * response returns the page with a TotalCount.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Models;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.ListByDiscountId;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record ListWalletsByDiscountIdQuery(Guid TenantId, Guid DiscountId, int Offset, int Limit);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record ListWalletsByDiscountIdQueryResponse(List<WalletModel> Wallets, int TotalCount);
