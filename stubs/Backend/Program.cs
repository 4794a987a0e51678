// Stand-in for the app's backend service: accounts, table sync, food search, version check and analytics, kept in memory.
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
// Only warnings and errors from ASP.NET Core itself are logged, so the console mostly carries the
// app's own lines, such as the password mail below.
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

// Both values can come from configuration, environment variables included; with the defaults the
// current version is 1.33 and anything from 1.0 up is accepted.
string latestVersion = app.Configuration["IBDFIGHTER_LATEST_VERSION"] ?? "1.33";
string minimumVersion = app.Configuration["IBDFIGHTER_MIN_VERSION"] ?? "1.0";

// One lock guards every collection and the counter below; each handler that touches them holds it
// for its whole body, and the version check needs none because it reads only the two strings
// above.
var gate = new object();
// One counter for the whole server: every stored row, shared or per user, takes the next value, so
// a client that keeps the highest sync_sequence it has pulled can ask for what changed since.
long seq = 0;
// Accounts and user rows live only in memory and are gone when the process ends.
var accounts = new List<Account>();
// Rows every user sees, by table; a user's own row with the same record_id takes its place.
var general = new Dictionary<string, List<JsonObject>>();
// Rows of each user, by user guid and table, then by record_id.
var userRows = new Dictionary<string, Dictionary<string, JsonObject>>();
// Only these tables accept writes from clients, except user_webcontent, which the server fills
// itself with report pages.
string[] userTables = { "user_record", "user_comment", "user_exception", "user_profile", "user_toaster", "user_webcontent" };

// The seed file beside the assembly may carry comments, which the parser skips; its tables become
// the shared rows.
var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), null,
    new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
foreach (var table in seed["tables"].AsObject())
{
    general[table.Key] = new List<JsonObject>();
    foreach (JsonObject row in table.Value.AsArray().Select(r => r.DeepClone()))
    {
        // Toaster bodies are written as objects in the seed; the client reads them as JSON text.
        if (row["body"] is JsonObject body)
            row["body"] = body.ToJsonString();
        // Pre-increment makes the first seed row 1, so a sinceSeq of 0, or none, returns every
        // row.
        row["sync_sequence"] = ++seq;
        general[table.Key].Add(row);
    }
}
// Case-insensitive names let the seed's ingredient and recipe objects fill the lowercase
// properties of the classes at the end, whatever casing the seed uses.
var jsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
var ingredients = seed["ingredients"].Deserialize<List<Ingredient>>(jsonOptions);
var recipes = seed["recipes"].Deserialize<List<Recipe>>(jsonOptions);

// Every error answer has this shape: the HTTP status is repeated as code, result carries the
// message, and template holds a short tag such as USER_EXISTS, empty when none is given.
IResult Fail(int status, string result, string template = "")
{
    return Results.Json(new { code = status, result, template }, statusCode: status);
}

// Example: "abcdefg1" passes; "abcdefgh" has no digit and "abc12" is too short, so both fail; null
// fails without throwing.
bool Strong(string pwd)
{
    // The same rule the registration page states: at least 8 characters, with a letter and a digit.
    return pwd != null && pwd.Length >= 8 && pwd.Any(char.IsLetter) && pwd.Any(char.IsDigit);
}

// 24 random bytes give a 48-character lowercase hex token, which the client sends back as
// X-Secret.
string NewSecret()
{
    return Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
}

