/*
 * Regenerates cached weather pages on request. The caller passes an action, a city id and the time
 * its copy was built, and a page is rebuilt only when that copy is older than the span set for the
 * action. For a city page, data/<id>.txt is reused if it is fresh enough. Otherwise GetRemotedata
 * scrapes the remote page into a {xm/}-separated record, which is saved and then filled into a
 * template by GetXhtml or GetHhtml. The index is scraped, merged with zone lists from the database
 * and written out. Each rebuild that writes a page answers with script that reloads the caller.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MelroVel;
using WELDAREX.WebGather;

public partial class update : System.Web.UI.Page
{

    /// <summary>
    /// Fetches remote HTML for both the index and city scrapes.
    /// </summary>
    private WELDAREX.WebGather.WebGather wg = new WELDAREX.WebGather.WebGather();
    /// <summary>
    /// PathPre is the prefix on every local data, page and template path below.
    /// </summary>
    private DirPre dirpre = new DirPre(DirPre.DBpathPre.None);

    /// <summary>
    /// Set at the start of Page_Load, before any helper reads spans, site name or URL from it.
    /// </summary>
    private XMcfg cfg;
    /// <summary>
    /// All local files are read and written in GB2312.
    /// </summary>
    private WebIO webio = new WebIO(System.Text.Encoding.GetEncoding("GB2312"));
    protected void Page_Load(object sender, EventArgs e)
    {
        // Code page 936 resolves to the same Chinese encoding that webio uses.
        Response.ContentEncoding = System.Text.Encoding.GetEncoding(936);

        DB db = new DB(dirpre.PathPre);



        cfg = new XMcfg(dirpre.PathPre);

        string action = "";
        string id = "";
        string cityname = "";

        string updatetime = "";
        // A missing parameter makes the indexer return null, so ToString throws and the empty
        // default stays.
        try { action = Request.QueryString["action"].ToString(); }
        catch { }

        try { id = Request.QueryString["id"].ToString(); }
        catch { }
        try { updatetime = Request.QueryString["updatetime"].ToString(); }
        catch { }

        // If updatetime is missing or not a date, LogTime stays at now. Minutes is then about 0,
        // so each branch returns early unless its span is 0 or less.
        DateTime LogTime = DateTime.Now;
        try { LogTime = Convert.ToDateTime(updatetime); }
        catch { }



        // Example: updatetime 45 minutes ago with IndexUpdateSpan 60 gives 45 < 60, so the index
        // is left alone. At 75 minutes it is rebuilt.
        double minutes = GetToNowMinutes(LogTime);
        // An unknown or empty action does nothing.
        switch (action)
        {
            case "index":
                if (minutes < cfg.IndexUpdateSpan)
                {
                    return;
                }
                updateindex();
                break;
            case "x"://小
                if (minutes < cfg.MiniUpdateSpan)
                {
                    return;
                }
                // Both target paths must resolve inside their folders. An id such as "../x" that
                // climbs out stops the request. Whether the files exist is not checked here.
                if (!IsInFolder(dirpre.PathPre + "data/", id + ".txt") || !IsInFolder(dirpre.PathPre + "x/", id + ".html"))
                {
                    return;
                }
                cityname = db.Getcityname(id);

                DateTime newxmdate = DateTime.Now;
                bool IsNewxmdate = true;
                // If webio.lastdate's result does not parse as a date, the cache is treated as
                // stale and the data is fetched again.
                try { newxmdate = Convert.ToDateTime(webio.lastdate(dirpre.PathPre + "data/" + id + ".txt")); }
                catch (Exception)
                {
                    IsNewxmdate = false;
                }
                if (IsNewxmdate)
                {
                    // Example: a cached record 10 minutes old with DataUpdateSpan 30 rebuilds the
                    // page from disk without a remote fetch.
                    if (GetToNowMinutes(newxmdate) < cfg.DataUpdateSpan)
                    {
                        string localdatastring = webio.Read(dirpre.PathPre + "data/" + id + ".txt");
                        localdatastring = GetXhtml(localdatastring, id, cityname);
                        webio.Write(localdatastring, dirpre.PathPre + "x/" + id + ".html", false);
                        // In a script context the <!-- and --> lines are read as comments, so only
                        // the reload runs.
                        Response.Write("<!--\r\nwindow.location.reload();\r\n-->");
                        return;
                    }
                }
                updatex(id, cityname);
                break;
            case "h"://详
                if (minutes < cfg.DetailUpdateSpan)
                {
                    return;
                }
                if (!IsInFolder(dirpre.PathPre + "data/", id + ".txt") || !IsInFolder(dirpre.PathPre + "html/", id + ".html"))
                {
                    return;
                }
                cityname = db.Getcityname(id);

                // These variables were declared in the "x" section and are reassigned here,
                // because all switch sections share one scope.
                newxmdate = DateTime.Now;
                IsNewxmdate = true;
                try { newxmdate=Convert.ToDateTime(webio.lastdate(dirpre.PathPre + "data/" + id + ".txt")); }
                catch (Exception)
                {
                    IsNewxmdate = false;
                }
                if (IsNewxmdate)
                {
                    if (GetToNowMinutes(newxmdate) < cfg.DataUpdateSpan)
                    {
                        string localdatastring = webio.Read(dirpre.PathPre + "data/" + id + ".txt");
                        localdatastring = GetHhtml(localdatastring, id, cityname);
                        webio.Write(localdatastring, dirpre.PathPre + "html/" + id + ".html", false);
                        Response.Write("<!--\r\nwindow.location.reload();\r\n-->");
                        return;
                    }
                }
                updateh(id, cityname);

                break;
        }

    }
    /// <summary>
    /// Scrapes the remote page for a city into the record that data/&lt;id&gt;.txt caches and that
    /// GetXhtml and GetHhtml read by position. Returns "" when the page does not split into enough
    /// pieces.
    /// </summary>
    protected string GetRemotedata(string scityid)
    {
        string s = wg.GetRemoteHtmlCode("http://www.cma.gov.cn/tqyb/weatherdetail/" + scityid + ".html");
        // Known markers become {xm/} so that one Split cuts the page into sections. Any change in
        // the remote markup shifts every index below.
        s = s.Replace("<!--实况天气开始-->", "{xm/}");
        s = s.Replace("<!--实况天气结束-->", "{xm/}");
        s = s.Replace("3天预报", "{xm/}");
        s = s.Replace("</td>\n  </tr>\n</table>", "{xm/}");

        s = s.Replace("</table>\n            </div></td>\n        </tr>\n      </table>", "{xm/}");
        s = s.Replace("<textarea name=\"textarea\" class=\"city-textarea\" readonly>", "{xm/}");
        s = s.Replace("</textarea>", "{xm/}");
        // Relative links are made absolute so they still resolve when the fragment is served from
        // this site.
        s = s.Replace("/tqyb/", "http://www.cma.gov.cn/tqyb/");

        String[] sv = s.Split(new string[] { "{xm/}" }, StringSplitOptions.None);
        // sv[7] is read below, so at least eight parts are needed.
        if (sv.Length <= 7)
        {
            return "";
        }
        // Only sv[1] and sv[3] go through the second split. sv[5] and sv[7] are kept as whole
        // blocks.
        s = sv[1] + "<br />" + sv[3];
        String stringnetdata = sv[5];
        // Restyles the table: the background colour becomes class xmtable, width 508 becomes 780,
        // and width 440 is removed.
        stringnetdata = stringnetdata.Replace(" bgcolor=\"#0066CC\"", " class=\"xmtable\"");
        stringnetdata = stringnetdata.Replace("width=\"508\"", "width=\"780\"");
        stringnetdata = stringnetdata.Replace("width=\"440\"", "");


        String strShenghuozhishu = sv[7];




        // In the second pass, list items, labels and cell endings become separators. The bare
        // "<td" and "<li" openings are then stripped.
        s = s.Replace("<ul class=\"scour-cn\">\n      <li>", "{xm/}");
        s = s.Replace("</li>\n      <li>", "{xm/}");
        s = s.Replace(">风向/风力：", "{xm/}");
        s = s.Replace(">空气质量：", "{xm/}");
        s = s.Replace(">紫外线强度：", "{xm/}");

        s = s.Replace("<td width=\"75\" valign=\"middle\" class=\"red-cn\">", "{xm/}");
        s = s.Replace(" class=\"b-cn\">", "{xm/}");
        s = s.Replace("</li>", "{xm/}");
        s = s.Replace("</td>", "{xm/}");
        s = s.Replace("<td", "");
        s = s.Replace("<li", "");
        String[] xmarr = s.Split(new string[] { "{xm/}" }, StringSplitOptions.None);
        // Index 68 is the highest one read, so at least 69 parts are needed.
        if (xmarr.Length <= 68)
        {
            return "";
        }
        // The record holds 16 fields, each followed by "{xm/}\n". Splitting it gives 17 parts, and
        // each part after the first begins with "\n". Position k keeps the xmarr index that the
        // templates name. For example, xmarr[29] lands at position 5 and fills {#xm_xmarr(29)}.
        String Localstring = xmarr[3] + "{xm/}" + "\n"; //当天日期
        Localstring = Localstring + xmarr[4] + "{xm/}" + "\n";
        Localstring = Localstring + xmarr[6] + "{xm/}" + "\n";
        Localstring = Localstring + xmarr[8] + "{xm/}" + "\n";
        Localstring = Localstring + xmarr[10] + "{xm/}" + "\n";
        Localstring = Localstring + xmarr[29] + "{xm/}" + "\n";
        Localstring = Localstring + xmarr[34] + "{xm/}" + "\n";
        Localstring = Localstring + xmarr[39] + "{xm/}" + "\n";
        Localstring = Localstring + xmarr[52] + "{xm/}" + "\n";
        Localstring = Localstring + xmarr[54] + "{xm/}" + "\n";
        Localstring = Localstring + xmarr[56] + "{xm/}" + "\n";
        Localstring = Localstring + xmarr[64] + "{xm/}" + "\n";
        Localstring = Localstring + xmarr[66] + "{xm/}" + "\n";
        Localstring = Localstring + xmarr[68] + "{xm/}" + "\n";

        Localstring = Localstring + stringnetdata + "{xm/}" + "\n";
        Localstring = Localstring + strShenghuozhishu + "{xm/}" + "\n";
        return Localstring;
    }
    /// <summary>
    /// Fills the small template from record positions 5, 8 and 11, plus icons for position 5.
    /// </summary>
    protected string GetXhtml(string localdatastring, string cityid, string cityname)
    {
        String[] xmarr = localdatastring.Split(new string[] { "{xm/}" }, StringSplitOptions.None);
        // Returns null when the text holds no {xm/} separator.
        if (xmarr.Length < 2)
        {
            return null;
        }
        string retstring = webio.Read(dirpre.PathPre + "templates/template_x.html");
        // The build time uses the server clock and the current culture's format.
        retstring = retstring.Replace("{#xm_time}", DateTime.Now.ToString());
        retstring = retstring.Replace("{#xm_cityid}", cityid);
        retstring = retstring.Replace("{#xm_cityname}", cityname);


        retstring = retstring.Replace("{#xm_xmarr(29)}", xmarr[5]);
        retstring = retstring.Replace("{#xm_xmarr(52)}", xmarr[8]);
        retstring = retstring.Replace("{#xm_xmarr(64)}", xmarr[11]);
        // showpic returns images/ paths. The page is written one folder down, so they are prefixed
        // with ../.
        retstring = retstring.Replace("{#xm_xmshowpic(xmarr(29))}", showpic(xmarr[5]).Replace("images/", "../images/"));

        retstring = Replacebaseinfo(retstring);

        return retstring;
    }
    /// <summary>
    /// Fills the detail template from record positions 0 to 14. Position 15 is not placed here.
    /// </summary>
    protected string GetHhtml(string localdatastring, string cityid, string cityname)
    {
        String[] xmarr = localdatastring.Split(new string[] { "{xm/}" }, StringSplitOptions.None);
        if (xmarr.Length < 2)
        {
            return null;
        }
        string retstring = webio.Read(dirpre.PathPre + "templates/template_show.html");
        retstring = retstring.Replace("{#xm_time}", DateTime.Now.ToString());
        retstring = retstring.Replace("{#xm_cityid}", cityid);
        retstring = retstring.Replace("{#xm_cityname}", cityname);


        // The number in each placeholder is the scraped index. For example, {#xm_xmarr(3)} takes
        // position 0, which came from xmarr[3].
        retstring = retstring.Replace("{#xm_xmarr(3)}", xmarr[0]);
        retstring = retstring.Replace("{#xm_xmarr(4)}", xmarr[1]);
        retstring = retstring.Replace("{#xm_xmarr(6)}", xmarr[2]);
        retstring = retstring.Replace("{#xm_xmarr(8)}", xmarr[3]);
        retstring = retstring.Replace("{#xm_xmarr(10)}", xmarr[4]);
        retstring = retstring.Replace("{#xm_xmarr(29)}", xmarr[5]);
        retstring = retstring.Replace("{#xm_xmarr(34)}", xmarr[6]);
        retstring = retstring.Replace("{#xm_xmarr(39)}", xmarr[7]);
        retstring = retstring.Replace("{#xm_xmarr(52)}", xmarr[8]);
        retstring = retstring.Replace("{#xm_xmarr(54)}", xmarr[9]);
        retstring = retstring.Replace("{#xm_xmarr(56)}", xmarr[10]);
        retstring = retstring.Replace("{#xm_xmarr(64)}", xmarr[11]);
        retstring = retstring.Replace("{#xm_xmarr(66)}", xmarr[12]);
        retstring = retstring.Replace("{#xm_xmarr(68)}", xmarr[13]);
        retstring = retstring.Replace("{#xm_xmzhishu}", xmarr[14]);

        retstring = retstring.Replace("{#xm_xmshowpic(xmarr(3))}", showpic(xmarr[0]).Replace("images/","../images/"));
        retstring = retstring.Replace("{#xm_xmshowpic(xmarr(29))}", showpic(xmarr[5]).Replace("images/", "../images/"));
        retstring = retstring.Replace("{#xm_xmshowpic(xmarr(34))}", showpic(xmarr[6]).Replace("images/", "../images/"));
        retstring = retstring.Replace("{#xm_xmshowpic(xmarr(39))}", showpic(xmarr[7]).Replace("images/", "../images/"));


        // The three day labels come from the server clock, not from the scraped date, in a
        // year-month-day form with Chinese markers.
        DateTime Dtoday = DateTime.Now;
        retstring = retstring.Replace("{#xm_formatdatetime(xmtoday,1)}", Dtoday.ToString("yyyy年MM月dd日"));
        retstring = retstring.Replace("{#xm_formatdatetime(xmtoday+1,1)}", Dtoday.AddDays(1).ToString("yyyy年MM月dd日"));
        retstring = retstring.Replace("{#xm_formatdatetime(xmtoday+2,1)}", Dtoday.AddDays(2).ToString("yyyy年MM月dd日"));

        retstring = Replacebaseinfo(retstring);

        return retstring;
    }
    /// <summary>
    /// 获取分钟差
    /// </summary>
    /// <param name="xdatetime"></param>
    /// <returns></returns>
    protected double GetToNowMinutes(DateTime xdatetime)
    {
        // A future time gives a negative value, which is below any non-negative span, so the
        // caller skips the update.
        return DateTime.Now.Subtract(xdatetime).TotalMinutes;
    }
    private bool IsInFolder(string folder, string file)
    {
        try
        {
            // A separator is appended so that a folder "data" cannot match a sibling such as
            // "data2" by prefix.
            string baseFull = Path.GetFullPath(folder);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            // Example: "data/" plus "../x/1.html" normalises to the x folder and fails the prefix
            // test.
            string fileFull = Path.GetFullPath(folder + file);
            return fileFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception)
        {
            // Paths with invalid characters throw and are reported as outside.
            return false;
        }
    }
    /// <summary>
    /// Builds a subcat[n] JavaScript array line with name, root id and remote id for every non-root
    /// zone row.
    /// </summary>
    private string GetJscode()
    {
        string jscode = "";
        string cname = "";
        
        DB db = new DB();
        DataSet ds = db.Db.Ds("select * from xm_zoneclass where rootid<>0");
        int xmtotal = ds.Tables[0].Rows.Count;

        for (int xx = 0; xx < ds.Tables[0].Rows.Count; xx++)
        {
            cname = ds.Tables[0].Rows[xx]["fname"].ToString();
            // Raw line breaks would end a JavaScript string literal, so they are removed from each
            // value.
            cname = cname.Replace("\n", "");
            cname = cname.Replace("\r", "");

            string id = ds.Tables[0].Rows[xx]["xm_cmaid"].ToString();
            id = id.Replace("\n", "");
            id = id.Replace("\r", "");
            
            jscode = jscode + "subcat[" + xx + "]= new Array(\"" + cname + "\",\"" + ds.Tables[0].Rows[xx]["rootid"] + "\",\"" + id + "\");\r\n";
        }
        // onecount is the last index. For example, 340 rows give 339, and no rows give -1.
        jscode = jscode + "\r\n onecount=" + (xmtotal - 1).ToString() + ";\r\n";
        return jscode;
    }
    /// <summary>
    /// Builds one option element per root zone (rootid 0), with the id as its value and fname as
    /// its text.
    /// </summary>
    private string GetState()
    {
        string stringstate = "";
        string cname = "";
        DB db = new DB(dirpre.PathPre);
        DataSet rootds = db.Db.Ds("select * from xm_zoneclass where rootid=0");

        for (int xx = 0; xx < rootds.Tables[0].Rows.Count; xx++)
        {
            cname = rootds.Tables[0].Rows[xx]["fname"].ToString();
            cname = cname.Replace("\n", "");
            cname = cname.Replace("\r", "");
            stringstate = stringstate + "<option value=\"" + rootds.Tables[0].Rows[xx]["id"] + "\">" + cname + "</option>\r\n";

        }
        return stringstate;
    }
    private void updateindex()
    {
        string s = wg.GetRemoteHtmlCode("http://www.cma.gov.cn/tqyb/weatherdetail.html");
        s = s.Replace("/tqyb/js/m_weather_map_sky.js\"></script>", "{xm/}");
        s = s.Replace("<area shape=\"rect\" coords=\"15,101,42,190\"", "{xm/}");
        // Empty segments are dropped, so sv[1] is the second non-empty piece between the two
        // markers. With fewer than two pieces, the index is left unchanged.
        String[] sv = s.Split(new string[] { "{xm/}" }, StringSplitOptions.RemoveEmptyEntries);
        if (sv.Length < 2)
        {
            return;
        }
        s = sv[1]; // 来源于中央站点html文件的数据
        // Image paths are pointed at the local images folder.
        s = s.Replace("/tqyb/img/sky", "images");
        s = s.Replace("/tqyb/img/weather/a60x60gif", "images");
        s = s.Replace("天气预报</div>", "</div>");
        string html2 = webio.Read(dirpre.PathPre + "templates/template_index.html");
        string jscode = GetJscode();
        string shengfeng = GetState();
        html2 = html2.Replace("{#xm:main/}", s);
        html2 = html2.Replace("{#xm:jscode/}", jscode);
        html2 = html2.Replace("{#xm:shengfeng/}", shengfeng);
        html2 = html2.Replace("{#xm:time/}", DateTime.Now.ToString());

        // Site name and URL are replaced last, so placeholders in any inserted content are filled
        // as well.
        html2 = Replacebaseinfo(html2);

        webio.Write(html2, "./index.html", false);
        Response.Write("<!--\r\nwindow.location.reload();\r\n-->");
    }
    private void updatex(string cityid, string cityname)
    {
        // An empty record means the scrape failed. Nothing is written, so the old data and page
        // stay.
        string localdatastring = GetRemotedata(cityid);
        if (localdatastring.Length < 1)
        {
            return;
        }
        // The record is saved first, so later requests within DataUpdateSpan can rebuild from
        // disk.
        webio.Write(localdatastring, dirpre.PathPre + "data/" + cityid + ".txt", false);

        string newhtml = GetXhtml(localdatastring, cityid, cityname);
        webio.Write(newhtml, dirpre.PathPre + "x/" + cityid + ".html", false);
        Response.Write("<!--\r\nwindow.location.reload();\r\n-->");
    }
    private void updateh(string cityid, string cityname)
    {
        // Same flow as updatex, but it writes to html/ and uses the detail template.
        string localdatastring = GetRemotedata(cityid);
        if (localdatastring.Length < 1)
        {
            return;
        }
        webio.Write(localdatastring, dirpre.PathPre + "data/" + cityid + ".txt", false);

        string newhtml = GetHhtml(localdatastring, cityid, cityname);
        webio.Write(newhtml, dirpre.PathPre + "html/" + cityid + ".html", false);
        Response.Write("<!--\r\nwindow.location.reload();\r\n-->");
    }
    protected string Replacebaseinfo(string str)
    {
        // The site name and URL come from XMcfg, which was loaded from PathPre.
        string rstring = str.Replace("{$xm_webname}", cfg.SiteName);
        rstring = rstring.Replace("{$xm_weburl}", cfg.SiteUrl);
        return rstring;
    }
    /// <summary>
    /// Maps trimmed condition text to two icon tags, one for the start and one for the later state.
    /// A single condition repeats its icon. For example, 多云转晴 gives 1.gif then 0.gif. Unlisted text
    /// returns "", which blanks the placeholder.
    /// </summary>
    private string showpic(string statestr)
    {
        switch (statestr.Trim())
        {
            case "晴":
                return "<img src='images/0.gif' border=0><img src='images/0.gif' border=0>";
            case "多云":
                return "<img src='images/1.gif' border=0><img src='images/1.gif' border=0>";
            case "雨夹雪":
                return "<img src='images/6.gif' border=0><img src='images/6.gif' border=0>";

            case "多云转阴":
                return "<img src='images/1.gif' border=0><img src='images/2.gif' border=0>";
            case "小雪转多云":
                return "<img src='images/14.gif' border=0><img src='images/1.gif' border=0>";
            case "多云转晴":
                return "<img src='images/1.gif' border=0><img src='images/0.gif' border=0>";
            case "晴转多云":
                return "<img src='images/0.gif' border=0><img src='images/1.gif' border=0>";
            case "多云转小雨":
                return "<img src='images/1.gif' border=0><img src='images/7.gif' border=0>";
            case "阴转阵雨":
                return "<img src='images/2.gif' border=0><img src='images/3.gif' border=0>";
            case "阴":
                return "<img src='images/2.gif' border=0><img src='images/2.gif' border=0>";
            case "阴转小雨":
                return "<img src='images/2.gif' border=0><img src='images/7.gif' border=0>";
            case "阴转晴":
                return "<img src='images/2.gif' border=0><img src='images/0.gif' border=0>";
            case "雨夹雪转阴":
                return "<img src='images/6.gif' border=0><img src='images/2.gif' border=0>";
            case "雾转晴":
                return "<img src='images/18.gif' border=0><img src='images/0.gif' border=0>";
            case "阵雨转多云":
                return "<img src='images/3.gif' border=0><img src='images/1.gif' border=0>";
            case "多云转雷阵雨":
                return "<img src='images/1.gif' border=0><img src='images/4.gif' border=0>";
            case "阵雨":
                return "<img src='images/3.gif' border=0><img src='images/3.gif' border=0>";
            case "多云转中雨":
                return "<img src='images/1.gif' border=0><img src='images/8.gif' border=0>";
            case "小雨":
                return "<img src='images/7.gif' border=0><img src='images/7.gif' border=0>";
            case "中雨":
                return "<img src='images/8.gif' border=0><img src='images/8.gif' border=0>";
            case "晴转雾":
                return "<img src='images/0.gif' border=0><img src='images/18.gif' border=0>";
            case "雨夹雪转多云":
                return "<img src='images/6.gif' border=0><img src='images/1.gif' border=0>";
            case "暂无预报":
                return "<img src='images/wenhao.gif' border=0 width=20><img src='images/wenhao.gif' border=0 width=20>";
            case "无实况":
                return "<img src='images/wenhao.gif' border=0 width=20><img src='images/wenhao.gif' border=0 width=20>";

            default:
                return "";
        }
    }
}
