/*
 * Turns a WebException that carries an HTTP response into a reply whose code is the numeric status
 * and whose text is the status name, for example 404 and "NotFound". There are two variants: one
 * fills msg on BaseResponse types and the other fills message on FileBaseResponse types.
 */
using CommonUtility;
using System.Net;
using WebApiServer.Model;

namespace WebApiServer
{
    public static class WebServerHelp
    {
        public static T WebExceptionToBaseResponse<T>(this WebException e) where T : BaseResponse, new()
        {
            if (e != null)
            {
                if (e.Response is HttpWebResponse response)
                {
                    var result = new T();
                    result.code = (int)response.StatusCode;
                    result.msg = response.StatusCode.ToString();
                    return result;
                }
            }
            // A null exception, or one without an HTTP response such as a timeout, gives null.
            return null;
        }

        public static T WebExceptionToFileBaseResponse<T>(this WebException e) where T : FileBaseResponse, new()
        {
            if (e != null)
            {
                if (e.Response is HttpWebResponse response)
                {
                    var result = new T();
                    result.code = (int)response.StatusCode;
                    result.message = response.StatusCode.ToString();
                    return result;
                }
            }
            return null;
        }
    }
}
