/*
 * Back-end pages of an admin area. Every page except the login form and the check page first calls
 * Login.IsLogin and writes an alert script when it returns a negative value. The check page
 * validates a posted username, password and captcha against the session captcha, hashes the
 * password with MelroVel.MD5 in Bit16 mode, and looks for a matching row in xm_admin. On a match
 * it stores the name in Session["Uname"] and redirects to main.aspx. The Do page dispatches on the
 * action query value to log out, change a password, or fill HTML templates from templates/data
 * with database values.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Caching;
using System.Web.Hosting;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;


public partial class xadmin_Left : System.Web.UI.Page {
    protected void Page_Load(object sender, System.EventArgs e) {
        Login loginobj = new Login();
        // A negative result means no logged-in user; the return stops the handler right after the
        // alert script is written.
        if (loginobj.IsLogin() < 0) {
            Response.Write("<script>alert('你还没有登录');location.href='../';</script>");
            return;
        }
        
    }
}
public partial class xadmin_AdminManage : System.Web.UI.Page {
    protected GridView GV;
    private DB db;
    /// <summary>
    /// PathPre from this DirPre is the prefix given to the database object and, in xadmin_Do, to
    /// template paths.
    /// </summary>
    private DirPre dirpre = new DirPre(DirPre.DBpathPre.One);

    protected void Page_Load(object sender, System.EventArgs e) {
        Login loginobj = new Login();
        if (loginobj.IsLogin() < 0) {
            Response.Write("<script>alert('你还没有登录');location.href='../';</script>");
            return;
        }
        // The database object is created only after the login check passes, so the grid is never
        // bound for a request that is not logged in.
        db = new DB(dirpre.PathPre);
        bind();
    }
    protected void bind() {
        // The aliases set the column names of the returned result set that the grid binds to.
        GV.DataSource = db.Db.Ds("select id as 编号,username as 用户名 from xm_admin");
        GV.DataBind();
    }
}
public partial class xadmin_Login : System.Web.UI.Page {
    protected void Page_Load(object sender, System.EventArgs e) {
        
    }
}
public partial class xadmin_chklogin : System.Web.UI.Page {
    private DirPre dirpre = new DirPre(DirPre.DBpathPre.One);

    protected void Page_Load(object sender, System.EventArgs e) {
        // Requests whose referrer does not contain this server's host are refused before any form
        // or session value is read.
        if (Isfromlocal() < 0) {
            Response.Write("非法浏览");
            return;
        }
        string u = "";
        string p = "";
        string code = "";
        string sessioncode = "";
        try {
            u = Request.Form["username"].ToString();
            p = Request.Form["password"].ToString();
            code = Request.Form["checkcode"].ToString().ToUpper();
            // A missing form field or session value makes ToString throw, and the catch turns that
            // into the same refusal.
            sessioncode = Session["checkcode"].ToString();
            // The captcha is removed as soon as it is read, so each captcha value can be checked
            // only once and a retry needs a new one.
            Session.Remove("checkcode");
        }
        catch {
            Response.Write("非法浏览");
            return;
        }
        // The posted code is upper-cased but the session value is compared as stored, so the match
        // succeeds only when the stored code is already upper-case.
        if (sessioncode.Length<1 || sessioncode!=code || u.Length<1 || p.Length<1 ){
            Response.Write("非法浏览或用户名、密码为空！");
            return;
        }

        MelroVel.MD5 myobj_md5 = new MelroVel.MD5();
        // The password column is compared against this Bit16 digest, not against the typed text.
        p = myobj_md5.get(p, MelroVel.MD5.codemode.Bit16);

        DB mydb = new DB(dirpre.PathPre);
        // Doubling single quotes keeps a quote in the username inside the SQL string literal.
        string sql = "select username from xm_admin where username='" + u.Replace("'", "''") + "' and password='" + p + "'";
        DataSet mytb = mydb.Db.Ds(sql);
        int rv = mytb.Tables[0].Rows.Count;
        if (rv < 1) {
            Response.Write("<script>alert('用户名或密码错误！');location.href='login.aspx'</script>");
            return;
        }

        // Session["Uname"] is the value the logout action in xadmin_Do reads.
        Session["Uname"] = u;
        Response.Redirect("main.aspx");
    }
    /// <summary>
    /// Returns 1 when the referrer's absolute URI contains the Host header and -1 otherwise. A
    /// missing referrer makes UrlReferrer null, so the property access throws and the catch also
    /// gives -1.
    /// </summary>
    private int Isfromlocal() {
        string host = Request.ServerVariables["Http_Host"];
        string url = "";
        try {
            url = Request.UrlReferrer.AbsoluteUri;
            if (url.IndexOf(host) < 0) {
                return -1;   
                }
            return 1;
            }
        catch {
            return -1;   
            }
        }
}
public partial class xadmin_Main : System.Web.UI.Page {
    protected void Page_Load(object sender, System.EventArgs e) {
        Login loginobj = new Login();
        if (loginobj.IsLogin() < 0) {
            Response.Write("<script>alert('你还没有登录');location.href='../index.html';</script>");
            // Response.End stops the page here, so nothing after the alert is sent.
            Response.End();
        }
    }
}
public partial class xadmin_Do : System.Web.UI.Page {
    private DB db;
    private DirPre dirpre = new DirPre(DirPre.DBpathPre.One);
    /// <summary>
    /// GB2312 is the encoding handed to MelroVel.WebIO for reading the template files.
    /// </summary>
    private System.Text.Encoding x_encoding = System.Text.Encoding.GetEncoding("GB2312");

    protected void Page_Load(object sender, System.EventArgs e) {
        Login loginobj = new Login();
        if (loginobj.IsLogin() < 0) {
            Response.Write("<script>alert('你还没有登录');location.href='../';</script>");
            Response.End();
            return;
        }

        db = new DB(dirpre.PathPre);
            DataSet mytb;
            string mysql, mycol;
            MelroVel.WebIO smyObj = new MelroVel.WebIO(x_encoding);
            string newstr = "";

            string action = "";
            try {
                // A missing action leaves the string empty, which falls to the default branch and
                // redirects to the site root.
                action = Request.QueryString["action"].ToString();
            }
            catch {
                ;
            }

            string uname;
            int i;
            int idnum;
            string id, oldpwd, newpwd;
            MelroVel.MD5 myobj_md5;

            int rv;
            string sql;
        switch(action)
        {
        case "logout":
            uname="";
            try{
                uname=Session["Uname"].ToString();
            }
            catch{
                // Response.Redirect ends the response by default, so a request with no session
                // name does not reach the check below.
                Response.Redirect("../");
            }
            if (uname.Length>0){
                // Clearing every session key logs the admin out before the login page is shown.
                Session.RemoveAll();
                Response.Redirect("./login.aspx");
                return;
            } else {
                Response.Redirect("../");
            }
                return;

            
        case "modpwd":
            id="";
            oldpwd = "";
            newpwd = "";
            
            try{
                id=Request.Form["id"].ToString();
                oldpwd = Request.Form["oldpwd"].ToString();
                newpwd= Request.Form["newpwd"].ToString();
                }
            catch{
                // modpwd answers with bare codes: -1 for missing or non-numeric fields or a wrong
                // old password, 1 on success, and -10 when the update throws.
                Response.Write("-1");
                return;
                }
            if (!int.TryParse(id, out idnum)) {
                Response.Write("-1");
                return;
                }
            
            myobj_md5 = new MelroVel.MD5();
            oldpwd = myobj_md5.get(oldpwd, MelroVel.MD5.codemode.Bit16);
            newpwd = myobj_md5.get(newpwd, MelroVel.MD5.codemode.Bit16);
            
            // Both passwords are hashed first, so the old one is checked as a digest against the
            // row with this id. At least one matching row is required.
            rv=db.Db.RecordCount("xm_admin","id="+idnum+" and password='"+oldpwd+"'");
            if (rv<1){
                Response.Write("-1");
                return;   
                }
            try {
                sql = "update xm_admin set [password]='"+newpwd+"' where id="+idnum;
                db.Db.Execute(sql);
                Response.Write("1");
                }
            catch {
                Response.Write("-10");
                }
            return;
            
        
        case "admin_updateindex":
            // These two templates are returned exactly as read, with no placeholder replacement.
            newstr = smyObj.Read(dirpre.PathPre + "templates/data/admin_updateindex.html");
            
            Response.Write(newstr);
            newstr = "";
            return;

        case "admin_default":
            newstr = smyObj.Read(dirpre.PathPre + "templates/data/admin_default.html");

            Response.Write(newstr);
            newstr = "";
            return;
  
        case "admin_updateshort":
              newstr = smyObj.Read(dirpre.PathPre + "templates/data/admin_updateshort.html");
                mysql = "select xm_cmaid from xm_zoneclass where xm_cmaid>0";
                mytb = db.Db.Ds(mysql);
                mycol = "";
                // The loop joins each positive xm_cmaid with a trailing semicolon; for example,
                // ids 3 and 7 give "3;7;".
                for (i = 0; i < mytb.Tables[0].Rows.Count; i++) {
                    mycol = mycol + mytb.Tables[0].Rows[i][0].ToString() + ";";
                    }
               
                // {xm:totalcount/} receives the row count and {xm:cityids/} receives the joined id
                // list.
                newstr = newstr.Replace("{xm:totalcount/}",mytb.Tables[0].Rows.Count.ToString());
                newstr = newstr.Replace("{xm:cityids/}", mycol);
                mycol = null;
                

                Response.Write(newstr);
                newstr = "";
             return;  


            case "admin_updatedetail":
                 // Same query and placeholders as admin_updateshort, applied to the detail
                 // template.
                 newstr = smyObj.Read(dirpre.PathPre + "templates/data/admin_updatedetail.html");
                mysql = "select xm_cmaid from xm_zoneclass where xm_cmaid>0";
                mytb = db.Db.Ds(mysql);
                mycol = "";
                for (i = 0; i < mytb.Tables[0].Rows.Count; i++) {
                    mycol = mycol + mytb.Tables[0].Rows[i][0].ToString() + ";";
                    }
               
                newstr = newstr.Replace("{xm:totalcount/}",mytb.Tables[0].Rows.Count.ToString());
                newstr = newstr.Replace("{xm:cityids/}", mycol);
                mycol = null;
                

                Response.Write(newstr);
                newstr = "";
             return;  

            
        default:
            // Any unrecognised action goes back to the site root.
            Response.Redirect("../");
            return;
            }
    }
}
