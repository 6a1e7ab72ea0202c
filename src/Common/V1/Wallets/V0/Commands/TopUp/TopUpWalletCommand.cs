/*
 * Request to top up, through a provider, the wallets of the check named by CheckId with
 * TotalAmount, and the response listing those wallets afterwards.
 */
using ProtoBuf;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;
using Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Models;
using Weltetor.Wildcat.Domain.Abstractions.Enums;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.TopUp;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record TopUpWalletCommand(Guid OutletId, Guid CheckId, Guid PaymentId, MoneyModel TotalAmount, WalletProviderTypes WalletProviderType);

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record TopUpWalletCommandResponse(List<WalletModel> Wallets);
