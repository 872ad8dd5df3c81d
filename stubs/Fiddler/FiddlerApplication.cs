// Stand-in for the Fiddler proxy engine (written from its callers in this project): application events and small utilities.
using System;
using System.Diagnostics;

namespace Fiddler
{
    public delegate void SessionStateHandler(Session oSession);

    public static class FiddlerApplication
    {
        public static Proxy oProxy;
        public static event SessionStateHandler BeforeRequest;
        public static event SessionStateHandler BeforeResponse;

        /// <summary>
        /// This stub only writes to standard error, while Fiddler shows the message to the user.
        /// </summary>
        public static void DoNotifyUser(string sMessage, string sTitle)
        {
            Console.Error.WriteLine(sTitle + ": " + sMessage);
        }

        internal static void RaiseBeforeRequest(Session oSession)
        {
            BeforeRequest?.Invoke(oSession);
        }

        internal static void RaiseBeforeResponse(Session oSession)
        {
            BeforeResponse?.Invoke(oSession);
        }
    }

    public static class Utilities
    {
        public static string TrimAfter(string sString, char chDelim)
        {
            if (sString == null) return string.Empty;
            int i = sString.IndexOf(chDelim);
            return i < 0 ? sString : sString.Substring(0, i);
        }

        public static void LaunchHyperlink(string sURL)
        {
            try
            {
                Process.Start(sURL);
            }
            catch (Exception eX)
            {
                FiddlerApplication.DoNotifyUser(eX.Message, "无法打开链接 " + sURL);
            }
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class CodeDescriptionAttribute : Attribute
    {
        public CodeDescriptionAttribute(string sDescription)
        {
            Description = sDescription;
        }

        public string Description { get; }
    }
}
