/*
 * Asks for wallets matching a filter whose string keys map to arrays of strings; the response
 * lists the wallets that match.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Models;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.GetWalletList;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record ListWalletsQuery(Dictionary<string, string[]> Filter);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record ListWalletsQueryResponse(List<WalletModel> Wallets);
