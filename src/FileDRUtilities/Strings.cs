/*
 * Holds the fixed user-facing messages for company-file upload outcomes and hands them out by
 * string id. Each instance fills its own dictionary in the constructor, mapping upper-case ids
 * such as "NO_INTERNET" to the private constants. GetString then looks messages up in that
 * dictionary. The four SLOW_INTERNET entries are a heading followed by three numbered suggestions
 * that belong together.
 */
using System;
using System.Collections.Generic;


namespace Utilities
{
    /// <summary>
    /// Strings to be used in the UI
    /// </summary>
    public class Strings
    {
        private const string nointernet = "We couldn’t find an Internet connection. Please make sure you’re connected to the Internet and try again";


        /// <summary>
        /// Heading for the slow-connection message; the three constants below are the numbered
        /// suggestions that follow it.
        /// </summary>
        private const string slowInternet = "Sorry, this is taking longer than expected. To speed things up, you can:";


        private const string slowInternet2 = "1. Temporarily stop using the Internet for other activities.";


        private const string slowInternet3 = "2. Check your Internet or wireless connection.";


        private const string slowInternet4 = "3. Upload your company file later";

        private const string filetoosmall = "The file you're uploading is too small to be a company file. Please select the right file and try again.";
        /// <summary>
        /// Ends in a colon and a space, so an error message can be appended directly after it.
        /// </summary>
        private const string needhelp = "Please call customer support and provide this error message: ";
        private const string needhelplink = "You can find the phone number at https://support.example/Support/ContactUsPhoneList.aspx";
        private const string filetoobig = "Sorry, your company file is too large to upload.";
        private const string serverdown = "Sorry, the server isn’t responding right now. Please try uploading your company file later.";
        private const string firewallblock = "The file upload was blocked by your firewall or antivirus. This may be the firewall included with Windows, or from another program. Try the upload again after you configure your firewall with an exception for DBRepairTool.exe";
        private const string noentitlement = "Sorry, we can’t check the status of your service plan right now. Please try again later.";
        private const string adrerror = "Unable to recover your company file using ADR. You can upload your company file to Intuit data services who will try to fix the problem";
        private const string defaultinfo = "File Diagnostic Tool was unable to complete the operation. Please try again later.";
        private const string fileinuse = "The company file chosen seems to be open in QuickBooks. Please close QuickBooks and try again. ";

        /// <summary>
        /// Keys are the ids passed to GetString and values are the constants above; each instance
        /// owns its own dictionary.
        /// </summary>
        private Dictionary<string, string> uploadStatusMsgs = new Dictionary<string, string>();
        //Added within constructor to make it multi-thread safe
        public Strings()
        {
            InitiazeStrings();
        }

        /// <summary>
        /// Fills the Dictionary with all required strings
        /// </summary>
        public void InitiazeStrings()
        {
            // Uses Add, so calling this public method again on the same instance throws
            // ArgumentException at the first duplicate id, because the constructor has already
            // called it once.
            uploadStatusMsgs.Add("ADR_ERROR", adrerror);
            uploadStatusMsgs.Add("DEFAULT_INFO", defaultinfo);
            uploadStatusMsgs.Add("FILE_IN_USE", fileinuse);
            uploadStatusMsgs.Add("FILE_TOO_BIG", filetoobig);
            uploadStatusMsgs.Add("FILE_TOO_SMALL", filetoosmall);
            uploadStatusMsgs.Add("FIREWALL_BLOCK", firewallblock);
            uploadStatusMsgs.Add("NEED_HELP", needhelp);
            uploadStatusMsgs.Add("NEED_HELP_LINK", needhelplink);
            uploadStatusMsgs.Add("NO_ENTITLEMENT", noentitlement);
            uploadStatusMsgs.Add("NO_INTERNET", nointernet);
            uploadStatusMsgs.Add("SERVER_DOWN", serverdown);
            uploadStatusMsgs.Add("SLOW_INTERNET", slowInternet);
            uploadStatusMsgs.Add("SLOW_INTERNET2", slowInternet2);
            uploadStatusMsgs.Add("SLOW_INTERNET3", slowInternet3);
            uploadStatusMsgs.Add("SLOW_INTERNET4", slowInternet4);             
        }

        /// <summary>
        /// Returns the string corresponding to the given id 
        /// </summary>
        /// <param name="id">String id to returned</param>
        /// <returns></returns>
        public string GetString(string id)
        {
            // The indexer throws KeyNotFoundException for an id that was never registered and
            // ArgumentNullException for a null id; no fallback such as DEFAULT_INFO is applied.
            return uploadStatusMsgs[id];
        }
    }
}
