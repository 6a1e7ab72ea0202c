using System.Security.Cryptography;
using System.Text;
using Grpc.Core;
using Newtonsoft.Json;
using Weltetor.Wildcat.Card.Communication.Client;
using Weltetor.Wildcat.Card.Communication.Common.V1.Models.V1;

/// <summary>
/// Base of the stand-in's services: one lock over each service's collections, the outlets' tenants
/// from the settings, and the refusals in the form that BaseClient reads.
/// </summary>
abstract class InMemoryService(IConfiguration config)
{
    private readonly Lock _gate = new();

    protected ValueTask<T> Locked<T>(Func<T> work)
    {
        lock (_gate) return ValueTask.FromResult(work());
    }

    protected ValueTask Locked(Action work)
    {
        lock (_gate) work();
        return ValueTask.CompletedTask;
    }

    protected Guid TenantOf(Guid outletId) =>
        Guid.TryParse(config[$"Outlets:{outletId}"], out var tenantId) ? tenantId : throw NotFound("Outlet");

    /// <summary>
    /// The status with the client's ExceptionModel as JSON in the trailer "applicationexception".
    /// Each rule has a constant message, and its error code is a constant Guid made from it.
    /// </summary>
    public static RpcException Refuse(StatusCode status, string message)
    {
        var error = new ExceptionModel { ErrorCode = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(message))), Message = message };
        return new RpcException(new Status(status, message),
            new Metadata { { "applicationexception", JsonConvert.SerializeObject(error) } });
    }

    public static RpcException NotFound(string what) => Refuse(StatusCode.NotFound, $"{what} not found");

    protected static T Found<T>(T item, string what) => item ?? throw NotFound(what);

    public static void Check(bool kept, string rule)
    {
        if (!kept) throw Refuse(StatusCode.InvalidArgument, rule);
    }

    protected static void CheckNumber(string number, IEnumerable<string> numbersInTenant)
    {
        Check(!string.IsNullOrWhiteSpace(number), "The number must not be empty");
        Check(!numbersInTenant.Contains(number), "The number is already used in the tenant");
    }

    protected static void CheckPayment(MoneyModel payment, MoneyModel balance) =>
        Check(AmountOf(payment) > 0 && AmountOf(payment) <= AmountOf(balance), "The payment must be above zero and not above the balance");

    protected static decimal AmountOf(MoneyModel money) => money?.Amount ?? 0;

    protected static MoneyModel Add(MoneyModel balance, decimal amount) => new(AmountOf(balance) + amount);
}

/// <summary>
/// Payments taken from gift cards or wallets, by transaction id, with what is left of each to refund.
/// </summary>
class Ledger
{
    private readonly Dictionary<string, (Guid? Owner, decimal Left)> _payments = new();

    public string Pay(Guid? owner, decimal amount)
    {
        var transactionId = Guid.NewGuid().ToString();
        _payments[transactionId] = (owner, amount);
        return transactionId;
    }

    public decimal LeftOf(Guid owner) => _payments.Values.Where(p => p.Owner == owner).Sum(p => p.Left);

    /// <summary>
    /// Takes the refund off a payment of the owner, when one is given, and returns the refund's
    /// transaction id and the owner that the payment had.
    /// </summary>
    public (string TransactionId, Guid? Owner) Refund(string transactionId, Guid? owner, decimal amount)
    {
        if (transactionId is null || !_payments.TryGetValue(transactionId, out var payment) || (owner.HasValue && payment.Owner != owner))
            throw InMemoryService.NotFound("Transaction");
        InMemoryService.Check(amount > 0 && amount <= payment.Left, "The refund must be above zero and not above what is left of the payment");

        _payments[transactionId] = payment with { Left = payment.Left - amount };
        return (Guid.NewGuid().ToString(), payment.Owner);
    }
}
