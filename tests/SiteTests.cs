using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using MelroVelCheckCode;
using Xunit;

// A browser against the started site (site/start.sh): cookies, Referer, no redirects followed.
public class Browser
{
    public const string Site = "http://127.0.0.1:8080/";
    private readonly CookieContainer cookies = new CookieContainer();
    public string Location;
    public string ContentType;

    public byte[] Bytes(string path, string referer = null, string form = null)
    {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Site + path);
        request.CookieContainer = cookies;
        // Redirects are not followed, so tests can check the Location header of a 302 themselves.
        request.AllowAutoRedirect = false;
        // Requests go straight to the local site, never through a system proxy.
        request.Proxy = null;
        request.Referer = referer;
        if (form != null)
        {
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            byte[] body = Encoding.UTF8.GetBytes(form);
            request.GetRequestStream().Write(body, 0, body.Length);
        }
        HttpWebResponse response;
        // Status codes such as 302 or 500 throw a WebException, and the answer carried in the
        // exception is read the same way as a normal one.
        try { response = (HttpWebResponse)request.GetResponse(); }
        catch (WebException e) { response = (HttpWebResponse)e.Response; }
        using (response)
        {
            Location = response.Headers["Location"];
            ContentType = response.ContentType;
            MemoryStream ms = new MemoryStream();
            response.GetResponseStream().CopyTo(ms);
            return ms.ToArray();
        }
    }

    // Decoded by the answer's charset; the site's .html files are GB2312.
    public string Text(string path, string referer = null, string form = null)
    {
        byte[] body = Bytes(path, referer, form);
        Match charset = Regex.Match(ContentType, "charset=([^;]+)");
        // An answer without a charset is decoded as GB2312.
        return Encoding.GetEncoding(charset.Success ? charset.Groups[1].Value : "GB2312").GetString(body);
    }

    // The code of a new captcha for the login page, read off its picture as a person does: the
    // letters that, drawn by CheckImg one more at a time, fall on its dark pixels.
    public string Captcha()
    {
        // The Guid makes every picture URL new, so each call gets a freshly drawn code rather than
        // a cached one.
        byte[] picture = Bytes("checkcode.aspx?" + Guid.NewGuid(), Site + "xadmin/login.aspx");
        return Read(picture, new Bitmap(new MemoryStream(picture)), "");
    }

    /// <summary>
    /// Depth-first search, 36 candidates per position. A prefix is only extended while its drawing
    /// matches the picture, so at most four letters are searched deep.
    /// </summary>
    private static string Read(byte[] picture, Bitmap seen, string prefix)
    {
        foreach (char c in "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789")
        {
            byte[] drawn = new CheckImg().ImageByte(prefix + c);
            // Codes are four characters long. The last letter is confirmed by requiring CheckImg's
            // bytes for the whole code to equal the picture exactly, so CheckImg must draw the
            // same code identically every time.
            if (prefix.Length == 3)
            {
                if (drawn.SequenceEqual(picture)) return prefix + c;
                continue;
            }
            Bitmap image = new Bitmap(new MemoryStream(drawn));
            int stray = 0;
            for (int x = 0; x < image.Width; x++)
                for (int y = 0; y < image.Height; y++)
                    if (image.GetPixel(x, y).GetBrightness() < 0.5 && seen.GetPixel(x, y).GetBrightness() >= 0.5) stray++;
            string code = stray <= 2 ? Read(picture, seen, prefix + c) : null;
            if (code != null) return code;
        }
        // Null when no code fits the picture.
        return null;
    }

    // Without a code, signs in with a new captcha's.
    public string SignIn(string password, string code = null, string referer = Site + "xadmin/login.aspx")
    {
        // The code is sent lowercased. Test 110 shows the site accepts that form.
        return Text("xadmin/chklogin.aspx", referer, "username=admin&password=" + password + "&checkcode=" + (code ?? Captcha().ToLower()));
    }
}

public class SiteTests
{
    private const string Refused = "你还没有登录";

    [Fact]
    public void DefaultRedirectsToIndex()
    {
        Browser b = new Browser();
        b.Bytes("");
        Assert.Equal("/index.html", b.Location);
    }

