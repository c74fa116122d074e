/*
 * Plain data holder for a license's type, expiry date and expiry version; LicenseService fills it
 * from the server's XML reply.
 */
using System;
using Common.Enums;

namespace Common.Core
{
    public class LicenseInfo
    {
        public LicenseType LicenseType { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public string ExpirationVersion { get; set; }
    }
}
