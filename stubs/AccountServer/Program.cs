// Stand-in for the game's account web server (PHP scripts): answers the *.php scripts the game posts to.
// Usage: AccountServer [port] [--accounts FILE]   (listens on 127.0.0.1 only; port 8765 and accounts.txt by default)
using System.Net;
using System.Text;
using System.Web;

var port = 8765;
var file = "accounts.txt";
for (var i = 0; i < args.Length; i++)
{
    if (i == 0 && int.TryParse(args[0], out var p)) port = p;
    else if (args[i] == "--accounts" && i + 1 < args.Length) file = args[++i];
    else { Console.Error.WriteLine($"unknown argument: {args[i]}"); return 2; }
}
Accounts server;
try { server = new Accounts(file); }
catch (FormatException e) { Console.Error.WriteLine(e.Message); return 2; }

using var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"account server on http://127.0.0.1:{port}/ with {Path.GetFullPath(file)} (Ctrl+C stops)");
var stopping = false;
void Stop() { stopping = true; listener.Stop(); }
Console.CancelKeyPress += (_, e) => { e.Cancel = true; Stop(); };
using var onTerm = System.Runtime.InteropServices.PosixSignalRegistration.Create(
    System.Runtime.InteropServices.PosixSignal.SIGTERM, e => { e.Cancel = true; Stop(); });

while (!stopping)
{
    HttpListenerContext ctx;
    try { ctx = await listener.GetContextAsync(); }
    catch (Exception) when (stopping) { break; }
    _ = Task.Run(() => Serve(ctx));
}
Console.WriteLine("account server stopped");
return 0;

void Serve(HttpListenerContext ctx)
{
    var raw = ctx.Request.RawUrl ?? "/";
    var q = raw.IndexOf('?');
    var path = "/" + string.Join('/', (q < 0 ? raw : raw[..q]).Split('/', StringSplitOptions.RemoveEmptyEntries));
    var fields = HttpUtility.ParseQueryString(q < 0 ? "" : raw[(q + 1)..]);
    if (ctx.Request.HasEntityBody)
    {
        using var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8);
        var body = HttpUtility.ParseQueryString(reader.ReadToEnd());
        foreach (var key in body.AllKeys) if (key != null) fields[key] = body[key];
    }
    var script = path.TrimStart('/');
    var answer = server.Answer(script, fields);
    var status = answer == null ? 404 : 200;
    answer ??= "Not Found";
    var who = string.Join(' ', new[] { "username", "modname" }.Where(k => fields[k] != null).Select(k => $"{k}={fields[k]}"));
    Console.WriteLine($"{script} {who} -> {(status == 404 ? "404 " : "")}{answer}");
    var bytes = Encoding.UTF8.GetBytes(answer);
    ctx.Response.StatusCode = status;
    ctx.Response.ContentType = "text/html; charset=UTF-8";
    ctx.Response.ContentLength64 = bytes.Length;
    ctx.Response.OutputStream.Write(bytes);
    ctx.Response.Close();
}
