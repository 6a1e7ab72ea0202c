/*
 * Request to change a wallet draft, named by DraftId, to a new outlet, number and number type.
 */
using ProtoBuf;
using Weltetor.Wildcat.Domain.Abstractions.Enums;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.UpdateDraft;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record UpdateDraftWalletCommand(Guid DraftId, Guid OutletId, string WalletNumber, WalletNumberTypes WalletNumberType);