    [Fact]
    public void CaptchaCheckedOnlyForSameHostQueries()
    {
        Browser b = new Browser();
        string login = Browser.Site + "xadmin/login.aspx";
        string code = b.Captcha();
        Assert.Equal("0", b.Text("Getcheckcode.aspx?2", login));
        Assert.Equal("1", b.Text("Getcheckcode.aspx?" + code.ToLower(), login));
        Assert.Equal("非法取得数据！", b.Text("Getcheckcode.aspx", login));
        Assert.Equal("非法取得数据！", b.Text("Getcheckcode.aspx?" + code, "http://elsewhere.example/"));
        Assert.Equal("非法取得数据！", b.Text("Getcheckcode.aspx?" + code));
        // Fetching a picture, even with a foreign Referer, replaces the pending code. That is why
        // the code read earlier answers "0" on the next line.
        Assert.Equal("GIF", Encoding.ASCII.GetString(b.Bytes("checkcode.aspx?1", "http://elsewhere.example/"), 0, 3));
        Assert.Equal("0", b.Text("Getcheckcode.aspx?" + code, login));
    }

    [Fact]
    public void SignInChecksRefererCodeAndPassword()
    {
        Browser b = new Browser();
        Assert.Equal("非法浏览", b.SignIn("admin", null, "http://elsewhere.example/"));
        Assert.Equal("非法浏览或用户名、密码为空！", b.SignIn("admin", "WRONG"));
        string code = b.Captcha().ToLower();
        Assert.Contains("用户名或密码错误！", b.SignIn("wrong", code));
        // The code was spent by the failed attempt above, so reusing it is refused.
        Assert.Equal("非法浏览", b.SignIn("admin", code));
        Assert.Contains(Refused, b.Text("xadmin/main.aspx"));
        // Signs in with a fresh captcha.
        b.SignIn("admin");
        Assert.Equal("/xadmin/main.aspx", b.Location);
        Assert.Contains("do.aspx?action=admin_default", b.Text("xadmin/main.aspx"));
        b.Text("xadmin/do.aspx?action=logout");
        Assert.Equal("/xadmin/login.aspx", b.Location);
        Assert.Contains(Refused, b.Text("xadmin/main.aspx"));
    }

    [Fact]
    public void AdminPagesRefuseVisitors()
    {
        Browser b = new Browser();
        foreach (string page in new[] { "left.aspx", "main.aspx", "adminmanage.aspx", "do.aspx?action=admin_default" })
        {
            Assert.Contains(Refused, b.Text("xadmin/" + page));
        }
        // Besides the refusal text, the admin list itself must not appear.
        Assert.DoesNotContain("<td>admin</td>", b.Text("xadmin/adminmanage.aspx"));
    }

    [Fact]
    public void AdminManageAndModPwd()
    {
        Browser b = new Browser();
        b.SignIn("admin");
        Assert.Contains("<td>1</td><td>admin</td>", b.Text("xadmin/adminmanage.aspx"));
        Assert.Contains("do.aspx?action=modpwd", b.Text("xadmin/left.aspx") + b.Text("xadmin/adminmanage.aspx"));
        Assert.Equal("-1", b.Text("xadmin/do.aspx?action=modpwd", null, "id=1&oldpwd=wrong&newpwd=x"));
        // An id carrying extra SQL must not match the row.
        Assert.Equal("-1", b.Text("xadmin/do.aspx?action=modpwd", null, "id=1 or 1=1&oldpwd=admin&newpwd=x"));
        Assert.Equal("1", b.Text("xadmin/do.aspx?action=modpwd", null, "id=1&oldpwd=admin&newpwd=changed"));
        try
        {
            Browser other = new Browser();
            Assert.Contains("用户名或密码错误！", other.SignIn("admin"));
            other.SignIn("changed");
            Assert.Equal("/xadmin/main.aspx", other.Location);
        }
        finally
        {
            Assert.Equal("1", b.Text("xadmin/do.aspx?action=modpwd", null, "id=1&oldpwd=changed&newpwd=admin"));
        }
    }

    [Fact]
    public void PanelsShowTheirTemplates()
    {
        Browser b = new Browser();
        b.SignIn("admin");
        Assert.Contains("天气预报管理", b.Text("xadmin/do.aspx?action=admin_default"));
        Assert.Contains("action=index&updatetime=", b.Text("xadmin/do.aspx?action=admin_updateindex"));
        foreach (string panel in new[] { "admin_updateshort", "admin_updatedetail" })
        {
            string html = b.Text("xadmin/do.aspx?action=" + panel);
            Assert.Contains("共 4 个城市", html);
            // These are the four city ids the panels list.
            Assert.Contains("\"53698;54602;59287;59493;\"", html);
        }
    }
}
