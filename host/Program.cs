// Starts the intranet server stand-in (unless PRINENO_SERVER names one), then the app on the phone
// stand-in, and reads typed commands until quit.
using PrineNo.Host;

SharePoint.IntranetServer server = null;
// With no server named, a local intranet server starts and its URL is published through the
// variable, which the phone's password change reads too.
if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PRINENO_SERVER")))
{
    server = await SharePoint.IntranetServer.StartAsync();
    Environment.SetEnvironmentVariable("PRINENO_SERVER", server.Url);
}
Console.WriteLine($"Intranet server: {Environment.GetEnvironmentVariable("PRINENO_SERVER")}");
Console.WriteLine(Phone.Help);

var phone = Phone.Start();
var lines = new System.Collections.Concurrent.BlockingCollection<string>();
// Input is read on a background thread so the loop keeps pumping while nothing is typed;
// CompleteAdding at end of input lets the loop end.
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null) lines.Add(line);
    lines.CompleteAdding();
}) { IsBackground = true }.Start();

var shown = "";
while (!phone.Closed)
{
    var screen = phone.Screen();
    if (screen != shown) Console.Write(Environment.NewLine + (shown = screen));
    // Waits up to 200 ms for a line and pumps pending work meanwhile, so changes show without
    // typing.
    if (!lines.TryTake(out var line, 200))
    {
        if (lines.IsCompleted) break;
        phone.Pump(0);
        continue;
    }
    if (line.Trim() == "quit") break;
    if (line.Trim().Length == 0) continue;
    var reply = phone.Run(line);
    if (reply != null) Console.WriteLine(reply);
    // Forces the screen to print again after every command.
    shown = "";
}
if (server != null) await server.DisposeAsync();
