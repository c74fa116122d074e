/*
 * Supplies the fixed domain and base-name values for a per-user WCF address, plus a factory that
 * fills in the user, service name and caller's suffix.
 */
using System;
using Common.Core.Logging;
using Common.Core.WCFHelpers;
using Common.WinInterop.Cryptography;

namespace App.Configuration
{
    public class SingleInstanceWcfUri : WCFUriBase
    {
        /// <summary>
        /// Computed once when the type initializes, from the current Windows user name; the setter
        /// lets callers replace it before Create reads it.
        /// </summary>
        private static string appUserName = HashesEvaluator.GetMD5HashString(Environment.UserName);
        public static string AppUserName{get {return appUserName;}set {appUserName = value; }}

        public override string Domain
        {
            get { return "Dratedex"; }
            set { throw new NotImplementedException(); }
        }

        public override string BaseUriStaticPart
        {
            get { return "MemOptimizerPro"; }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Reads AppUserName at each call, so a changed value affects only instances created
        /// afterwards.
        /// </summary>
        public static SingleInstanceWcfUri Create(string suffix)
        {
            return new SingleInstanceWcfUri
            {
                UserName = AppUserName,
                ServiceAddr = "MemOptimizerProSingleInstanceService",
                Suffix = suffix
            };
        }
    }
}
