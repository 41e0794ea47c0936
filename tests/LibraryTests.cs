using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GarneZa;
using MelroVel;
using MelroVelCheckCode;
using WELDAREX.WebGather;
using Xunit;

public class GarneZaTests
{
    // Each test gets a new database file with three rows in table t.
    private static DBBase NewDb(string kind)
    {
        // A random file name gives each test its own database.
        string file = Path.Combine(Path.GetTempPath(), "garneza-" + Guid.NewGuid().ToString("N"));
        DBBase db = kind == "Access" ? (DBBase)new Access(file) : new MsSql("server", file, "sa", "pwd");
        db.Execute("create table t (id integer primary key autoincrement, name varchar(20), n int, body text, d datetime)");
        for (int i = 1; i <= 3; i++)
        {
            // Rows get ids 1–3, names n1–n3 and n values 10, 20, 30.
            db.Execute("insert into t (name, n) values ('n" + i + "', " + i * 10 + ")");
        }
        return db;
    }

    [Theory, InlineData("Access"), InlineData("MsSql")]
    public void Queries(string kind)
    {
        DBBase db = NewDb(kind);
        Assert.Equal(3, db.Ds("select * from t").Tables[0].Rows.Count);
        Assert.Equal("n2", db.Ds("select name from t where id=2", "x").Tables["x"].Rows[0][0]);
        Assert.Equal(3, db.RecordCount("t", ""));
        // Only n 20 and 30 exceed 10, giving 2. An empty condition counts every row.
        Assert.Equal(2, db.RecordCount("t", "n>10"));
        Assert.Equal("30", db.RsoneField("t", "n", "name='n3'"));
        // No matching row gives an empty string, not null.
        Assert.Equal("", db.RsoneField("t", "n", "name='none'"));
        Assert.Equal(new[] { "n1", "10" }, db.RsRowToArray("t", new[] { "name", "n" }, "id=1"));
        // A missing row gives the text "null" for each requested field.
        Assert.Equal(new[] { "null", "null" }, db.RsRowToArray("t", new[] { "name", "n" }, "id=9"));
    }

    [Theory, InlineData("Access"), InlineData("MsSql")]
    public void DsStartEndPages(string kind)
    {
        DBBase db = NewDb(kind);
        db.Execute("insert into t (name, n) values ('n4', 15)");
        db.Execute("create index t_n on t (n)");
        DataTable first = db.DsStartEnd("t", new[] { "id", "name" }, "id", "", 1, 2).Tables[0];
        Assert.Equal(new object[] { "n1", "n2" }, new object[] { first.Rows[0]["name"], first.Rows[1]["name"] });
        // With n4 at n 15, n>10 matches ids 2, 3 and 4. Ordered by id, positions 2 to 5 leave ids
        // 3 and 4, so there are two rows and the first is n3.
        DataTable later = db.DsStartEnd("t", new[] { "name" }, "id", "n>10", 2, 5).Tables[0];
        Assert.Equal(2, later.Rows.Count);
        Assert.Equal("n3", later.Rows[0]["name"]);
        // A start after the end yields null rather than an empty set.
        Assert.Null(db.DsStartEnd("t", new[] { "name" }, "id", "", 3, 2));
    }

    [Theory, InlineData("Access"), InlineData("MsSql")]
    public void InsertAndUpdate(string kind)
    {
        DBBase db = NewDb(kind);
        string[] fields = { "name", "n", "body", "d" };
        int[] types = { 0, 1, 2, 3 };
        db.XInsert("t", fields, types, new[] { "new", "42", "a long text", "2026-12-13 08:00:00" });
        Assert.Equal(new[] { "new", "42", "a long text" }, db.RsRowToArray("t", new[] { "name", "n", "body" }, "id=4"));
        Assert.Contains("2026", db.RsoneField("t", "d", "id=4"));
        db.XUpdate("t", fields, types, new[] { "upd", "7", "b", "2027-01-01" }, "id=1");
        Assert.Equal(new[] { "upd", "7", "b" }, db.RsRowToArray("t", new[] { "name", "n", "body" }, "id=1"));
        Assert.Equal("n2", db.RsoneField("t", "name", "id=2"));
        // Field, type and value arrays of unequal length write nothing: the count stays 4 and no
        // row is named y.
        db.XInsert("t", fields, new[] { 0, 1 }, new[] { "x", "1" });
        db.XUpdate("t", new[] { "name" }, types, new[] { "y" }, "");
        Assert.Equal(4, db.RecordCount("t", ""));
        Assert.Equal(0, db.RecordCount("t", "name='y'"));
        // Only row 1, updated to n 7, is below 10, leaving 3 rows.
        db.Execute("delete from t where n<10");
        Assert.Equal(3, db.RecordCount("t", ""));
    }
}

