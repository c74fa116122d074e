/*
 * Builds a server redirect URL by Base64-encoding the path's UTF-8 bytes, then URL-encoding the
 * result, because Base64 can contain +, / and =.
 */
using System;
using System.Text;
using System.Web;

namespace App.Configuration
{
    public static class RedirectUrlBuilder
    {
        private const string RedirectUrlFormatString = "{0}/v1/{1}/{2}/helper/redirect/{3}?license={4}";


        public static string BuildRedirectUrl(string redirectPath, int serverAppLicenseId)
        {
            // For example, "ab" becomes Base64 "YWI=", then "YWI%3d".
            string base64String = HttpUtility.UrlEncode(Convert.ToBase64String(Encoding.UTF8.GetBytes(redirectPath)));
               
            return string.Format(RedirectUrlFormatString, "https://api.vendor.example/live/app-manager", AppConstants.ProductTag, AppConstants.PlatformName, base64String, serverAppLicenseId);
        }
    }
}
