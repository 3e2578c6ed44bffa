// Stand-in for the maker's licence server client, which cannot be had here: it always refuses.
using System;
using AddinCore;

namespace AddinServices
{
    public class LicenseServerClient
    {
        public LicCheckResult Check(string addinId, string productName, Version version)
        {
            return LicCheckResult.Refused;
        }
    }
}
