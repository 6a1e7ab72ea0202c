/*
 * Starts the card service once for the whole test collection on a real Kestrel port, so every test
 * class reaches it over the network. It also hands out client options that point at it, the seeded
 * tenant and outlet, and helpers that all test classes share.
 */
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Serilog;
using Weltetor.Wildcat.Domain.Abstractions.Services;

namespace Weltetor.Wildcat.Card.Communication.Client.Tests;

/// <summary>
/// Runs the stand-in card service on a free loopback port for the tests, with its own settings.
/// </summary>
public class CardServiceFixture : WebApplicationFactory<Program>
{
    public static readonly Guid TenantId = Guid.Parse("7d2f3c9a-1b4e-4c8d-a5f6-3e2d1c0b9a01");
    public static readonly Guid OutletId = Guid.Parse("0b1c0a8e-53a3-4a0e-9d7e-1f4f6f3b2a01");

    public CardServiceFixture()
    {
        // Port 0 lets the system pick a free port. StartServer runs the server at once, so its
        // address is known before Options reads it.
        UseKestrel(0);
        StartServer();
    }

    public IOptions<ClientOptions> Options(string password = "pos-secret", double timeOut = 10) =>
        Microsoft.Extensions.Options.Options.Create(new ClientOptions
        {
            Host = Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First(),
            UserName = "pos",
            Password = password,
            TimeOut = timeOut
        });

    public static ILogger Logger { get; } = new LoggerConfiguration().CreateLogger();

    /// <summary>
    /// Ten-digit numbers drawn from a wide range keep drafts made by different tests from clashing
    /// on the per-tenant number check, though a repeat is not ruled out.
    /// </summary>
    public static string NewNumber() => Random.Shared.NextInt64(1_000_000_000, 9_999_999_999).ToString();
}

public record FixedCorrelationId(Guid? CorrelationId) : IXCorrelationIdProvider;

[CollectionDefinition(nameof(CardServiceFixture))]
public class CardServiceCollection : ICollectionFixture<CardServiceFixture>;
