/*
 * Carries the id of an object the service has just created.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;

[ProtoContract(ImplicitFields = ImplicitFields.AllPublic, SkipConstructor = true)]
public record CreatedResponse(Guid Id);
