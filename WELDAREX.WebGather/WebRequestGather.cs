using System.Text;
using System.IO;
using System.Net;

namespace WELDAREX.WebGather
{
    public class WebRequestGather
    {
        /// <summary>
        /// 使用默认编码，获取页面的源码
        /// </summary>
        /// <param name="Url">页面地址</param>
        public string GetWebHtml(string Url)
        {
            string getValue = "";

            #region 连接
            try
            {
                HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(Url);
                // Timeout is in milliseconds, so 30000 is 30 seconds for GetResponse.
                Request.Timeout = 30000;
                Request.Headers.Set("Pragma", "no-cache");
                using (HttpWebResponse Response = (HttpWebResponse)Request.GetResponse())
                {
                    Stream streamReceive = Response.GetResponseStream();

                    // The response's charset header is ignored; the runtime's default encoding is
                    // always used.
                    Encoding encoding = Encoding.Default;
                    StreamReader streamReader = new System.IO.StreamReader(streamReceive, encoding);
                    // Reads the entire body into memory; disposing the response closes the
                    // underlying stream.
                    getValue = streamReader.ReadToEnd();
                }
            }
            catch
            {
            }
            #endregion

            return getValue;
        }
        /// <summary>
        /// 用用户制定的编码，获取页面的源码
        /// </summary>
        /// <param name="Url">Url.</param>
        /// <param name="encoding">编码</param>
        public string GetWebHtml(string Url,Encoding encoding)
        {
            string getValue = "";

            #region 连接
            try
            {
                HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(Url);
                Request.Timeout = 30000;
                Request.Headers.Set("Pragma", "no-cache");
                using (HttpWebResponse Response = (HttpWebResponse)Request.GetResponse())
                {
                    Stream streamReceive = Response.GetResponseStream();

                    // This StreamReader constructor still detects byte-order marks, so a BOM in
                    // the body overrides the supplied encoding. A null encoding throws here, and
                    // the catch turns that into the empty string.
                    StreamReader streamReader = new System.IO.StreamReader(streamReceive, encoding);
                    getValue = streamReader.ReadToEnd();
                }
            }
            catch
            {
            }
            #endregion

            return getValue;
        }
    }
}
