/*
 * Checks a BaseLinker API token by posting a getProductsList call to the BaseLinker connector and
 * classifying the reply text; a network failure propagates from UploadString.
 */
using System;
using System.Linq;
using System.Web;
using System.Net;
using System.Security.Cryptography;

namespace GarbeLio.Domain
{
    class BaseLinkerApiToken
    {
        private readonly string _tokenValue;
        public BaseLinkerApiToken( string tokenValue)
        {
            _tokenValue = tokenValue;
        }

        public bool VerifyIsValid()
        {
            string response;
            using (var wb = new WebClient())
            {
                wb.Headers["Content-Type"] = "application/x-www-form-urlencoded";
                // The token is URL-encoded because it is sent inside a form-encoded body.
                var token = HttpUtility.UrlEncode(_tokenValue);
                response = wb.UploadString("https://api.baselinker.com/connector.php", "token=" + token + "&method=getProductsList");
            }
            if (response.Contains("ERROR_BAD_TOKEN"))
            {
                return false;
            }
            // A storage-id error means the call got past the token check, so the token counts as
            // valid.
            if (response.Contains("ERROR_STORAGE_ID"))
            {
                return true;
            }
            // Any other reply, including one that reports no error, throws.
            throw new ApplicationException("Unexpected response fromapi.baselinker.com: "+ response);
        }
    }
}
