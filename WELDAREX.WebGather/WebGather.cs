/*
 * Fetches a URL synchronously through the MSXML2 XMLHTTP COM object and returns the response body
 * either as decoded text or as raw bytes. Each method creates its own request object and reads
 * responseBody only when readyState is 4 (completed). The image method also sends Referer and
 * User-Agent headers, and returns a one-element array instead of the body when the body cannot be
 * read.
 */
using System.Text;
using MSXML2;


namespace WELDAREX.WebGather
{
    public class WebGather
    {
        public string GetRemoteHtmlCode(string Url)
        {
            string result = "";
            XMLHTTP http = new XMLHTTPClass();
            // Passing false makes open synchronous, so send blocks until the response arrives and
            // the readyState check below sees the final state.
            http.open("GET", Url, false, null,null);
            http.send("");
            if (http.readyState == 4)
            {
                result = System.Text.Encoding.Default.GetString((byte[])http.responseBody);
            }
            return result;
        }

        public string GetRemoteHtmlCode(string Url, System.Text.Encoding encoding)
        {
            string result = "";
            XMLHTTP http = new XMLHTTPClass();
            http.open("GET", Url, false, null, null);
            http.send("");
            if (http.readyState == 4)
            {                
                // The caller's encoding is applied to the raw bytes; the response's declared
                // charset is not consulted.
                result = encoding.GetString((byte[])http.responseBody);
            }
            return result;
        }

        public byte[] GetRemoteImg(string Url)
        {
            XMLHTTP http = new XMLHTTPClass();
            http.open("GET", Url, false, null, null);
            // The Referer is the requested URL itself.
            http.setRequestHeader("Referer", Url);
            http.setRequestHeader("User-Agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)");
            http.send("");
            if (http.readyState == 4)
            {
                try
                {
                    return (byte[])http.responseBody;
                }
                catch
                {
                    // Returning a one-byte zero array rather than null keeps the result non-null
                    // for callers.
                    byte[] b = new byte[1];
                    return b;
                }
            }
            else
            {
                byte[] b = new byte[1];
                return b;
            }
        }

    }
}
