// Stand-in for the game's account web server (PHP scripts): the gold and cases script, which applies an account's pending
// changes and answers its balances.
using System.Collections.Specialized;
using System.Globalization;

partial class Accounts
{
    // updategoldandcases.php: id, username, password (hash), goldtoadd, casestoadd (either may be negative).
    // Answers "ok GOLD CASES" once both changes are made, "notenough GOLD CASES" (nothing changed) when either would take
    // the balance below zero, or "error: ..." for a wrong login or a value that is not a number.
    partial void MoreScripts(string script, NameValueCollection f, ref string? answer)
    {
        if (script != "updategoldandcases.php") return;
        var account = Find(f["username"] ?? "");
        if (account == null || f["id"] != account.Id.ToString(CultureInfo.InvariantCulture) || !PasswordOk(account, f["password"]))
        {
            answer = "error: wrong login";
            return;
        }
        if (!int.TryParse(f["goldtoadd"] ?? "0", NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var gold)
            || !int.TryParse(f["casestoadd"] ?? "0", NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var cases))
        {
            answer = "error: goldtoadd and casestoadd must be whole numbers";
            return;
        }
        var ok = (long)account.Gold + gold >= 0 && (long)account.Cases + cases >= 0;
        if (ok && (gold != 0 || cases != 0))
        {
            account.Gold += gold;
            account.Cases += cases;
            Save();
        }
        answer = (ok ? "ok " : "notenough ") + account.Gold.ToString(CultureInfo.InvariantCulture) + " " + account.Cases.ToString(CultureInfo.InvariantCulture);
    }
}
