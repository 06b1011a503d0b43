/*
 * Downloads the body of a URL as UTF-8 text with a ten-second timeout. It returns an empty string
 * for a null or empty URL and for any failure, because every exception is swallowed.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace EasyPay.Utils
{
    public class HttpHelp
    {
        public static string GetHtmlContent(string url)
        {
            string result = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(url))
                {
                    WebRequest request = WebRequest.Create(url);
                    // Timeout is given in milliseconds.
                    request.Timeout = 10 * 1000;
                    using (WebResponse response = request.GetResponse())
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                        {
                            result = reader.ReadToEnd();
                            reader.Close();
                        }
                        stream.Close();
                        response.Close();
                    }

                }
            }
            catch (Exception)
            {
            }
            // Callers cannot tell a failed request from an empty body, since both give
            // string.Empty.
            return result;


        }
    }
}
