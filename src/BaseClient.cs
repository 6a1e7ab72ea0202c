/*
 * Base for gRPC clients that send calls over one channel per instance and turn server faults into
 * domain exceptions. A derived client builds each call's CallContext with GetCallContext inside
 * the delegate it passes to ExecuteWithErrorHandlingAsync. That wrapper opens a list for the
 * current async flow, GetCallContext records its token sources there, and the wrapper disposes
 * them when the call ends. RpcExceptions that carry an "applicationexception" trailer are mapped
 * by status code to domain exceptions, and other failures pass through unchanged.
 */
using Weltetor.Wildcat.Domain.Abstractions.Exceptions;
using Weltetor.Wildcat.Domain.Abstractions.Services;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using ProtoBuf.Grpc;
using ProtoBuf.Grpc.Client;
using Serilog;
using System.Text;

namespace Weltetor.Wildcat.Card.Communication.Client;


public abstract class BaseClient : IDisposable
{
    #region Constructors

    public BaseClient(IOptions<ClientOptions> options, ILogger logger)
    {
        if (options == null)
            throw new ArgumentNullException(nameof(options));

        _options = options.Value;

        // This static flag applies to every protobuf-net gRPC client in the process, not only this
        // one, and lets plain http hosts use HTTP/2.
        GrpcClientFactory.AllowUnencryptedHttp2 = true;

        // The channel is created once and reused by every call until Dispose.
        _grpcChannel = GrpcChannel.ForAddress(_options.Host);

        _logger = logger;
    }

    #endregion


    #region Private Fields and Properties
    protected GrpcChannel _grpcChannel = null;

    #endregion


    #region Public methods
    public void Dispose()
    {
        // Dispose(true) releases the channel, and SuppressFinalize tells the runtime that no
        // finalizer run is needed.
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion

    #region Protected methods

    protected CallContext GetCallContext(IXCorrelationIdProvider correlationIdProvider, TimeSpan timeout, CancellationToken cancellationToken)
    {
        // Builds HTTP Basic credentials: for example, UserName "a" and Password "b" give "a:b" and
        // the header "Basic YTpi". ASCII encoding turns any non-ASCII character into '?'.
        var byteArray = Encoding.ASCII.GetBytes($"{_options.UserName}:{_options.Password}");
        var base64 = Convert.ToBase64String(byteArray);

        var metadata = new Metadata();
        metadata.Add("Authorization", $"Basic {base64}");

        // The header is sent only when the provider has an id, and the nullable's ToString yields
        // the plain value.
        if (correlationIdProvider.CorrelationId.HasValue)
        {
            metadata.Add("X-Correlation-Id", correlationIdProvider.CorrelationId.ToString());
        }

        var timeoutCancellationTokenSource = new CancellationTokenSource();
        timeoutCancellationTokenSource.CancelAfter(timeout);

        // The call is cancelled by whichever comes first: the timeout elapsing or the caller's
        // token.
        var combinedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(timeoutCancellationTokenSource.Token, cancellationToken);

        // Both sources hold a timer or a registration on the caller's token until they are
        // disposed, which ExecuteWithErrorHandlingAsync does when the call ends.
        _callTokenSources.Value?.AddRange([combinedCancellationTokenSource, timeoutCancellationTokenSource]);

        // CallOptions gets only the linked token and no gRPC deadline, so the timeout takes effect
        // through cancellation.
        var callOptions = new CallOptions(metadata, cancellationToken: combinedCancellationTokenSource.Token);

        return new CallContext(callOptions);
    }

    protected async Task<T> ExecuteWithErrorHandlingAsync<T>(Func<Task<T>> call)
    {
        // A fresh list flows into call() but not back to the caller, and the local copy keeps the
        // finally block on this call's list.
        var callTokenSources = _callTokenSources.Value = new List<IDisposable>();

        try
        {
            return await call();
        }
        catch (RpcException rpcException)
        {
            // Only faults with this trailer are translated, and its value is JSON in the shape of
            // ExceptionModel.
            var applicationException = rpcException.Trailers.FirstOrDefault(m => m.Key == "applicationexception");

            if (applicationException is not null)
            {
                ExceptionModel exception = JsonConvert.DeserializeObject<ExceptionModel>(applicationException.Value);

                // Any other status code falls out of the switch and rethrows the original
                // RpcException.
                switch (rpcException.StatusCode)
                {
                    case StatusCode.InvalidArgument:
                        throw new BadRequestException(exception.ErrorCode, exception.Message, exception.AdditionalData);
                    case StatusCode.Unauthenticated:
                        throw new UnauthorizedException(exception.Message);
                    case StatusCode.NotFound:
                        throw new NotFoundException(exception.ErrorCode, exception.Message);
                    case StatusCode.Unavailable:
                        throw new LockedException(exception.ObjectId, exception.ObjectType, exception.Timeout.Value);
                }
            }

            throw;
        }
        catch (Exception ex)
        {
            // Exceptions thrown inside the RpcException handler are not caught here, so only
            // failures other than gRPC ones are logged.
            _logger.Error(ex, "Error executing call");
            throw;
        }
        finally
        {
            // Runs on success and on failure, freeing the timeout timer and the registration on
            // the caller's token.
            callTokenSources.ForEach(tokenSource => tokenSource.Dispose());
        }
    }

    /// <summary>
    /// Works like the generic overload, for calls that return no result.
    /// </summary>
    protected async Task ExecuteWithErrorHandlingAsync(Func<Task> call)
    {
        var callTokenSources = _callTokenSources.Value = new List<IDisposable>();

        try
        {
            await call();
        }
        catch (RpcException rpcException)
        {
            var applicationException = rpcException.Trailers.FirstOrDefault(m => m.Key == "applicationexception");

            if (applicationException is not null)
            {
                ExceptionModel exception = JsonConvert.DeserializeObject<ExceptionModel>(applicationException.Value);

                switch (rpcException.StatusCode)
                {
                    case StatusCode.InvalidArgument:
                        throw new BadRequestException(exception.ErrorCode, exception.Message, exception.AdditionalData);
                    case StatusCode.Unauthenticated:
                        throw new UnauthorizedException(exception.Message);
                    case StatusCode.NotFound:
                        throw new NotFoundException(exception.ErrorCode, exception.Message);
                    case StatusCode.Unavailable:
                        throw new LockedException(exception.ObjectId, exception.ObjectType, exception.Timeout.Value);
                }
            }

            throw;
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error executing call");
            throw;
        }
        finally
        {
            callTokenSources.ForEach(tokenSource => tokenSource.Dispose());
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// When disposing is false nothing is done, since the channel is the only resource held.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            _grpcChannel?.Dispose();
        }
    }

    #endregion

    #region Private Fields and Properties

    private readonly ClientOptions _options;
    private readonly ILogger _logger;

    // The token sources that GetCallContext makes while ExecuteWithErrorHandlingAsync runs a call.
    private static readonly AsyncLocal<List<IDisposable>> _callTokenSources = new();

    #endregion



}


/// <summary>
/// Error payload from the "applicationexception" trailer; ObjectId, ObjectType and Timeout feed
/// only LockedException.
/// </summary>
public class ExceptionModel
{
    public Guid ErrorCode { get; set; }
    public string Message { get; set; }
    public object AdditionalData { get; set; }
    public Guid ObjectId { get; set; }
    public Type ObjectType { get; set; }
    public TimeSpan? Timeout { get; set; }
}
