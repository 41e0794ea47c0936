/*
 * Maps a depth value to a relative path prefix that climbs that many folders, from "./" for None
 * to "../../../" for Three.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class DirPre
{
    private DBpathPre _pre;

    //dbpath属性
    public DBpathPre pre
    {
        get { return _pre; }
        set { _pre = value; }
    }

    public DirPre(DBpathPre dbpathpre)
    {
        pre = dbpathpre;
    }

    public string PathPre
    {
        get
        {
            // Any other value, such as an int outside 0 to 3 cast to the enum, falls through to
            // "./".
            switch (pre)
            {
                case DBpathPre.None:
                    return "./";
                case DBpathPre.One:
                    return "../";
                case DBpathPre.Two:
                    return "../../";
                case DBpathPre.Three:
                    return "../../../";
                default:
                    return "./";
            }
        }
    }

    public enum DBpathPre
    {
        None = 0,
        One = 1,
        Two = 2,
        Three = 3
    }
}
