// Stands in for the app's account server: every *.php call of its API folders, answered from one SQLite file and stored files under --data.
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.Data.Sqlite;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
// Loopback only: the port comes from --port, else from --urls (its host is not used); 0 picks a free one.
string port = builder.Configuration["port"];
if (string.IsNullOrEmpty(port))
{
    string urls = builder.Configuration["urls"];
    port = string.IsNullOrEmpty(urls) ? "0" : new Uri(urls.Split(';')[0].Replace("*", "localhost").Replace("+", "localhost")).Port.ToString();
}
builder.WebHost.UseUrls("http://127.0.0.1:" + port);

var server = new rr_server(builder.Configuration["data"] ?? "serverdata",
    rr_server.Find(builder.Configuration["seed"], "seed.json"),
    rr_server.Find(builder.Configuration["catalogue"], Path.Combine("src", "StreamingAssets", "ellatix_guest_db.sql")));
var app = builder.Build();
app.Map("{**path}", (Delegate)server.Answer);
app.Run();

class rr_server
{
    // Every table: its columns in reply order; ":i" integer, ":f" real, else text; "*" marks the row id.
    static readonly Dictionary<string, string> tables = new Dictionary<string, string>
    {
        // the user's rows, named and typed as login.php returns them (rrm_Database.userRows)
        ["project"] = "userid projectid:i* name style type colour finish image startdate:i enddate:i projectdatabase",
        ["projectdata"] = "userid projectid:i projectdataid:i* roomid:i length:f width:f height:f comment image startdate:i enddate:i",
        ["projectplanning"] = "userid projectplanningid:i* projectid:i plan:i projectdataid:i elementproductid:i supplierid:i product supplier unit image quantity:i sku price:f bespoketree actual:f",
        ["projectsellcosts"] = "projectsellcostid:i* userid projectid:i saleprice:f exchangedate settlementdate legalfee:f commision:i other:f",
        ["projectholdingcosts"] = "projectholdingcostid:i* userid projectid:i purchasecost:f stampduty:f deposit:f buycosts:f bankinterest:f bankfees:f insurance:f rates:f electricity:f gas:f water:f other:f",
        ["projectdataextra"] = "userid projectdataextraid:i* projectid:i projectdataid:i plan:i details cost:f actual:f quantity:i type:i",
        ["appointment"] = "userid projectid:i appointmentid:i* date:i start:i end:i type comment alarmtime1:i alarmtime2:i",
        ["alert"] = "userid projectid:i appointmentid:i alertid:i* deviceid:i duration:i unit:i date message seconds:i",
        ["projectevent"] = "userid projectid:i eventid:i* description date:i image",
        ["supplierextra"] = "supplierextraid:i* userid projectid:i plan:i supplierid:i projectdataid:i product price:f actual:f quantity:i",
        // accounts, content (seed.json) and what the admin tools send
        ["users"] = "userid* email name postcode activationcode",
        ["member"] = "membernumber* email name",
        ["provider"] = "code* name logo address1 address2 suburb state postcode country phone latitude:f longitude:f",
        ["partner"] = "partnerid:i* name is_supplier:i logo code campaignloop url phone footerphone storename storephone storeemail address1 address2 suburb state postcode openday opentime openextra email budgetname budgetlink latitude:f longitude:f",
        ["campaign"] = "campaignid:i* partnerid:i campaignname logo url",
        ["about"] = "aboutcontentd:i* content lastupdate heading logo folder url code",
        ["category"] = "id:i* name logo lastupdate",
        ["blog"] = "blogID:i* partnerid:i title link blurb tag category items image",
        ["clicks"] = "call item count:i",
        ["catalogue"] = "call v1 v2 v3 v4 v5 v6 v7 v8",
    };
    static readonly string[] usertables = { "project", "projectdata", "projectplanning", "projectsellcosts", "projectholdingcosts", "projectdataextra", "appointment", "alert", "projectevent", "supplierextra" };
    // add/edit/delete<name>.php -> table
    static readonly Dictionary<string, string> calltables = new Dictionary<string, string>
    {
        ["project"] = "project", ["projectdata"] = "projectdata", ["projectplanning"] = "projectplanning",
        ["projectdataextra"] = "projectdataextra", ["supplierextra"] = "supplierextra", ["event"] = "projectevent",
        ["appointment"] = "appointment", ["appointment_alarmtime"] = "appointment", ["alert"] = "alert",
        ["sellcost"] = "projectsellcosts", ["holdingcost"] = "projectholdingcosts",
    };

