// Stand-in for the Qualavo back end, started from the command line: dotnet run --project stubs/QualavoServer
// (mobile API on http://127.0.0.1:5005, guard tours API on http://127.0.0.1:50601; Ctrl+C stops it).
using QualavoServer;

await using var host = await QualavoServerHost.StartAsync();
Console.WriteLine($"Qualavo server stand-in: mobile API {host.MobileBaseUrl}, guard tours API {host.GuardToursBaseUrl}, websocket {host.WebSocketUrl}");
Console.WriteLine($"Tenant '{host.State.Seed.Tenant}', provisioning codes {string.Join(", ", host.State.Seed.ProvisioningCodes)}");
await host.WaitForShutdownAsync();
