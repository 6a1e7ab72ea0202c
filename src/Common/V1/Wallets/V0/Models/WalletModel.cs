/*
 * A wallet as the service reports it, with its balance, a nullable discount id, a publication flag
 * and the numbers of the wallets linked to it.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;
using Weltetor.Wildcat.Domain.Abstractions.Enums;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Models;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record WalletModel(Guid Id, Guid TenantId, Guid OutletId, string Number, WalletNumberTypes NumberType,
    MoneyModel Balance, Guid? DiscountId, bool IsPublished, List<string> LinkedWalletNumbers);
