using System;
using System.IO;
using System.Text;
using Xunit;

// update.aspx against the started site, which fetches from the weather-site stand-in (stubs/cma).
public class UpdateTests
{
    private static readonly Encoding Gb = Encoding.GetEncoding("GB2312");
    private static readonly string Web = FindWeb();
    private readonly Browser browser = new Browser();

    private static string FindWeb()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up from the test output folder to the one holding web/web.config, so tests must
        // run from somewhere beneath it.
        while (!File.Exists(Path.Combine(dir, "web", "web.config")))
        {
            dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
        }
        return Path.Combine(dir, "web");
    }

    private static string Read(string file)
    {
        return File.ReadAllText(Path.Combine(Web, file), Gb);
    }

    /// <summary>
    /// The old default updatetime makes the page count as stale, so it is rebuilt. Passing the
    /// current time gets an empty answer and leaves the file unchanged.
    /// </summary>
    private string Update(string query, string updatetime = "2000-01-01")
    {
        return browser.Text("update.aspx?" + query + "&updatetime=" + updatetime);
    }

    [Fact]
    public void IndexFromSummaryDatabaseAndSettings()
    {
        Assert.Contains("window.location.reload();", Update("action=index"));
        string index = Read("index.html");
        Assert.Contains("华北、黄淮一带晴到多云", index);
        Assert.Contains("<img src=\"images/7.gif\">", index);
        Assert.Contains("<option value=\"2\">广东</option>", index);
        Assert.Contains("subcat[2]= new Array(\"广州\",\"2\",\"59287\");", index);
        Assert.Contains("onecount=3;", index);
        Assert.Contains("<a href=\"http://127.0.0.1:8080/\">天气预报</a>", index);
        Assert.Contains("update.aspx?action=index&updatetime=", index);

        Assert.Equal("", Update("action=index", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
        Assert.Equal(index, Read("index.html"));
    }

    [Fact]
    public void ShortPageFetchesThenReusesFreshData()
    {
        // Without cached data the page has to be fetched from the remote weather site.
        File.Delete(Path.Combine(Web, "data", "54602.txt"));
        Assert.Contains("window.location.reload();", Update("action=x&id=54602"));
        string page = Read("x/54602.html");
        Assert.Contains("<b>保定</b> <img src='../images/1.gif' border=0>", page);
        Assert.Contains("-6℃～4℃", page);
        Assert.Contains("西北风2级", page);
        Assert.Contains("../update.aspx?action=x&id=54602&updatetime=", page);

        string data = Path.Combine(Web, "data", "54602.txt");
        // The cached data is now fresh, so the next update builds from it rather than fetching.
        // The edited temperature proves that.
        File.WriteAllText(data, File.ReadAllText(data, Gb).Replace("-6℃～4℃", "-9℃～9℃"), Gb);
        Update("action=x&id=54602");
        page = Read("x/54602.html");
        Assert.Contains("-9℃～9℃", page);

        Assert.Equal("", Update("action=x&id=54602", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
        Assert.Equal(page, Read("x/54602.html"));
    }

    [Fact]
    public void DetailedPageWithItsCitysValues()
    {
        File.Delete(Path.Combine(Web, "data", "59287.txt"));
        Assert.Contains("window.location.reload();", Update("action=h&id=59287"));
        string page = Read("html/59287.html");
        Assert.Contains("广州天气预报", page);
        Assert.Contains("实况：<img src='../images/2.gif' border=0>", page);
        foreach (string value in new[] { "16℃", "东北风2级", "优", "小雨", "12℃～17℃", "东风2级", "今天夜间" })
        {
            Assert.Contains(value, page);
        }
        Assert.Contains("width=\"780\" border=\"0\" cellspacing=\"1\" class=\"xmtable\"", page);
        Assert.Contains("阴{xm/}", Read("data/59287.txt"));
    }

    [Fact]
    public void CityWithoutRemotePageKeepsItsData()
    {
        string data = Path.Combine(Web, "data", "11111.txt");
        File.WriteAllText(data, "晴{xm/}", Gb);
        // A day-old file counts as stale. The remote site has no page for this id, and the file
        // must survive both updates untouched.
        File.SetLastWriteTime(data, DateTime.Now.AddDays(-1));
        Assert.Equal("", Update("action=x&id=11111"));
        Assert.Equal("", Update("action=h&id=11111"));
        Assert.Equal("晴{xm/}", File.ReadAllText(data, Gb));
        File.Delete(data);
    }

    [Fact]
    public void IdLeavingItsFolderIsRefused()
    {
        // Ids that climb out of their folder must write nothing one level up.
        Assert.Equal("", Update("action=x&id=../probe"));
        Assert.Equal("", Update("action=h&id=../probe"));
        Assert.False(File.Exists(Path.Combine(Web, "probe.txt")));
        Assert.False(File.Exists(Path.Combine(Web, "probe.html")));
    }
}
