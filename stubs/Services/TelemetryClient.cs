// Stand-in for the maker's telemetry service: it records exceptions in the add-in's local log instead of sending them.
using System;
using System.Collections.Generic;

namespace AddinServices
{
    public class TelemetryClient
    {
        private readonly List<string> log;

        public TelemetryClient(List<string> log)
        {
            this.log = log;
        }

        public void TrackException(Exception exception, string version, bool isFatal)
        {
            log.Add($"{DateTime.Now:o} {(isFatal ? "fatal" : "error")} {version}: {exception}");
        }
    }
}
