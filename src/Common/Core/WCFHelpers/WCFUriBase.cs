/*
 * Builds a local named-pipe address from five parts that subclasses and callers fill in. Uri joins
 * them with slashes each time it is read, and a null part leaves an empty segment.
 */
using System;

namespace Common.Core.WCFHelpers
{
    public abstract class WCFUriBase
    {
        public abstract string Domain { get; set; }

        public abstract string BaseUriStaticPart { get; set; }

        public string UserName { get; set; }

        public string ServiceAddr { get; set; }

        public string Suffix { get; set; }

        public Uri Uri
        {
            get
            {
                return new Uri(string.Format("net.pipe://localhost/{0}/{1}/{2}/{3}/{4}", this.Domain, this.BaseUriStaticPart, this.UserName, this.ServiceAddr, this.Suffix));
            }
        }
    }
}