public class MelroVelTests
{
    [Fact]
    public void CryptRoundTrip()
    {
        CRYPT shortKey = new CRYPT("ab", "12");
        Assert.Equal("天气 weather", shortKey.DECrypt(shortKey.EnCrypt("天气 weather")));
        CRYPT longKey = new CRYPT("a-much-longer-key", "an-iv-longer-than-8");
        Assert.Equal("abc", longKey.DECrypt(longKey.EnCrypt("abc")));
        // A wrong key or foreign text decrypts to an empty string instead of throwing.
        Assert.Equal("", longKey.DECrypt(shortKey.EnCrypt("abc")));
        Assert.Equal("", longKey.DECrypt("not-made-by-it"));
    }

    [Fact]
    public void ReadCfgReadsNodes()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "<cfg><SiteSettings><SiteName>天气</SiteName></SiteSettings></cfg>");
        ReadCfg cfg = new ReadCfg(file);
        Assert.Equal("天气", cfg.ReadText("/cfg/SiteSettings/SiteName"));
        // A missing node throws exactly Exception, which Assert.Throws requires.
        Assert.Throws<Exception>(() => cfg.ReadText("/cfg/SiteSettings/Missing"));
    }

    /// <summary>
    /// Bit16 keeps characters 9 to 24 of the 32-character hex digest.
    /// </summary>
    [Fact]
    public void Md5Bit16()
    {
        // md5("admin") = 21232f297a57a5a743894a0e4a801fc3
        Assert.Equal("7a57a5a743894a0e", new MelroVel.MD5().get("admin", MelroVel.MD5.codemode.Bit16));
    }

    [Fact]
    public void CaptchaImagesAreGifs()
    {
        CheckCode code = new CheckCode();
        // Codes are four upper-case letters or digits, matching the upper-casing done where they
        // are checked.
        Assert.Matches("^[A-Z0-9]{4}$", code.Code_str);
        Assert.Equal("GIF", Encoding.ASCII.GetString(code.ImageByte(), 0, 3));
        Assert.Equal("GIF", Encoding.ASCII.GetString(new CheckImg().ImageByte("□"), 0, 3));
    }
}

public class WebGatherTests : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly string url;
    private string referer;

    // A small local server: /gb answers GB2312 text, /utf UTF-8 text, /img bytes, anything else 404.
    public WebGatherTests()
    {
        // Port 0 lets the system pick a free port. The probe is stopped so HttpListener can bind
        // that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        listener.Prefixes.Add(url);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    private void Serve()
    {
        try
        {
            while (true)
            {
                HttpListenerContext c = listener.GetContext();
                string path = c.Request.Url.AbsolutePath;
                // Holds the Referer of the latest request, checked after GetRemoteImg.
                referer = c.Request.Headers["Referer"];
                byte[] body = Encoding.UTF8.GetBytes("没有");
                if (path == "/gb") body = Encoding.GetEncoding("GB2312").GetBytes("天气预报");
                else if (path == "/utf") body = Encoding.UTF8.GetBytes("天气预报");
                else if (path == "/img") body = new byte[] { 71, 73, 70, 0, 255 };
                else c.Response.StatusCode = 404;
                // A 404 still carries the body 没有.
                c.Response.ContentLength64 = body.Length;
                c.Response.OutputStream.Write(body, 0, body.Length);
                c.Response.Close();
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Closing the listener makes GetContext throw, which ends the Serve loop.
    /// </summary>
    public void Dispose() { listener.Close(); }

    [Fact]
    public void WebGatherFetches()
    {
        WebGather wg = new WebGather();
        Assert.Equal("天气预报", wg.GetRemoteHtmlCode(url + "utf"));
        Assert.Equal("天气预报", wg.GetRemoteHtmlCode(url + "gb", Encoding.GetEncoding("GB2312")));
        // GetRemoteHtmlCode returns a 404 body as text.
        Assert.Equal("没有", wg.GetRemoteHtmlCode(url + "missing"));
        Assert.Equal(new byte[] { 71, 73, 70, 0, 255 }, wg.GetRemoteImg(url + "img"));
        // GetRemoteImg sends the image's own URL as Referer.
        Assert.Equal(url + "img", referer);
    }

    [Fact]
    public void WebRequestGatherFetches()
    {
        WebRequestGather wr = new WebRequestGather();
        // Repeated calls on one instance must keep returning the same text.
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal("天气预报", wr.GetWebHtml(url + "utf"));
            Assert.Equal("天气预报", wr.GetWebHtml(url + "gb", Encoding.GetEncoding("GB2312")));
        }
        // GetWebHtml gives an empty string for a 404, and also when the connection fails.
        Assert.Equal("", wr.GetWebHtml(url + "missing"));
        Assert.Equal("", wr.GetWebHtml("http://127.0.0.1:1/"));
    }
}
