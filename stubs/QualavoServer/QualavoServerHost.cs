// Stand-in for the Qualavo back end's hosting: the mobile API (with PIN auth, S3 slots, uploads and the websocket)
// and the guard tours API, each on its own 127.0.0.1 listener, sharing one in-memory state.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace QualavoServer;

public sealed class QualavoServerHost : IAsyncDisposable
{
    private WebApplication _mobile;
    private WebApplication _tours;

    public ServerState State { get; }
    public WebSocketEventPublisher Events { get; } = new();

    /// <summary>The bound mobile API address, e.g. http://127.0.0.1:5005 (provisioning, version info, tenant routes).</summary>
    public string MobileBaseUrl { get; private set; }

    /// <summary>The bound guard tours API address, e.g. http://127.0.0.1:50601.</summary>
    public string GuardToursBaseUrl { get; private set; }

    public string WebSocketUrl => "ws" + MobileBaseUrl["http".Length..] + "/ws";

    private QualavoServerHost(ServerState state) => State = state;

    /// <summary>Starts both listeners on 127.0.0.1; a port of 0 takes a free one.</summary>
    public static async Task<QualavoServerHost> StartAsync(int mobilePort = 5005, int toursPort = 50601, string? seedPath = null)
    {
        var host = new QualavoServerHost(ServerState.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json")));
        host._mobile = Build(mobilePort);
        host._mobile.UseWebSockets();
        MobileApi.Map(host._mobile, host);
        host._tours = Build(toursPort);
        GuardToursApi.Map(host._tours, host);
        await host._mobile.StartAsync();
        await host._tours.StartAsync();
        host.MobileBaseUrl = BoundAddress(host._mobile);
        host.GuardToursBaseUrl = BoundAddress(host._tours);
        return host;
    }

    private static WebApplication Build(int port)
    {
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        return builder.Build();
    }

    private static string BoundAddress(WebApplication app) =>
        app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First().TrimEnd('/');

    public Task WaitForShutdownAsync() => _mobile.WaitForShutdownAsync();

    public async ValueTask DisposeAsync()
    {
        await _tours.StopAsync();
        await _mobile.StopAsync();
        await _tours.DisposeAsync();
        await _mobile.DisposeAsync();
    }
}
