using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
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
        request.AllowAutoRedirect = false;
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
        return Encoding.GetEncoding(charset.Success ? charset.Groups[1].Value : "GB2312").GetString(body);
    }

    // The captcha of the login page, read back as login.aspx's script does.
    public string Captcha()
    {
        Bytes("checkcode.aspx?" + Guid.NewGuid(), Site + "xadmin/login.aspx");
        return Text("Getcheckcode.aspx?" + Guid.NewGuid(), Site + "xadmin/login.aspx");
    }

    public string SignIn(string password, string code = null, string referer = Site + "xadmin/login.aspx")
    {
        string captcha = Captcha();
        return Text("xadmin/chklogin.aspx", referer, "username=admin&password=" + password + "&checkcode=" + (code ?? captcha.ToLower()));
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
    public void CaptchaCodeOnlyForSameHostQueries()
    {
        Browser b = new Browser();
        string login = Browser.Site + "xadmin/login.aspx";
        Assert.Equal("GIF", Encoding.ASCII.GetString(b.Bytes("checkcode.aspx?1", login), 0, 3));
        Assert.Matches("^[A-Z0-9]{4}$", b.Text("Getcheckcode.aspx?2", login));
        Assert.Equal("非法取得数据！", b.Text("Getcheckcode.aspx", login));
        Assert.Equal("非法取得数据！", b.Text("Getcheckcode.aspx?2", "http://elsewhere.example/"));
        Assert.Equal("非法取得数据！", b.Text("Getcheckcode.aspx?2"));
        Assert.Equal("GIF", Encoding.ASCII.GetString(b.Bytes("checkcode.aspx?1", "http://elsewhere.example/"), 0, 3));
        Assert.Equal("□", b.Text("Getcheckcode.aspx?2", login));
    }

    [Fact]
    public void SignInChecksRefererCodeAndPassword()
    {
        Browser b = new Browser();
        Assert.Equal("非法浏览", b.SignIn("admin", null, "http://elsewhere.example/"));
        Assert.Equal("非法浏览或用户名、密码为空！", b.SignIn("admin", "WRONG"));
        Assert.Contains("用户名或密码错误！", b.SignIn("wrong"));
        Assert.Contains(Refused, b.Text("xadmin/main.aspx"));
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
            Assert.Contains("\"53698;54602;59287;59493;\"", html);
        }
    }
}
