/*
 * Drives the site over HTTP as a browser would, and reads or seeds its database directly. The
 * assembly attribute runs the tests one at a time, since they share one server and one database. A
 * Site keeps one cookie session plus the last response: Send stores its URL, status and HTML, and
 * rebuilds Fields from the inputs and selects that page would submit. Click and Event post back to
 * that URL with those fields, overridden by the name and value pairs given, so calls must follow
 * the order a user would take. Static helpers find the repository root, decrypt web.config's
 * connection string for Scalar, and add users in a unit of their own.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Xml.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What a browser does for the tests on the site that start.sh runs: one session, forms posted back with the
/// values they hold, the alerts that a page raises. The database is read and seeded through SqlClient.
/// </summary>
class Site
{
    public const string Root = "http://127.0.0.1:8080/";
    /// <summary>
    /// The cookie container carries the session cookie between requests, which makes one Site one
    /// signed-in user; the three-minute timeout applies to each request.
    /// </summary>
    readonly HttpClient Client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromMinutes(3) };
    public string Url, Html;
    public int Status;
    /// <summary>
    /// Maps each name to the value the last page would post. Tests may edit it directly; removing
    /// an entry posts that check box unchecked.
    /// </summary>
    public Dictionary<string, string> Fields = new Dictionary<string, string>();

    public List<string> Alerts
    {
        // Takes each single-quoted alert('...') in the page, allowing escaped characters inside
        // the quotes, and unescapes the text. This reverses ReplaceASC: alert('It\'s \x3Cok')
        // gives It's <ok.
        get { return Regex.Matches(Html, @"alert\('((?:[^'\\]|\\.)*)'\)").Cast<Match>().Select(m => Regex.Unescape(m.Groups[1].Value)).ToList(); }
    }

    public static Site SignIn(string userName = "admin", string password = "admin")
    {
        // Loads the login page first so the post carries its hidden state fields, then posts the
        // credentials with the login button.
        return new Site().Get("default.aspx").Click("btnLogin", "txtUserName", userName, "txtPassword", password);
    }

    public Site Get(string path)
    {
        return Send(Client.GetAsync(Root + path).Result);
    }

    // A button's click: the fields given (name, value, ...) changed, then the form posted with the button
    public Site Click(string button, params string[] fields)
    {
        // A submit button counts as clicked when its name is in the posted form, so any value
        // serves. Send leaves all buttons out of Fields, which keeps other buttons from firing.
        return Post(fields.Concat(new[] { button, "x" }).ToArray());
    }

    // A __doPostBack from a control (drop-down, check box, timer, image button's script)
    public Site Event(string target, params string[] fields)
    {
        // __EVENTTARGET names the control whose postback event runs; Send resets it to empty after
        // each response so it never carries over.
        return Post(fields.Concat(new[] { "__EVENTTARGET", target }).ToArray());
    }

    Site Post(string[] fields)
    {
        // Starts from a copy of Fields so the given pairs override it, a later pair winning over
        // an earlier one with the same name. An odd count throws at the last name.
        Dictionary<string, string> form = new Dictionary<string, string>(Fields);
        for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        return Send(Client.PostAsync(Url, new FormUrlEncodedContent(form)).Result);
    }

    Site Send(HttpResponseMessage response)
    {
        // HttpClient follows redirects, so this is the address finally shown, e.g.
        // CompanyInformation.aspx after a good sign-in, and the next post goes there.
        Url = response.RequestMessage.RequestUri.ToString();
        Status = (int)response.StatusCode;
        Html = response.Content.ReadAsStringAsync().Result;
        Fields.Clear();
        foreach (Match input in Regex.Matches(Html, @"<input\b[^>]*>"))
        {
            string type = Attribute(input.Value, "type"), name = Attribute(input.Value, "name");
            // Buttons of any kind and disabled inputs are left out, as a browser would not send
            // them.
            if (name == null || Regex.IsMatch(type, "submit|image|button") || input.Value.Contains("disabled=")) continue;
            // Unchecked boxes and radios send nothing; a checked one without a value sends "on",
            // as browsers do.
            if ((type == "checkbox" || type == "radio") && !input.Value.Contains("checked=")) continue;
            Fields[name] = Attribute(input.Value, "value") ?? (type == "checkbox" || type == "radio" ? "on" : "");
        }
        foreach (Match select in Regex.Matches(Html, @"<select\b([^>]*)>(.*?)</select>", RegexOptions.Singleline))
        {
            List<string> options = Regex.Matches(select.Groups[2].Value, @"<option\b[^>]*>").Cast<Match>().Select(m => m.Value).ToList();
            // The first option marked selected wins. With none marked, a single select falls back
            // to its first option as a browser would, and a multiple select sends nothing; e.g.
            // options A, B (selected), C give B.
            string chosen = options.FirstOrDefault(o => o.Contains("selected=")) ?? (select.Groups[1].Value.Contains("multiple") ? null : options.FirstOrDefault());
            if (chosen != null) Fields[Attribute(select.Groups[1].Value, "name")] = Attribute(chosen, "value");
        }
        // Cleared after each response so a following Click is not taken for the previous control's
        // event.
        Fields["__EVENTTARGET"] = "";
        return this;
    }

    static string Attribute(string tag, string name)
    {
        // Only double-quoted attributes match; \b keeps a search for type from matching inside an
        // attribute such as datatype.
        Match m = Regex.Match(tag, "\\b" + name + "=\"([^\"]*)\"");
        // Values are HTML-decoded, so &amp; in the markup comes back as &.
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    public static string RepositoryFile(string path)
    {
        // Walks up from the test binaries' folder until one holds the solution file, then resolves
        // the path against that repository root.
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "iERP.slnx"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        return Path.Combine(dir, path);
    }

    // The site's own connection string, from web.config
    public static string ConnectionString(string name)
    {
        // First throws when web.config has no add element with that name.
        XElement setting = XDocument.Load(RepositoryFile("Web/web.config")).Descendants("add").First(a => (string)a.Attribute("name") == name);
        return Cryptography.Decrypt((string)setting.Attribute("connectionString"));
    }

    public static object Scalar(string sql, params object[] values)
    {
        using (SqlConnection conn = new SqlConnection(ConnectionString("ConnectionString")))
        {
            conn.Open();
            SqlCommand cmd = new SqlCommand(sql, conn);
            // Values bind in order as @p0, @p1, ..., matching the placeholders in the SQL.
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
            // Returns the first column of the first row, or null when there is no row.
            return cmd.ExecuteScalar();
        }
    }

    // A user of a business unit and branch of its own, so that a test's equipment stays apart
    public static string NewUser(out long unit)
    {
        string name = "user" + Guid.NewGuid().ToString("N").Substring(0, 8);
        // Ticks modulo 1,000,000,000 plus 1000 lies between 1000 and 1,000,000,999; ticks ending
        // in 123456789 give 123457789. The value is used as both business unit and branch, and
        // tests find their rows by it.
        unit = DateTime.Now.Ticks % 1000000000 + 1000;
        Scalar("INSERT INTO UserMaster (UserName, UserPassword, BusinessUnitId, BranchId) VALUES (@p0, 'pw', @p1, @p1)", name, unit);
        return name;
    }
}
