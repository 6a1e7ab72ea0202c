/*
 * Checks BaseClient's shared behaviour through a Probe subclass that reaches its protected
 * helpers. It covers the headers of the call context, the mapping of gRPC refusals to exceptions
 * in both error-handling forms, the logging of other failures, and how a call treats the caller's
 * token and the timeout. All tests share the collection's one card service, and only the last one
 * sends a real call, with a zero timeout.
 */
using Grpc.Core;
using Newtonsoft.Json;
using Serilog;
using Serilog.Events;
using Weltetor.Wildcat.Card.Communication.Client.GiftCards;
using Weltetor.Wildcat.Domain.Abstractions.Exceptions;
using static Weltetor.Wildcat.Card.Communication.Client.Tests.CardServiceFixture;

namespace Weltetor.Wildcat.Card.Communication.Client.Tests;

[Collection(nameof(CardServiceFixture))]
public class BaseClientTests(CardServiceFixture service)
{
    /// <summary>
    /// Tests dispose each Probe with using, so it inherits BaseClient's disposal.
    /// </summary>
    private class Probe(CardServiceFixture service, ILogger logger) : BaseClient(service.Options(), logger)
    {
        public Metadata Headers(Guid? correlationId) =>
            GetCallContext(new FixedCorrelationId(correlationId), TimeSpan.FromSeconds(1), default).CallOptions.Headers;

        public async Task<CancellationToken> TokenOfCall(CancellationToken callerToken)
        {
            // The token is captured inside the wrapped call so it can be inspected after
            // ExecuteWithErrorHandlingAsync has returned, when the call is over.
            var token = default(CancellationToken);
            await ExecuteWithErrorHandlingAsync(() =>
                Task.FromResult(token = GetCallContext(new FixedCorrelationId(null), TimeSpan.FromSeconds(1), callerToken).CancellationToken));
            return token;
        }

        public Task Run(Exception error) => ExecuteWithErrorHandlingAsync(() => throw error);

        public Task<int> RunWithResponse(Exception error) => ExecuteWithErrorHandlingAsync<int>(() => throw error);

        /// <summary>
        /// The error handling comes in two forms, for calls with a response and without one.
        /// </summary>
        public Func<Exception, Task>[] Runs => [Run, RunWithResponse];
    }

    /// <summary>
    /// Keeps every Serilog event in memory so a test can count the errors logged.
    /// </summary>
    private class Events : List<LogEvent>, Serilog.Core.ILogEventSink
    {
        public void Emit(LogEvent logEvent) => Add(logEvent);
    }

    /// <summary>
    /// Builds a refusal shaped as the service sends it, with the model as JSON in the
    /// applicationexception trailer, so the client's mapping runs without any network call.
    /// </summary>
    private static RpcException Refusal(StatusCode status, object model) =>
        new(new Status(status, "refused"), new Metadata { { "applicationexception", JsonConvert.SerializeObject(model) } });

    [Fact]
    public void Each_call_carries_basic_credentials_and_the_correlation_id_when_there_is_one()
    {
        using var probe = new Probe(service, Logger);
        var id = Guid.NewGuid();

        var headers = probe.Headers(id);

        // The expected value is the Basic header built from the fixture's default user name and
        // password.
        Assert.Equal("Basic cG9zOnBvcy1zZWNyZXQ=", headers.GetValue("authorization"));
        Assert.Equal(id.ToString(), headers.GetValue("x-correlation-id"));
        // Without a correlation id the header is left out entirely rather than sent empty; Get
        // gives null for a missing key.
        Assert.Null(probe.Headers(null).Get("x-correlation-id"));
    }

    [Fact]
    public async Task Refusals_that_the_stand_in_never_sends_are_mapped_by_status_or_rethrown()
    {
        using var probe = new Probe(service, Logger);
        var objectId = Guid.NewGuid();
        // Unavailable with an object id, type and timeout is expected to become a LockedException
        // that carries those three values.
        var locked = Refusal(StatusCode.Unavailable,
            new ExceptionModel { ObjectId = objectId, ObjectType = typeof(GiftCardsClient), Timeout = TimeSpan.FromSeconds(5) });
        // A status with no mapping, and below it a refusal with no trailer at all, must both come
        // back as the very same RpcException instance.
        var unmapped = Refusal(StatusCode.PermissionDenied, new ExceptionModel { Message = "no" });
        var bare = new RpcException(new Status(StatusCode.InvalidArgument, "no trailer"));

        // Both forms, with and without a response, meet the same three refusals.
        foreach (var run in probe.Runs)
        {
            var error = await Assert.ThrowsAsync<LockedException>(() => run(locked));
            Assert.Equal((objectId, typeof(GiftCardsClient), TimeSpan.FromSeconds(5)), (error.ObjectId, error.ObjectType, error.Timeout));
            Assert.Same(unmapped, await Assert.ThrowsAsync<RpcException>(() => run(unmapped)));
            Assert.Same(bare, await Assert.ThrowsAsync<RpcException>(() => run(bare)));
        }
    }

    [Fact]
    public async Task A_failure_that_is_no_RpcException_is_logged_and_rethrown()
    {
        var events = new Events();
        using var probe = new Probe(service, new LoggerConfiguration().WriteTo.Sink(events).CreateLogger());
        var failure = new InvalidOperationException("broken");

        foreach (var run in probe.Runs)
            Assert.Same(failure, await Assert.ThrowsAsync<InvalidOperationException>(() => run(failure)));

        // One run per form, so exactly two error events holding that failure are expected.
        Assert.Equal(2, events.Count(e => e.Level == LogEventLevel.Error && e.Exception == failure));
    }

    [Fact]
    public async Task A_finished_call_lets_go_of_the_caller_token()
    {
        using var probe = new Probe(service, Logger);
        using var caller = new CancellationTokenSource();

        var token = await probe.TokenOfCall(caller.Token);
        // The caller's token is cancelled only after the call has returned; the call's token
        // staying uncancelled shows it no longer follows the caller.
        caller.Cancel();

        Assert.False(token.IsCancellationRequested);
    }

    [Fact]
    public async Task A_call_still_running_at_the_timeout_is_cancelled()
    {
        // A zero timeout makes the deadline pass at once, so the list call cannot finish in time.
        using var client = new GiftCardsClient(service.Options(timeOut: 0), Logger);

        var error = await Record.ExceptionAsync(() => client.GetActiveGiftCardsListAsync(TenantId, new FixedCorrelationId(null), default));

        // The channel reports it as a cancelled call, or as the cancellation itself when it had not sent yet.
        Assert.True(error is RpcException { StatusCode: StatusCode.Cancelled } or OperationCanceledException, error?.ToString());
    }
}
