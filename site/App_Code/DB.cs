/*
 * Opens a database handle at a path mapped through the current request and looks up a city name by
 * numeric id.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using MelroVel;
using GarneZa;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Globalization;

public class DB
{
    private string _pre = "";
    private DBBase _Db;

    private string _dbpath = "@#$@date.config";

    public DB()
	{
        // Needs a live HttpContext; dbpath is read only here, so later changes to it do not reopen
        // _Db.
        _Db = new Access(HttpContext.Current.Server.MapPath(dbpath));
	}

	//属性
	public string pre
	{
		get { return _pre; }
		set { _pre = value; }
	}
    public DBBase Db
    {
        get { return _Db; }
        set { _Db = value; }
    }

    public string dbpath
    {
        get { return _dbpath; }
        set { _dbpath = value; }
    }
    
    //初始化操作对象DB
    public DB(string PathPre)
    {
        pre = PathPre;
        _Db = new Access(HttpContext.Current.Server.MapPath(pre + dbpath));
    }
    public string Getcityname(string scityid)
    {
        long cityid;
        // Parsing to long keeps only a number in the condition, and a failed parse leaves 0: "12"
        // gives "xm_cmaid=12" and "abc" gives "xm_cmaid=0".
        long.TryParse(scityid, NumberStyles.Integer, CultureInfo.InvariantCulture, out cityid);
        return _Db.RsoneField("xm_zoneclass", "fname", "xm_cmaid=" + cityid.ToString(CultureInfo.InvariantCulture));
    }
}
