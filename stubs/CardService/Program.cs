// Stand-in for the remote card service that the library's clients call; it is not that service.
// It serves IGiftCardService and IWalletService over code-first gRPC on plain HTTP/2, keeps
// everything in memory and computes each answer from what it is sent. Users, outlets and the
// wallets that the back office already holds come from appsettings.json.
using System.Text;
using Grpc.Core;
using Grpc.Core.Interceptors;
using ProtoBuf.Grpc.Server;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddCodeFirstGrpc(options => options.Interceptors.Add<CallCheck>());
builder.Services.AddSingleton<GiftCardService>();
builder.Services.AddSingleton<WalletService>();

var app = builder.Build();
app.MapGrpcService<GiftCardService>();
app.MapGrpcService<WalletService>();
app.Run();

/// <summary>
/// Writes each call's method and correlation id to the console and refuses Basic credentials that
/// match no user in the settings.
/// </summary>
class CallCheck(IConfiguration config) : Interceptor
{
    public override Task<TResponse> UnaryServerHandler<TRequest, TResponse>(TRequest request, ServerCallContext context,
        UnaryServerMethod<TRequest, TResponse> continuation)
    {
        Console.WriteLine($"{context.Method} X-Correlation-Id: {context.RequestHeaders.GetValue("x-correlation-id")}");

        var authorization = context.RequestHeaders.GetValue("authorization");
        if (!config.GetSection("Users").GetChildren().Any(user =>
                authorization == "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes($"{user.Key}:{user.Value}"))))
            throw InMemoryService.Refuse(StatusCode.Unauthenticated, "Unknown user or wrong password");

        return continuation(request, context);
    }
}
