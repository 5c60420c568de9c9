/*
 * Builds a help-redirect address by appending the given article id and a fixed version value as
 * query parameters to a constant base address.
 */
namespace Utilities
{
    public class QBUrlBundle
    {
        private const string BASE_URL = "http://help-download.example/help/UrlRedirect.html";
        private const string QB_VERSION = "28";

        public static string GetHelpUrl(string articleId)
        {
            try
            {
                return BASE_URL + "?QBURL_ID=" + articleId + "&QB_VERSION=" + QB_VERSION;
            }
            catch (System.Exception)
            {
                return BASE_URL;
            }
        }
    }
}
