/*
 * Request to link the wallet with LinkingWalletNumber to the given wallet at an outlet.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.ManageWalletLinks;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record ManageWalletLinksCommand(Guid OutletId, Guid WalletId, string LinkingWalletNumber);
