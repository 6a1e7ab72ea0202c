/*
 * Asks for one wallet of a tenant by its number and number type; DetailWalletByNumberQueryRespnose
 * wraps the wallet found.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Models;
using Weltetor.Wildcat.Domain.Abstractions.Enums;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Queries.WalletDetailByNumber;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record DetailWalletByNumberQuery(Guid TenantId, string WalletNumber, WalletNumberTypes WalletNumberType);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record DetailWalletByNumberQueryRespnose(WalletModel Wallet);
