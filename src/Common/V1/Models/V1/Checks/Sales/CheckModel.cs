/*
 * A sales check: its id and the items sold on it.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1.Checks.Sales;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record CheckModel(Guid Id, List<CheckItemModel> Items);
