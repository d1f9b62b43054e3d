// Stand-in for the intranet SharePoint server, run on its own: dotnet run --project stubs/SharePoint --urls http://127.0.0.1:5080
var urls = args.SkipWhile(a => a != "--urls").Skip(1).FirstOrDefault() ?? "http://127.0.0.1:5080";
await using var server = await SharePoint.IntranetServer.StartAsync(urls);
Console.WriteLine($"Intranet server stand-in on {server.Url}; Ctrl+C stops it.");
var stop = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.TrySetResult(); };
await stop.Task;
