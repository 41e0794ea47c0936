/*
 * Serves a verification image and saves its code in the session, where Getcheckcode compares it. A
 * request with a query string and a same-host Referer gets a newly generated code. Any other
 * request gets an image of the fixed "□" text, and that text also replaces the session code.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MelroVelCheckCode;

public partial class checkcode : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string ccode = "";
        string httphost = Request.ServerVariables["Http_Host"];
        string surl = "";
        try { ccode = Request.QueryString.ToString(); } catch { }
        try
        {
            surl = Request.UrlReferrer.AbsoluteUri;
            // IndexOf finds the host anywhere in the URL, not only in its host part. A missing
            // Referer throws and falls into the catch.
            if (surl.IndexOf(httphost) < 0)
            {
                ccode = "";
            }
        }
        catch
        {
            ccode = "";
        }

        if (ccode.Length > 0)
        {
            CheckCode XmCheckcode = new CheckCode();
            // The buffered output is cleared so that only the image bytes reach the client.
            Response.ClearContent();
            Response.ContentType = "image/Gif";
            Response.BinaryWrite(XmCheckcode.ImageByte());
            Session["checkcode"] = XmCheckcode.Code_str;

        }
        else
        {

            CheckImg XmCheckcode = new CheckImg();
            Response.ClearContent();
            Response.ContentType = "image/Gif";
            Response.BinaryWrite(XmCheckcode.ImageByte("□"));
            // Overwriting the session value stops any code issued earlier from being checked after
            // this fallback image is served.
            Session["checkcode"] = "□";
        }

    }
}
