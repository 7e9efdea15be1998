// Stand-in for the game's account web server (PHP scripts): answers the *.php scripts the game posts to.
// Usage: AccountServer [port] [--mod NAME]... [--op NAME]...   (listens on 127.0.0.1 only; port 8765 by default)
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Web;

var port = 8765;
var server = new Accounts();
for (var i = 0; i < args.Length; i++)
{
    if (i == 0 && int.TryParse(args[0], out var p)) port = p;
    else if (args[i] == "--mod" && i + 1 < args.Length) server.Get(args[++i]).Mod = true;
    else if (args[i] == "--op" && i + 1 < args.Length) server.Get(args[++i]).Op = true;
    else { Console.Error.WriteLine($"unknown argument: {args[i]}"); return 2; }
}

using var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"account server on http://127.0.0.1:{port}/ (Ctrl+C stops)");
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

class Account
{
    public string? Password;   // the hash as the game sends it, stored when first seen
    public bool Mod, Op, Banned, ToldBanned, UnbanPending;
}

class Accounts
{
    readonly Dictionary<string, Account> all = new();

    public Account Get(string name)
    {
        name = name.ToLowerInvariant();
        if (!all.TryGetValue(name, out var a)) all[name] = a = new Account();
        return a;
    }

    Account? Find(string name) => all.GetValueOrDefault(name.ToLowerInvariant());

    static bool PasswordOk(Account a, string? hash)
    {
        if (string.IsNullOrEmpty(hash)) return false;
        a.Password ??= hash;
        return a.Password == hash;
    }

    // The reply text for a script, or null when there is no such script.
    public string? Answer(string script, NameValueCollection f)
    {
        lock (all)
        {
            var user = f["username"] ?? "";
            switch (script)
            {
                case "checkifmod.php":
                    if (user == "") return "error: no username";
                    return Get(user).Mod ? "mod" : "notmod";
                case "checkifoverpowered.php":
                    if (user == "") return "error: no username";
                    return Get(user).Op ? "op" : "notop";
                case "checkifbanned.php":
                {
                    if (user == "") return "error: no username";
                    var a = Get(user);
                    if (!PasswordOk(a, f["password"])) return "error: wrong password";
                    if (a.Banned) { a.ToldBanned = true; return "banned"; }
                    if (a.UnbanPending) { a.UnbanPending = false; return "unbanned"; }
                    return "notbanned";
                }
                case "banplayer.php":
                case "unbanplayer.php":
                {
                    var modName = f["modname"] ?? "";
                    if (modName == "" || !Get(modName).Mod || !PasswordOk(Get(modName), f["password"])) return "nopermission";
                    var target = user == "" ? null : Find(user);
                    if (target == null) return "playernotfound";
                    if (script == "banplayer.php")
                    {
                        target.Banned = true;
                        target.UnbanPending = false;
                        return "playerbanned";
                    }
                    if (target.Banned) target.UnbanPending = target.ToldBanned;
                    target.Banned = target.ToldBanned = false;
                    return "playerunbanned";
                }
                default:
                    return null;
            }
        }
    }
}
