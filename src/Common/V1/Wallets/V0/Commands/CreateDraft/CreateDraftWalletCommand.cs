/*
 * Request for a new wallet draft at an outlet, under a phone or card number.
 */
using ProtoBuf;
using Weltetor.Wildcat.Domain.Abstractions.Enums;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.CreateDraft;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record CreateDraftWalletCommand(Guid OutletId, string WalletNumber, WalletNumberTypes WalletNumberType);
