// Stand-in for the Qualavo back end, started from the command line: dotnet run --project stubs/QualavoServer
// (mobile API on http://127.0.0.1:5005, guard tours API on http://127.0.0.1:50601, or the two ports given as
// arguments, 0 for a free one; Ctrl+C stops it).
using QualavoServer;

await using var host = await QualavoServerHost.StartAsync(args.Length > 0 ? int.Parse(args[0]) : 5005, args.Length > 1 ? int.Parse(args[1]) : 50601);
Console.WriteLine($"Qualavo server stand-in: mobile API {host.MobileBaseUrl}, guard tours API {host.GuardToursBaseUrl}, websocket {host.WebSocketUrl}");
Console.WriteLine($"Tenant '{host.State.Seed.Tenant}', provisioning codes {string.Join(", ", host.State.Seed.ProvisioningCodes)}");
await host.WaitForShutdownAsync();
