/*
 * Reports login state from the session: 1 when a non-empty user name is stored, otherwise -1.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using MelroVel;
using GarneZa;
using System.Windows.Forms;

public class Login
{
	public Login()
	{
	}

	
	public int IsLogin()
	{
		string username = "";
		try{
		// A missing session or key throws here, and the empty catch leaves username as "", which
		// gives -1.
		username = HttpContext.Current.Session["Uname"].ToString();
		}
		catch{
		}
		if(username.Length<1)
		{
			return -1;
		}
        return 1;
	}
}
