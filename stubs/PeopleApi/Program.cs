// Stand-in for the randomuser.me people API: command line entry, serves on the prefix given as first argument.
using PeopleApi;

var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
using var server = new PeopleApiServer(prefix);
server.Start();
Console.WriteLine($"people api: listening on {server.Prefix}");
var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
stop.Wait();
