/*
 * Checks a submitted verification code against the one the image page stored in the session, and
 * answers "1" for a match and "0" otherwise. The whole raw query string is taken as the code.
 * Requests whose Referer lacks this host are rejected.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MelroVel;
using MelroVelCheckCode;

public partial class Getcheckcode : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.ContentEncoding = System.Text.Encoding.GetEncoding("GB2312");
        string ccode = "";
        string httphost = Request.ServerVariables["Http_Host"];
        string surl = "";
        try { ccode = Request.QueryString.ToString(); } catch { }
        try
        {
            surl = Request.UrlReferrer.AbsoluteUri;
            // IndexOf matches the host anywhere in the referring URL. A missing Referer throws,
            // and the catch also clears the code.
            if (surl.IndexOf(httphost) < 0)
            {
                ccode = "";
            }
        }
        catch
        {
            ccode = "";
        }

        if (ccode.Length < 1)
        {
            Response.Write("非法取得数据！");
            return;
        }
        string strccode = "";
        try { strccode = Session["checkcode"].ToString(); }
        catch { }
        // The input is upper-cased before comparing. With no session value, strccode stays empty
        // and the answer is "0".
        Response.Write(strccode == ccode.ToUpper() ? "1" : "0");
    }
}
