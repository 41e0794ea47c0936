/*
 * Reads site settings by XPath from an xmcfg.config file whose path is mapped through the current
 * request. Each property calls ReadText on every access, so nothing is cached here. The update
 * spans are converted with Convert.ToInt32.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Windows.Forms;
using MelroVel;

public class XMcfg
{
    private string _DirPre = "";
    public string DirPre
    {
        get { return _DirPre; }
        set { _DirPre = value; }
    }

    protected ReadCfg readcfg;

    public string SiteName
    {
        get { return ReadText("/cfg/SiteSettings/SiteName"); }
    }

    public string SiteUrl
    {
        get { return ReadText("/cfg/SiteSettings/SiteUrl"); }
    }

    public int IndexUpdateSpan
    {
        get
        {
            // A non-numeric setting throws FormatException when the property is read, rather than
            // giving a default.
            return Convert.ToInt32(ReadText("/cfg/SiteSettings/IndexUpdateSpan"));
        }
    }

    public int MiniUpdateSpan
    {
        get
        {
            return Convert.ToInt32(ReadText("/cfg/SiteSettings/MiniUpdateSpan"));
        }
    }

    public int DetailUpdateSpan
    {
        get
        {
            return Convert.ToInt32(ReadText("/cfg/SiteSettings/DetailUpdateSpan"));
        }
    }

    public int DataUpdateSpan
    {
        get
        {
            return Convert.ToInt32(ReadText("/cfg/SiteSettings/DataUpdateSpan"));
        }
    }

    protected string ReadText(string xpath)
    {
        return readcfg.ReadText(xpath);
    }

    public XMcfg(string dirpre)
    {
        DirPre = dirpre;
        // The prefix is joined directly, so "../" gives "../xmcfg.config"; setting DirPre later
        // does not move readcfg.
        readcfg = new ReadCfg(HttpContext.Current.Server.MapPath(dirpre + "xmcfg.config"));
    }
}
