/*
 * Keeps the add-in's identity, the running Revit session's objects and a shared log, and ends a
 * session through AddinManager. The constructor gives the manager a back reference and hands the
 * same Log list to the telemetry client, so both hold one list. AddinManager.Shutdown later passes
 * that list to ErrorReporter.Flush, which writes and empties it. License status stays NotChecked
 * until CheckLicense runs, and windows are tracked by id in a private dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using AddinServices;
using AppServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RvUtils.Components;
using RvUtils.DataModels;

namespace AddinCore
{
    public enum LicCheckResult { NotChecked, PassedGlobalAnyType, PassedIndividualDateValidYear, Refused }

    /// <summary>
    /// What the add-in knows of itself and of the running Revit session.
    /// </summary>
    public class AddinContext
    {
        /// <summary>
        /// Static, so one monitor serves every context and every run.
        /// </summary>
        private static ProgressMonitor progressMonitor;
        private readonly Dictionary<Guid, object> openWindows = new Dictionary<Guid, object>();

        public AddinContext(string addinId, string assemblyName, Version version, string productName, string companyName, string helpUrl)
        {
            AddinId = addinId;
            AssemblyName = assemblyName;
            Version = version;
            ProductName = productName;
            CompanyName = companyName;
            HelpUrl = helpUrl;
            Manager = new AddinManager(this);
            // Log is set by its property initializer, which runs before this body, so the client
            // receives the live list and not null.
            TelemetryClient = new TelemetryClient(Log);
        }

        public string AddinId { get; }
        public string AssemblyName { get; }
        public Version Version { get; }
        public string ProductName { get; }
        public string CompanyName { get; }
        public string HelpUrl { get; }
        public string AppName => ProductName;
        /// <summary>
        /// A fixed string, not read from the running Revit application.
        /// </summary>
        public string VersionNumber => "2026";

        public UIControlledApplication UiControlledApp { get; set; }
        public Autodesk.Revit.ApplicationServices.ControlledApplication ControlledApp { get; set; }
        public Dictionary<string, string> Settings { get; set; }
        public AddinManager Manager { get; }
        public UIApplication UiApp { get; set; }
        public Autodesk.Revit.ApplicationServices.Application Application { get; set; }
        public Document ActiveDocument { get; set; }
        public UIDocument UiDocument { get; set; }

        /// <summary>
        /// Only CheckLicense can change this, so code reading it before that call sees NotChecked.
        /// </summary>
        public LicCheckResult LicenseStatus { get; private set; } = LicCheckResult.NotChecked;
        public List<ResultItem> ResultsItems { get; set; } = new List<ResultItem>();
        public List<string> Log { get; } = new List<string>();
        public TelemetryClient TelemetryClient { get; }

        public void CheckLicense()
        {
            LicenseStatus = new LicenseServerClient().Check(AddinId, ProductName, Version);
        }

        public static ProgressMonitor GetProgressMonitor()
        {
            // The ??= creates the monitor on the first call only; later calls return that same
            // instance.
            return progressMonitor ??= new ProgressMonitor();
        }

        public void ShowWindow(Window window, bool modal)
        {
            // ShowDialog blocks until the window closes; Show returns at once and leaves the
            // window open beside Revit.
            if (modal) window.ShowDialog();
            else window.Show();
        }

        public void RegisterWindow(Window window, Guid windowId)
        {
            // The indexer replaces a window already stored under this id, where Add would throw.
            openWindows[windowId] = window;
        }

        public void UnregisterWindow(Window window, Guid windowId)
        {
            // Removing an id that is not stored returns false and does not throw.
            openWindows.Remove(windowId);
        }
    }

    /// <summary>
    /// Loads the settings, prepares the add-in's data folder, makes the ribbon panel and ends the session.
    /// </summary>
    public class AddinManager
    {
        private readonly AddinContext context;

        public AddinManager(AddinContext context)
        {
            this.context = context;
        }

        // key=value lines of settings.ini in the data folder, when there is one
        public Dictionary<string, string> LoadSettings()
        {
            var settings = new Dictionary<string, string>();
            string file = Path.Combine(AssemblyHelper.DataFolder, "settings.ini");
            if (!File.Exists(file)) return settings;
            foreach (string line in File.ReadAllLines(file))
            {
                // Splitting at the first '=' keeps later '=' signs in the value, and split > 0
                // skips lines with no '=' or a leading one; a repeated key keeps its last value.
                // Example: 'Units = mm=2' gives key 'Units' and value 'mm=2'.
                int split = line.IndexOf('=');
                if (split > 0) settings[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
            }
            return settings;
        }

        public void Initialize()
        {
            // CreateDirectory leaves an existing folder as it is, so repeated calls change
            // nothing.
            Directory.CreateDirectory(AssemblyHelper.DataFolder);
        }

        public RibbonPanel CreateRibbonPanel(UIControlledApplication application, string panelName)
        {
            return application.CreateRibbonPanel(panelName);
        }

        public void Shutdown()
        {
            // Writes and empties the same list the telemetry client was given.
            ErrorReporter.Flush(context.Log);
        }
    }
}
