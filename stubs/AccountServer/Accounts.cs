// Stand-in for the game's account web server (PHP scripts): the accounts, kept in one plain text file, and the scripts that read them.
using System.Collections.Specialized;
using System.Globalization;

class Account
{
    public string Name = "";
    public string PasswordHash = "-";   // the hash as the game sends it; "-" until the first login sets it
    public int Id;
    public int Gold, Cases;
    public int Banned;                  // 0 not banned, 1 banned, 2 unbanned (the next check answers "unbanned", then 0)
    public bool Moderator, Overpowered;
}

// The accounts file: one account a line, tab-separated:
//   name  password-hash  id  gold  cases  banned  moderator  overpowered
// (banned 0, 1 or 2; moderator and overpowered 0 or 1); blank lines and lines starting with # are passed over.
partial class Accounts
{
    readonly string file;
    readonly Dictionary<string, Account> all = new();

    public Accounts(string file)
    {
        this.file = file;
        if (!File.Exists(file)) return;
        var n = 0;
        foreach (var line in File.ReadAllLines(file))
        {
            n++;
            if (line.Trim() == "" || line.StartsWith('#')) continue;
            var c = line.Split('\t');
            if (c.Length != 8 || !int.TryParse(c[2], out var id) || !int.TryParse(c[3], out var gold) || !int.TryParse(c[4], out var cases)
                || c[5] is not ("0" or "1" or "2") || c[6] is not ("0" or "1") || c[7] is not ("0" or "1") || c[0] == "")
                throw new FormatException($"{file}:{n}: expected name, password hash, id, gold, cases, banned (0-2), moderator (0/1), overpowered (0/1), tab-separated");
            all[c[0].ToLowerInvariant()] = new Account
            {
                Name = c[0], PasswordHash = c[1], Id = id, Gold = gold, Cases = cases,
                Banned = c[5][0] - '0', Moderator = c[6] == "1", Overpowered = c[7] == "1"
            };
        }
    }

    public Account? Find(string name) => all.GetValueOrDefault(name.ToLowerInvariant());

    /// <summary>Writes every account back to the file (after each change).</summary>
    public void Save()
    {
        var lines = new List<string> { "# name\tpassword-hash\tid\tgold\tcases\tbanned\tmoderator\toverpowered" };
        foreach (var a in all.Values.OrderBy(a => a.Id))
            lines.Add(string.Join('\t', a.Name, a.PasswordHash, a.Id, a.Gold, a.Cases, a.Banned, a.Moderator ? 1 : 0, a.Overpowered ? 1 : 0));
        File.WriteAllLines(file + ".tmp", lines);
        File.Move(file + ".tmp", file, true);
    }

    // The hash the account was made with, or the first one sent if the file gave none.
    bool PasswordOk(Account a, string? hash)
    {
        if (string.IsNullOrEmpty(hash)) return false;
        if (a.PasswordHash == "-") { a.PasswordHash = hash; Save(); }
        return a.PasswordHash == hash;
    }

    /// <summary>The reply text for a script, or null when there is no such script.</summary>
    public string? Answer(string script, NameValueCollection f)
    {
        lock (all)
        {
            var answer = Scripts(script, f);
            if (answer == null) MoreScripts(script, f, ref answer);
            return answer;
        }
    }

    // The scripts kept in other files of this stand-in.
    partial void MoreScripts(string script, NameValueCollection f, ref string? answer);

    string? Scripts(string script, NameValueCollection f)
    {
        var user = f["username"] ?? "";
        var account = user == "" ? null : Find(user);
        switch (script)
        {
            case "login.php":
            {
                var hash = f["password"] ?? "";
                if (user == "" || hash == "") return "error: username and password required";
                if (account == null)
                {
                    account = new Account { Name = user, PasswordHash = hash, Id = all.Count == 0 ? 1 : all.Values.Max(a => a.Id) + 1 };
                    all[user.ToLowerInvariant()] = account;
                    Save();
                }
                return PasswordOk(account, hash) ? account.Id.ToString(CultureInfo.InvariantCulture) : "error: wrong password";
            }
            case "checkifmod.php":
                if (user == "") return "error: no username";
                return account?.Moderator == true ? "mod" : "notmod";
            case "checkifoverpowered.php":
                if (user == "") return "error: no username";
                return account?.Overpowered == true ? "op" : "notop";
            case "checkifbanned.php":
                if (user == "") return "error: no username";
                if (account == null) return "notbanned";
                if (!PasswordOk(account, f["password"])) return "error: wrong password";
                if (account.Banned == 1) return "banned";
                if (account.Banned == 0) return "notbanned";
                account.Banned = 0;
                Save();
                return "unbanned";
            case "banplayer.php":
            case "unbanplayer.php":
            {
                var mod = Find(f["modname"] ?? "");
                if (mod == null || !mod.Moderator || !PasswordOk(mod, f["password"])) return "nopermission";
                if (account == null) return "playernotfound";
                if (script == "banplayer.php") account.Banned = 1;
                else if (account.Banned == 1) account.Banned = 2;
                Save();
                return script == "banplayer.php" ? "playerbanned" : "playerunbanned";
            }
            default:
                return null;
        }
    }
}