    readonly object gate = new object();
    readonly SqliteConnection db;
    readonly string files, backups, datadir, cataloguesql;

    public rr_server(string data, string seed, string catalogue)
    {
        datadir = Path.GetFullPath(data);
        files = Path.Combine(datadir, "files");
        backups = Path.Combine(datadir, "backups");
        cataloguesql = catalogue;
        Directory.CreateDirectory(files);
        db = new SqliteConnection("Data Source=" + Path.Combine(datadir, "server.db"));
        db.Open();
        foreach (string t in tables.Keys)
        {
            Exec("CREATE TABLE IF NOT EXISTS \"" + t + "\" (" + string.Join(", ", Columns(t).Select(c => "\"" + c.name + "\" "
                + (c.type == "i" ? "INTEGER" : c.type == "f" ? "REAL" : "TEXT")
                + (c.id ? (c.type == "i" ? " PRIMARY KEY AUTOINCREMENT" : " PRIMARY KEY") : c.type == "" ? " NOT NULL DEFAULT ''" : " NOT NULL DEFAULT 0"))) + ")");
        }
        // A seed table is filled when it is empty, so rows the tools added survive a restart.
        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(seed), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }))
        {
            foreach (JsonProperty t in doc.RootElement.EnumerateObject())
            {
                if ((long)Rows("SELECT count(*) AS n FROM \"" + t.Name + "\"")[0]["n"] == 0)
                {
                    foreach (JsonElement row in t.Value.EnumerateArray())
                    {
                        Insert(t.Name, row.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText()), false);
                    }
                }
            }
        }
        // The logos the content names are served as blank images (a partner's also under partners/, where the order form asks: panelsupplies.cs:474).
        foreach (var r in Rows("SELECT code AS f, logo FROM partner UNION SELECT 'partners/' || code, logo FROM partner UNION SELECT p.code, c.logo FROM campaign c JOIN partner p ON p.partnerid = c.partnerid UNION SELECT 'appimages', logo FROM category"))
        {
            string path = Under(files, (string)r["f"], (string)r["logo"]);
            if (path != null && !string.IsNullOrEmpty((string)r["logo"]) && !File.Exists(path))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, BlankPng(64, 64));
            }
        }
    }

    /// <summary>
    /// The given path, or rel found beside the program or under the working folder or one of its parents.
    /// </summary>
    public static string Find(string given, string rel)
    {
        if (!string.IsNullOrEmpty(given))
        {
            return Path.GetFullPath(given);
        }
        if (File.Exists(Path.Combine(AppContext.BaseDirectory, rel)))
        {
            return Path.Combine(AppContext.BaseDirectory, rel);
        }
        for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
        {
            if (File.Exists(Path.Combine(d.FullName, rel)))
            {
                return Path.Combine(d.FullName, rel);
            }
        }
        return Path.GetFullPath(rel);
    }

    public async Task<IResult> Answer(HttpContext ctx)
    {
        // The call is the last path segment, whatever folder it is under.
        string name = Path.GetFileNameWithoutExtension(ctx.Request.Path.Value.TrimEnd('/').Split('/').Last()).ToLowerInvariant();
        IFormCollection form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
        var all = new Dictionary<string, string[]>();
        foreach (var kv in ctx.Request.Query)
        {
            all[kv.Key] = kv.Value.ToArray();
        }
        if (form != null)
        {
            foreach (var kv in form)
            {
                all[kv.Key] = kv.Value.ToArray();
            }
        }
        lock (gate)
        {
            return Reply(name, all, form?.Files.GetFile("file"));
        }
    }

    IResult Reply(string name, Dictionary<string, string[]> all, IFormFile file)
    {
        var f = all.ToDictionary(k => k.Key, k => k.Value.FirstOrDefault() ?? "");
        string F(string k) => f.TryGetValue(k, out string v) ? v : "";
        int verb = name.StartsWith("add") ? 3 : name.StartsWith("edit") ? 4 : name.StartsWith("delete") ? 6 : 0;
        if (verb > 0 && calltables.TryGetValue(name.Substring(verb), out string table))
        {
            return Results.Text(Change(name.Substring(0, verb), table, f));
        }
        // The partner filter of the reference calls: 0 sees every blog, a partner its own and the general ones.
        long pid = (long)Value("i", F("partnerid"));
        const string visible = "(@p0 = 0 OR partnerid IN (0, @p0))";
        string userdir = Under(files, F("userid")), backup = Under(backups, F("userid"), F("folder"));
        switch (name)
        {
            case "register":
                if (F("userid") == "")
                {
                    return Results.Text("");
                }
                Insert("users", f, true);
                return Results.Text("1");
            case "login":
                // A code given at sign-in (checked by the app with checkprovidercode.php) becomes the user's code first.
                if (F("code") != "") Exec("UPDATE users SET activationcode = @p0 WHERE userid = @p1", F("code"), F("userid"));
                return Results.Text(Login(F("userid")));
            case "updatepostcode":
                return Results.Text(Exec("UPDATE users SET postcode = @p0 WHERE userid = @p1", F("postcode"), F("userid")) > 0 ? "1" : "");
            case "update_user_code":
                return Results.Text(Exec("UPDATE users SET activationcode = @p0 WHERE userid = @p1", F("code"), F("userid")) > 0 ? "1" : "");
            case "checkprovidercode":
                return Results.Text(string.Join("", Rows("SELECT code FROM provider WHERE lower(code) = lower(@p0)", F("activationcode").Trim()).Select(r => r["code"])));
            case "checkmember":
                var member = Rows("SELECT email, name FROM member WHERE membernumber = @p0 OR (@p1 <> '' AND lower(email) = lower(@p1))", F("activationcode"), F("email"));
                return Results.Text(member.Count > 0 ? JsonSerializer.Serialize(member[0]) : "");
            case "getproviders":
                return Json("providerData", Rows("SELECT * FROM provider ORDER BY name"));
            case "getpartners":
                return Json("partnerrow", Rows("SELECT * FROM partner WHERE lower(code) = lower(@p0) ORDER BY partnerid", F("code")));
            case "getcampaign":
                return Json("campaignrow", Rows("SELECT * FROM campaign WHERE campaignid = @p0 AND partnerid = @p1", Value("i", F("campaignid")), pid));
            case "getabout":
                return Json("aboutContent", Rows("SELECT aboutcontentd, content, lastupdate, heading, logo, folder, url FROM about WHERE lower(code) = lower(@p0) ORDER BY aboutcontentd", F("code")));
            case "getcategory":
                return Json("categoryData", Rows("SELECT * FROM category ORDER BY id"));
            case "getpartnercategory":
                return Results.Text(string.Join(",", Rows("SELECT DISTINCT category FROM blog WHERE " + visible + " ORDER BY category", pid).Select(r => r["category"])));
            case "getblogcategory":
                return Json("categoryBlogData", Rows("SELECT * FROM blog WHERE lower(category) = lower(@p1) AND " + visible + " ORDER BY blogID", pid, F("category")));
            case "getblogsearch":
                // A blog matches when any word is in its title, blurb, tag or category, as the app scores them.
                string[] words = all.GetValueOrDefault("search[]", new string[0]).Where(w => w.Trim() != "").Select(w => w.Trim().ToLowerInvariant()).Distinct().ToArray();
                string any = words.Length == 0 ? "0" : string.Join(" OR ", words.Select((w, i) => "instr(lower(title || ' ' || blurb || ' ' || tag || ' ' || category), @p" + (i + 1) + ") > 0"));
                return Json("categoryBlogData", Rows("SELECT * FROM blog WHERE (" + any + ") AND " + visible + " ORDER BY blogID", new object[] { pid }.Concat(words).ToArray()));
            case "update_pageclick":
            case "update_blog_click":
            case "update_ad_click":
            case "update_productanalytics":
                string item = string.Join("&", all.Where(k => k.Key != "key").OrderBy(k => k.Key).Select(k => k.Key + "=" + string.Join(",", k.Value)));
                if (Exec("UPDATE clicks SET count = count + 1 WHERE call = @p0 AND item = @p1", name, item) == 0)
                {
                    Insert("clicks", new Dictionary<string, string> { ["call"] = name, ["item"] = item, ["count"] = "1" }, false);
                }
                return Results.Text("1");
            case "insertblogcategory":
                f.Remove("blogID");
                return Results.Text(Insert("blog", f, false).ToString());
            case "registermember":
                Insert("member", f, true);
                return Results.Text("1");
            case "insertproductitemdata":
            case "insertproductdata":
            case "insertoptionitemdata":
            case "insertelementproductdata":
            case "insertelementitemdata":
            case "insertelementdata":
                f["call"] = name;
                Insert("catalogue", f, false);
                return Results.Text("1");
            case "uploadjpg":
                string upload = file == null ? null : Under(files, F("folder"), Path.GetFileName(file.FileName));
                if (upload == null)
                {
                    return Results.Text("");
                }
                Directory.CreateDirectory(Path.GetDirectoryName(upload));
                using (FileStream s = File.Create(upload))
                {
                    file.CopyTo(s);
                }
                return Results.Text("1");
            case "getimage":
            case "getaboutimage":
                string image = Under(files, F("folder"), F("image"));
                if (image != null && File.Exists(image))
                {
                    return Results.Bytes(File.ReadAllBytes(image), "image/" + (image.EndsWith(".png") ? "png" : "jpeg"));
                }
                return Results.Text(name == "getimage" ? "fail" : "");
            case "checkimageuploaded":
                string held = Under(files, F("folder"), F("image"));
                return Results.Text(held != null && File.Exists(held) ? "1" : "");
            case "deleteimage":
                string gone = Under(files, F("userid"), F("image"));
                if (gone != null && File.Exists(gone))
                {
                    File.Delete(gone);
                }
                return Results.Text("1");
            case "backupuser":
                if (file == null || backup == null || userdir == null)
                {
                    return Results.Text("");
                }
                Directory.CreateDirectory(Path.Combine(backup, "images"));
                using (FileStream s = File.Create(Path.Combine(backup, "realrenoapp_local.bytes")))
                {
                    file.CopyTo(s);
                }
                foreach (string img in all.GetValueOrDefault("images[]", new string[0]).Select(Path.GetFileName))
                {
                    if (img != "" && File.Exists(Path.Combine(userdir, img)))
                    {
                        File.Copy(Path.Combine(userdir, img), Path.Combine(backup, "images", img), true);
                    }
                }
                return Results.Text("1");
            case "getbackupfolders":
                string mine = Under(backups, F("userid"));
                return Results.Text(mine == null || !Directory.Exists(mine) ? "" : string.Join(" ", Directory.GetDirectories(mine).Select(Path.GetFileName).Order().Select(d => "backups/" + F("userid") + "/" + d)));
            case "downloadbackup":
                return backup != null && File.Exists(Path.Combine(backup, "realrenoapp_local.bytes")) ? Results.Bytes(File.ReadAllBytes(Path.Combine(backup, "realrenoapp_local.bytes")), "application/octet-stream") : Results.Text("");
            case "restoreuser":
                // The app sends every restored row again under its own id, so the user's rows are cleared first.
                if (backup == null || userdir == null || !Directory.Exists(backup))
                {
                    return Results.Text("");
                }
                foreach (string t in usertables)
                {
                    Exec("DELETE FROM \"" + t + "\" WHERE userid = @p0", F("userid"));
                }
                Directory.CreateDirectory(userdir);
                foreach (string img in Directory.GetFiles(Path.Combine(backup, "images")))
                {
                    File.Copy(img, Path.Combine(userdir, Path.GetFileName(img)), true);
                }
                return Results.Text("1");
            case "removebackup":
                if (backup != null && Directory.Exists(backup))
                {
                    Directory.Delete(backup, true);
                }
                return Results.Text("1");
            case "getdatabaseupdates":
                return Results.Text(CatalogueStamp() ?? "");
            case "downloadproductdatabase":
                byte[] catalogue = Catalogue();
                return catalogue == null ? Results.Text("") : Results.Bytes(catalogue, "application/octet-stream");
        }
        return Results.NotFound();
    }

    /// <summary>
    /// add: id -1 makes a new row and answers its id; another id stores the row under it (a restore).
    /// edit and delete answer "1" when the user's row was there, else nothing.
    /// </summary>
    string Change(string verb, string table, Dictionary<string, string> f)
    {
        var cols = Columns(table);
        string id = cols.First(c => c.id).name;
        if (f.TryGetValue("bespoke", out string b))
        {
            f["bespoketree"] = b;
        }
        long rid = (long)Value("i", f.GetValueOrDefault(id, "-1"));
        string uid = f.GetValueOrDefault("userid", "");
        if (verb == "add")
        {
            if (rid > 0)
            {
                Insert(table, f, true);
                return rid.ToString();
            }
            f.Remove(id);
            return Insert(table, f, false).ToString();
        }
        if (verb == "edit")
        {
            var set = cols.Where(c => !c.id && c.name != "userid" && f.ContainsKey(c.name)).ToArray();
            var args = set.Select(c => Value(c.type, f[c.name])).Concat(new object[] { rid, uid }).ToArray();
            string sql = set.Length == 0 ? "SELECT 1 FROM \"" + table + "\"" : "UPDATE \"" + table + "\" SET " + string.Join(", ", set.Select((c, i) => "\"" + c.name + "\" = @p" + i));
            return Exec(sql + " WHERE \"" + id + "\" = @p" + set.Length + " AND userid = @p" + (set.Length + 1), args) > 0 ? "1" : "";
        }
        int n = Exec("DELETE FROM \"" + table + "\" WHERE \"" + id + "\" = @p0 AND userid = @p1", rid, uid);
        // A project or a room takes its rows with it.
        if (n > 0 && (table == "project" || table == "projectdata"))
        {
            foreach (string t in usertables.Where(t => t != table && Columns(t).Any(c => c.name == id)))
            {
                Exec("DELETE FROM \"" + t + "\" WHERE \"" + id + "\" = @p0 AND userid = @p1", rid, uid);
            }
        }
        return n > 0 ? "1" : "";
    }

    /// <summary>
    /// The user's name, postcode and code with every row of the user, each table's key present.
    /// </summary>
    string Login(string uid)
    {
        var user = Rows("SELECT postcode, name, activationcode FROM users WHERE userid = @p0", uid);
        if (uid == "" || user.Count == 0)
        {
            return "";
        }
        foreach (string t in usertables)
        {
            user[0][t] = Rows("SELECT * FROM \"" + t + "\" WHERE userid = @p0 ORDER BY rowid", uid);
        }
        return JsonSerializer.Serialize(user[0]);
    }

    string CatalogueStamp()
    {
        return File.Exists(cataloguesql) ? Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(cataloguesql))).Substring(0, 16) : null;
    }

    /// <summary>
    /// The catalogue as a SQLite file, built from the app's .sql once per stamp.
    /// </summary>
    byte[] Catalogue()
    {
        string stamp = CatalogueStamp();
        if (stamp == null)
        {
            return null;
        }
        string path = Path.Combine(datadir, "catalogue-" + stamp + ".db");
        if (!File.Exists(path))
        {
            File.Delete(path + ".tmp");
            using (var c = new SqliteConnection("Data Source=" + path + ".tmp;Pooling=False"))
            {
                c.Open();
                SqliteCommand cmd = c.CreateCommand();
                cmd.CommandText = File.ReadAllText(cataloguesql);
                cmd.ExecuteNonQuery();
            }
            File.Move(path + ".tmp", path);
        }
        return File.ReadAllBytes(path);
    }

    static (string name, string type, bool id)[] Columns(string table)
    {
        return tables[table].Split(' ').Select(c =>
        {
            string[] p = c.TrimEnd('*').Split(':');
            return (p[0], p.Length > 1 ? p[1] : "", c.EndsWith("*"));
        }).ToArray();
    }

    static object Value(string type, string s)
    {
        if (type == "")
        {
            return s ?? "";
        }
        double.TryParse((s ?? "").Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double d);
        return type == "i" ? (object)(long)d : d;
    }

    /// <summary>
    /// Inserts the values the table has columns for (or replaces the row with the same id); answers the row id.
    /// </summary>
    long Insert(string table, Dictionary<string, string> values, bool replace)
    {
        var cols = Columns(table).Where(c => values.ContainsKey(c.name)).ToArray();
        Exec("INSERT " + (replace ? "OR REPLACE " : "") + "INTO \"" + table + "\" (" + string.Join(", ", cols.Select(c => "\"" + c.name + "\""))
            + ") VALUES (" + string.Join(", ", cols.Select((c, i) => "@p" + i)) + ")", cols.Select(c => Value(c.type, values[c.name])).ToArray());
        return (long)Rows("SELECT last_insert_rowid() AS id")[0]["id"];
    }

    SqliteCommand Command(string sql, object[] ps)
    {
        SqliteCommand cmd = db.CreateCommand();
        cmd.CommandText = sql;
        for (int i = 0; i < ps.Length; i++)
        {
            cmd.Parameters.AddWithValue("@p" + i, ps[i]);
        }
        return cmd;
    }

    int Exec(string sql, params object[] ps)
    {
        using (SqliteCommand cmd = Command(sql, ps))
        {
            if (!sql.StartsWith("SELECT"))
            {
                return cmd.ExecuteNonQuery();
            }
            return cmd.ExecuteScalar() == null ? 0 : 1;
        }
    }

    List<Dictionary<string, object>> Rows(string sql, params object[] ps)
    {
        var rows = new List<Dictionary<string, object>>();
        using (SqliteCommand cmd = Command(sql, ps))
        using (SqliteDataReader r = cmd.ExecuteReader())
        {
            while (r.Read())
            {
                var row = new Dictionary<string, object>();
                for (int i = 0; i < r.FieldCount; i++)
                {
                    row[r.GetName(i)] = r.IsDBNull(i) ? "" : r.GetValue(i);
                }
                rows.Add(row);
            }
        }
        return rows;
    }

    static IResult Json(string key, List<Dictionary<string, object>> rows)
    {
        return Results.Text(JsonSerializer.Serialize(new Dictionary<string, object> { [key] = rows }), "application/json");
    }

    /// <summary>
    /// root/parts as a full path, or null when the parts would lead out of root.
    /// </summary>
    static string Under(string root, params string[] parts)
    {
        string p = Path.GetFullPath(Path.Combine(new[] { root }.Concat(parts.Select(x => x ?? "")).ToArray()));
        return p.StartsWith(Path.GetFullPath(root) + Path.DirectorySeparatorChar) ? p : null;
    }

    /// <summary>
    /// A plain light grey RGB PNG of w x h.
    /// </summary>
    static byte[] BlankPng(int w, int h)
    {
        byte[] raw = new byte[h * (w * 3 + 1)];
        for (int i = 0; i < raw.Length; i++)
        {
            raw[i] = i % (w * 3 + 1) == 0 ? (byte)0 : (byte)0xE0;
        }
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true))
        {
            zs.Write(raw);
        }
        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
        void Chunk(string type, byte[] data)
        {
            byte[] td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint c = 0xFFFFFFFF;
            foreach (byte x in td)
            {
                c ^= x;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
            }
            png.Write(BigEndian((uint)data.Length));
            png.Write(td);
            png.Write(BigEndian(~c));
        }
        Chunk("IHDR", BigEndian((uint)w).Concat(BigEndian((uint)h)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
        Chunk("IDAT", z.ToArray());
        Chunk("IEND", new byte[0]);
        return png.ToArray();
    }

    static byte[] BigEndian(uint v)
    {
        return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
    }
}
