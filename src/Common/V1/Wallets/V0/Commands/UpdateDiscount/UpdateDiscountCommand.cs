/*
 * Carries a tenant, an old discount id and a nullable new discount id.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Wallets.V0.Commands.UpdateDiscount;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record UpdateDiscountCommand(Guid TenantId, Guid OldDiscountId, Guid? NewDiscountId);