// Only the query is trimmed here; stored emails are trimmed at registration, so a query with a
// leading space and other capitals still finds the account.
Account FindEmail(string email)
{
    return accounts.FirstOrDefault(a => string.Equals(a.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
}

// X-User is matched to the guid without regard to case, X-Secret must equal the current secret
// exactly; no match gives null, and each handler then answers 401.
Account Auth(HttpRequest request)
{
    string user = request.Headers["X-User"];
    string secret = request.Headers["X-Secret"];
    return accounts.FirstOrDefault(a => string.Equals(a.Guid, user, StringComparison.OrdinalIgnoreCase) && a.Secret == secret);
}

// The table is created on first use, so even a read leaves an empty entry for that guid and table.
Dictionary<string, JsonObject> UserTable(Account account, string table)
{
    string key = account.Guid + "/" + table;
    if (!userRows.TryGetValue(key, out var rows))
        userRows[key] = rows = new Dictionary<string, JsonObject>();
    return rows;
}

// Example: shared rows A and B plus an own row B give shared A, then own B. Tables outside
// userTables have no own rows, and an unknown table yields nothing.
IEnumerable<JsonObject> Rows(Account account, string table)
{
    var own = userTables.Contains(table) ? UserTable(account, table) : new Dictionary<string, JsonObject>();
    var shared = general.GetValueOrDefault(table, new List<JsonObject>());
    return shared.Where(r => !own.ContainsKey((string)r["record_id"])).Concat(own.Values);
}

// Works on a detached copy and drops the server-kept sequence and the timestamps, so two versions
// of a row compare equal when only those differ.
JsonObject Strip(JsonObject row)
{
    var copy = (JsonObject)row.DeepClone();
    copy.Remove("sync_sequence");
    copy.Remove("created_at");
    copy.Remove("updated_at");
    return copy;
}

// An absent id counts as 0, and an id with no row in the list table is shown as "#" and the
// number, e.g. #7.
string ListName(string list, JsonObject rec, string key)
{
    int id = (int?)rec[key] ?? 0;
    var item = general[list].FirstOrDefault(r => (int)r["item_id"] == id);
    return item != null ? (string)item["translation_en"] : "#" + id;
}

// For each kind of record: the boolean field in the record's JSON that marks it, the label used in
// the reports, and how its detail text is built. A record with several flags set counts once under
// each.
var kinds = new (string Flag, string Label, Func<JsonObject, string> Detail)[]
{
    ("ToiletEvent", "Toilet", j => $"consistence {j["ToiletConsistence"]}, blood {j["ToiletBlood"]}"),
    ("StressEvent", "Stress", j => $"{ListName("list_stress", j, "StressId")}, level {j["StressLevel"]}"),
    ("FoodEvent", "Food", j => $"{j["FoodName"]}"),
    ("DrinkEvent", "Drink", j => $"{ListName("list_drink", j, "DrinkId")}, amount {j["DrinkAmount"]}"),
    ("CigaretteEvent", "Cigarettes", j => $"{j["CigaretteAmount"]}"),
    ("DrugsEvent", "Medicaments", j => $"{ListName("list_medicament", j, "DrugsId")}, {j["DrugsAmount"]} mg"),
    ("SymptomEvent", "Symptom", j => $"{ListName("list_symptom", j, "SymptomId")}, level {j["SymptomLevel"]}/5"),
    ("TemperatureEvent", "Temperature", j => $"{j["TemperatureValue"]}"),
    ("SleepEvent", "Sleep", j => $"quality {j["SleepQuality"]}"),
    ("WeightEvent", "Weight", j => $"{j["WeightValue"]}"),
    ("SportEvent", "Sport", j => $"{ListName("list_sport", j, "SportId")}, intensity {j["SportIntensity"]}"),
    ("MoodEvent", "Mood", j => $"level {j["MoodLevel"]}"),
    ("RelaxEvent", "Relax", j => ListName("list_relax", j, "RelaxId")),
};

void PutPage(Account account, string page, string html)
{
    // Only the newest page of each name is kept; it gets a new record_id, as the client inserts
    // pulled web content as new rows and keeps the newest by original_updated_at.
    var rows = UserTable(account, "user_webcontent");
    var old = rows.Values.Where(r => (string)r["page_name"] == page).ToList();
    // The stamp is the current Unix time, raised to one past the newest old stamp when needed:
    // with the clock at 1000 and an old page at 1000, the new page gets 1001, so it sorts after
    // every old one.
    int stamp = Math.Max((int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), old.Select(r => (int)r["original_updated_at"] + 1).DefaultIfEmpty(0).Max());
    foreach (var r in old)
        rows.Remove((string)r["record_id"]);
    string id = Guid.NewGuid().ToString();
    rows[id] = new JsonObject
    {
        ["sync_sequence"] = ++seq, ["record_id"] = id, ["user_id"] = account.Guid, ["page_name"] = page,
        ["body"] = "<html><head><meta name=\"viewport\" content=\"width=device-width\"></head><body>" + html + "</body></html>",
        ["created_at"] = stamp, ["updated_at"] = stamp, ["original_created_at"] = stamp, ["original_updated_at"] = stamp, ["deleted"] = false
    };
}

// Rebuilds the user's statistics and observations pages from the undeleted user_record rows, each
// holding its event as JSON text in its json field; both pages are replaced through PutPage.
void BuildReports(Account account)
{
    var records = new List<(DateTime When, string Label, string Detail)>();
    var counts = kinds.ToDictionary(k => k.Label, k => 0);
    foreach (var row in Rows(account, "user_record").Where(r => (bool?)r["deleted"] != true))
    {
        JsonObject rec;
        // A row whose json is not valid JSON, or not an object, is left out of the reports instead
        // of failing the upload.
        try
        {
            rec = JsonNode.Parse((string)row["json"] ?? "") as JsonObject;
        }
        catch (JsonException)
        {
            continue;
        }
        if (rec == null)
            continue;
        // EventTimestamp is in Unix seconds; a record without one is dated at the Unix epoch.
        var when = DateTimeOffset.FromUnixTimeSeconds((int?)rec["EventTimestamp"] ?? 0).UtcDateTime;
        foreach (var kind in kinds.Where(k => (bool?)rec[k.Flag] == true))
        {
            counts[kind.Label]++;
            records.Add((when, kind.Label, kind.Detail(rec)));
        }
    }
    // Newest first, so First() below is the latest entry and Last() the earliest.
    records = records.OrderByDescending(r => r.When).ToList();

    string stats = "<h1>Statistics</h1>";
    if (records.Count == 0)
        stats += "<p>No entries yet.</p>";
    else
    {
        stats += $"<p>{records.Count} entries from {records.Last().When:yyyy-MM-dd} to {records.First().When:yyyy-MM-dd}.</p><table><tr><th>Category</th><th>Entries</th><th>Last entry</th></tr>";
        // Categories with no entries are left out; the rest are listed by count, each with the
        // time of its newest entry, the first match in the newest-first list.
        foreach (var c in counts.Where(c => c.Value > 0).OrderByDescending(c => c.Value))
            stats += $"<tr><td>{c.Key}</td><td>{c.Value}</td><td>{records.First(r => r.Label == c.Key).When:yyyy-MM-dd HH:mm}</td></tr>";
        stats += "</table>";
    }
    PutPage(account, "statistics", stats);

    string obs = "<h1>Observations</h1>";
    if (records.Count == 0)
        obs += "<p>No entries yet.</p>";
    else
    {
        obs += $"<p>Most recorded: {counts.OrderByDescending(c => c.Value).First().Key}.</p><p>Latest entries:</p><table><tr><th>Date</th><th>Category</th><th>Entry</th></tr>";
        // Only the 20 newest entries are listed, and their detail text is HTML-encoded because it
        // carries values from the user's records, such as food names.
        foreach (var r in records.Take(20))
            obs += $"<tr><td>{r.When:yyyy-MM-dd HH:mm}</td><td>{r.Label}</td><td>{WebUtility.HtmlEncode(r.Detail)}</td></tr>";
        obs += "</table>";
    }
    PutPage(account, "observations", obs);
}

// Needs no authentication; the email is compared as FindEmail does.
app.MapPost("/v3/login/checkEmail", (LoginRequest req) =>
{
    lock (gate)
        return Results.Json(new { status = FindEmail(req.email) != null ? "USED" : "FREE" });
});

app.MapPost("/v3/login/processRegistration", (LoginRequest req) =>
{
    lock (gate)
    {
        // Checks run in this order, so a taken email with a weak password gets 409, not 400. The
        // guid and secret returned are what the client later sends as X-User and X-Secret.
        if (string.IsNullOrWhiteSpace(req.email) || !req.email.Contains('@'))
            return Fail(400, "Invalid email address");
        if (FindEmail(req.email) != null)
            return Fail(409, "User already exists", "USER_EXISTS");
        if (!Strong(req.password))
            return Fail(400, "Password too weak", "WEAK_PASSWORD");
        var account = new Account { Guid = Guid.NewGuid().ToString(), Email = req.email.Trim(), Password = req.password, Secret = NewSecret() };
        accounts.Add(account);
        return Results.Json(new { guid = account.Guid, secret = account.Secret });
    }
});

app.MapPost("/v3/login/loginAttempt", (LoginRequest req) =>
{
    lock (gate)
    {
        var account = FindEmail(req.email);
        // An unknown email and a wrong password get the same answer.
        if (account == null || account.Password != req.password)
            return Fail(401, "Wrong email or password", "USER_PWD_INCORRECT");
        return Results.Json(new { guid = account.Guid, secret = account.Secret });
    }
});

app.MapPost("/v3/login/passwordReset", (LoginRequest req) =>
{
    lock (gate)
    {
        var account = FindEmail(req.email);
        if (account == null)
            return Fail(404, "Unknown email address");
        // The new password is Pw, 8 uppercase hex digits from 4 random bytes and one digit from 0
        // to 9, 11 characters in all, so it passes Strong.
        account.Password = "Pw" + Convert.ToHexString(RandomNumberGenerator.GetBytes(4)) + RandomNumberGenerator.GetInt32(10);
        // Stands in for the mail that carries the new password.
        Console.WriteLine($"MAIL to {account.Email}: your new password is {account.Password}");
        return Results.Json(new { buffer = "New password sent to " + account.Email });
    }
});

app.MapPost("/v3/login/changePassword", (LoginRequest req, HttpRequest request) =>
{
    lock (gate)
    {
        var account = Auth(request);
        // The headers must name the same account as the email in the body, and the current
        // password must match before the new one is checked.
        if (account == null || FindEmail(req.email) != account)
            return Fail(401, "Not authorised");
        if (account.Password != req.password)
            return Fail(401, "Wrong email or password", "USER_PWD_INCORRECT");
        if (!Strong(req.new_password))
            return Fail(400, "Password too weak", "WEAK_PASSWORD");
        account.Password = req.new_password;
        // A new secret is issued, so the old X-Secret stops authenticating and the client must
        // keep the one returned.
        account.Secret = NewSecret();
        return Results.Json(new { guid = account.Guid, secret = account.Secret });
    }
});

app.MapGet("/v3/table-sync/exec", (string tableName, long? sinceSeq, HttpRequest request) =>
{
    lock (gate)
    {
        var account = Auth(request);
        if (account == null)
            return Fail(401, "Not authorised");
        // A null name becomes an empty string because a null key makes ContainsKey throw; a
        // missing name therefore gets 404.
        if (!userTables.Contains(tableName) && !general.ContainsKey(tableName ?? ""))
            return Fail(404, "Unknown table " + tableName);
        // Example: rows at 3, 8 and 12 with sinceSeq 5 return 8, then 12. Clones go into the array
        // because a JsonNode can have only one parent.
        var rows = Rows(account, tableName).Where(r => (long)r["sync_sequence"] > (sinceSeq ?? 0)).OrderBy(r => (long)r["sync_sequence"]);
        return Results.Json(new JsonArray(rows.Select(r => r.DeepClone()).ToArray()));
    }
});

app.MapPost("/v3/table-sync/exec", async (string tableName, HttpRequest request) =>
{
    JsonArray posted;
    try
    {
        // The body is read before the lock, as await cannot be used inside a lock statement; a
        // body that is not valid JSON, or not an array, ends as null and is rejected below.
        posted = await JsonNode.ParseAsync(request.Body) as JsonArray;
    }
    catch (JsonException)
    {
        posted = null;
    }
    lock (gate)
    {
        var account = Auth(request);
        if (account == null)
            return Fail(401, "Not authorised");
        // Shared tables and user_webcontent are read-only for clients.
        if (!userTables.Contains(tableName) || tableName == "user_webcontent")
            return Fail(403, "Table " + tableName + " cannot be written");
        // One bad element rejects the whole post before any row is stored.
        if (posted == null || posted.Any(r => r is not JsonObject o || (string)o["record_id"] == null))
            return Fail(400, "Expected a JSON array of rows with record_id");
        var rows = UserTable(account, tableName);
        int changed = 0;
        foreach (JsonObject row in posted.Select(r => r.DeepClone()))
        {
            string id = (string)row["record_id"];
            // The stored row always belongs to the caller, whatever user_id was sent.
            row["user_id"] = account.Guid;
            // A row sent back unchanged keeps its sequence, so pulling it again does not make it
            // new once more.
            if (rows.TryGetValue(id, out var old) && JsonNode.DeepEquals(Strip(old), Strip(row)))
                continue;
            // A new or changed row takes the next sequence and replaces the stored one by
            // record_id as a whole, with no merging of fields.
            row["sync_sequence"] = ++seq;
            rows[id] = row;
            changed++;
        }
        // Reports are rebuilt only when a record really changed; their pages take new sequences,
        // so the next pull of user_webcontent brings them.
        if (tableName == "user_record" && changed > 0)
            BuildReports(account);
        return Results.Json(new { buffer = $"{changed} of {posted.Count} rows stored" });
    }
});

app.MapGet("/v3/food/recipes", (string query, HttpRequest request) =>
{
    lock (gate)
    {
        if (Auth(request) == null)
            return Fail(401, "Not authorised");
        // A missing query matches every recipe; matching is a case-insensitive substring of the
        // title, sorted by title.
        return Results.Json(recipes.Where(r => r.title.Contains(query ?? "", StringComparison.OrdinalIgnoreCase)).OrderBy(r => r.title).ToList());
    }
});

app.MapGet("/v3/food/recipes/{id:int}", (int id, HttpRequest request) =>
{
    lock (gate)
    {
        if (Auth(request) == null)
            return Fail(401, "Not authorised");
        var recipe = recipes.FirstOrDefault(r => r.id == id);
        return recipe != null ? Results.Json(recipe) : Fail(404, "Unknown recipe " + id);
    }
});

app.MapPost("/v3/food/recipes", (Recipe recipe, HttpRequest request) =>
{
    lock (gate)
    {
        if (Auth(request) == null)
            return Fail(401, "Not authorised");
        if (string.IsNullOrWhiteSpace(recipe.title))
            return Fail(400, "A recipe needs a title");
        // The new id is one past the largest; any id sent by the client is overwritten.
        recipe.id = recipes.Max(r => r.id) + 1;
        recipe.title = recipe.title.Trim();
        recipe.ingredients ??= new List<Ingredient>();
        recipes.Add(recipe);
        return Results.Json(recipe);
    }
});

app.MapGet("/v3/food/ingredients", (string query, HttpRequest request) =>
{
    lock (gate)
    {
        if (Auth(request) == null)
            return Fail(401, "Not authorised");
        return Results.Json(ingredients.Where(i => i.title.Contains(query ?? "", StringComparison.OrdinalIgnoreCase)).OrderBy(i => i.title).ToList());
    }
});

app.MapGet("/v3/service/checkVersion", (string Version) =>
{
    // Answers 2 below the minimum, 1 below the latest, else 0. Versions compare part by part as
    // numbers, so with the defaults 1.4 gets 1, since its minor 4 is below 33, while 1.33 and 2.0
    // get 0.
    if (!System.Version.TryParse(Version, out var current))
        return Fail(400, "Unknown version " + Version);
    if (current < System.Version.Parse(minimumVersion))
        return Results.Text("2");
    return Results.Text(current < System.Version.Parse(latestVersion) ? "1" : "0");
});

// Analytics posts are accepted and dropped.
app.MapPost("/collect", () => Results.Ok());

app.Run();

/// <summary>
/// The guid and secret authenticate requests, the email and password log in; a password change
/// replaces the secret.
/// </summary>
class Account
{
    public string Guid;
    public string Email;
    public string Password;
    public string Secret;
}

/// <summary>
/// The one body shape for every login endpoint; each uses only the fields it needs, and absent ones
/// stay null.
/// </summary>
class LoginRequest
{
    public string email { get; set; }
    public string password { get; set; }
    public string new_password { get; set; }
}

class Ingredient
{
    public int id { get; set; }
    public string title { get; set; }
}

class Recipe
{
    public int id { get; set; }
    public string title { get; set; }
    public List<Ingredient> ingredients { get; set; }
}
