// Stand-in for the MSXML2 XMLHTTP COM object (there is no COM under Mono): the members that
// WELDAREX.WebGather calls, doing a real synchronous request through HttpWebRequest, so that
// Mono's default proxy (http_proxy) applies. An answered request, an error status too, gives
// readyState 4 and the body's bytes; a request that gets no answer throws from send, as the
// COM object does.
using System.IO;
using System.Net;

namespace MSXML2
{
    public interface XMLHTTP
    {
        void open(string bstrMethod, string bstrUrl, object varAsync, object bstrUser, object bstrPassword);
        void setRequestHeader(string bstrHeader, string bstrValue);
        void send(object varBody);
        int readyState { get; }
        object responseBody { get; }
    }

    public class XMLHTTPClass : XMLHTTP
    {
        private HttpWebRequest _request;
        private int _readyState;
        private byte[] _responseBody;

        public void open(string bstrMethod, string bstrUrl, object varAsync, object bstrUser, object bstrPassword)
        {
            _request = (HttpWebRequest)WebRequest.Create(bstrUrl);
            _request.Method = bstrMethod;
            _readyState = 1;
        }

        public void setRequestHeader(string bstrHeader, string bstrValue)
        {
            // HttpWebRequest takes these two only through its properties.
            if (bstrHeader == "Referer")
                _request.Referer = bstrValue;
            else if (bstrHeader == "User-Agent")
                _request.UserAgent = bstrValue;
            else
                _request.Headers[bstrHeader] = bstrValue;
        }

        public void send(object varBody)
        {
            WebResponse response;
            try
            {
                response = _request.GetResponse();
            }
            catch (WebException e)
            {
                if (e.Response == null)
                    throw;
                response = e.Response;
            }
            using (response)
            using (Stream body = response.GetResponseStream())
            {
                MemoryStream ms = new MemoryStream();
                body.CopyTo(ms);
                _responseBody = ms.ToArray();
            }
            _readyState = 4;
        }

        public int readyState
        {
            get { return _readyState; }
        }

        public object responseBody
        {
            get { return _responseBody; }
        }
    }
}
