/*
 * Registers a Revit add-in that builds one ribbon panel with three buttons, each bound by class
 * name to an external command, and shares state between commands and windows through static fields
 * on App. OnStartup creates the shared add-in context and loads its settings. Each command stores
 * the current application and document on that context, checks the host version and license, and
 * opens one of three windows. Before a window opens, RefreshDocData selects or creates the cached
 * DocData for the active document and refreshes only the models that window uses. Closing a
 * document drops its cache entry, and string requests passed to ExternalRequestHandler are routed
 * to one of three update routines.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using AddinCore;
using RevitHelpers;
using RequestHandlers;
using AppServices;
using RvUtils;
using RvUtils.Components;
using RvRoomLink.DataModels;
using DataFactory;
using RevitLinkModels;


namespace RvRoomLink
{
    /// <summary>
    /// Add-in entry point that Revit loads at startup; its static members are the shared state read
    /// by the commands and windows below.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    internal class App : IExternalApplication
    {
        /// <summary>
        /// The DocData chosen by the latest RefreshDocData. It is the same instance held in
        /// DocCache under that document's key, so a change made through either one shows in both.
        /// </summary>
        public static DocData CurrentDoc;

        /// <summary>
        /// Built once in OnStartup. Every command run overwrites its UiApp, Application,
        /// ActiveDocument and UiDocument, so it always describes the document of the most recent
        /// command.
        /// </summary>
        public static AddinCore.AddinContext Context;

        /// <summary>
        /// Created in OnStartup and shared by all windows that issue string requests.
        /// </summary>
        public static RequestHandlers.ExternalRequestHandler ExternalRequests;
        /// <summary>
        /// True only while RefreshDocData is running between its first and last statements.
        /// </summary>
        public static bool IsRefreshing = false;

        /// <summary>
        /// Any exception reports itself and returns Failed. Buttons already added before the
        /// failure stay on the panel, and the later ones are not added.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            try
            {
                string assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                string assemblyName = Path.GetFileNameWithoutExtension(assemblyPath);
                string addinId = AppServices.AssemblyHelper.GetAddinId(System.Reflection.Assembly.GetExecutingAssembly());
                Version ver = Assembly.GetExecutingAssembly().GetName().Version;
                string productName = UiText.ProductName();
                string companyName = UiText.CompanyName();
                string productHelpUrl = UiText.HelpUrl();
                // The add-in id, assembly name, version and product texts are all gathered first,
                // because the context is constructed from them in one call.
                Context = new AddinCore.AddinContext(addinId, assemblyName, ver, productName, companyName, productHelpUrl);
                Context.UiControlledApp = application;
                Context.ControlledApp = application.ControlledApplication;
                // Subscribing here ties cache cleanup to Revit's document lifetime, so DocCache
                // does not keep data for documents that are no longer open.
                Context.ControlledApp.DocumentClosing += OnDocumentClosing;
                Context.Settings = Context.Manager.LoadSettings();
                Context.Manager.Initialize();

                ExternalRequests = new ExternalRequestHandler();

                RibbonPanel ribbonPanel = Context.Manager.CreateRibbonPanel(application, UiText.PanelName());

                // The Uri constructor accepts only absolute URIs. A relative string throws here,
                // and startup returns Failed after the panel exists but before any button is
                // added.
                Uri logoSource = new Uri(UiText.FirstButtonLargeImage());
                Uri imageSource = new Uri(UiText.FirstButtonImage());
                Uri logoSource2 = new Uri(UiText.SecondButtonLargeImage());
                Uri imageSource2 = new Uri(UiText.SecondButtonImage());
                Uri logoSource3 = new Uri(UiText.ThirdButtonLargeImage());
                Uri imageSource3 = new Uri(UiText.ThirdButtonImage());

                // A single help object is shared by all three buttons, so each of them points to
                // the same help URL.
                ContextualHelp contextualHelp = new ContextualHelp(ContextualHelpType.Url, UiText.HelpUrl());
                // Revit creates the class named by FirstButtonClass from the assembly at
                // assemblyPath when the button is clicked, so that name must match a command class
                // in this assembly.
                PushButtonData rvuBtn01Data = new PushButtonData(UiText.FirstButtonName(), UiText.FirstButtonText(), assemblyPath, UiText.FirstButtonClass());
                PushButton rvuBtn01 = ribbonPanel.AddItem(rvuBtn01Data) as PushButton;
                rvuBtn01.ToolTip = UiText.FirstButtonToolTip();
                rvuBtn01.LargeImage = new BitmapImage(logoSource);
                rvuBtn01.Image = new BitmapImage(imageSource);
                rvuBtn01.SetContextualHelp(contextualHelp);

                PushButtonData rvuBtn02Data = new PushButtonData(UiText.SecondButtonName(), UiText.SecondButtonText(), assemblyPath, UiText.SecondButtonClass());
                PushButton rvuBtn02 = ribbonPanel.AddItem(rvuBtn02Data) as PushButton;
                rvuBtn02.ToolTip = UiText.SecondButtonToolTip();
                rvuBtn02.LargeImage = new BitmapImage(logoSource2);
                rvuBtn02.Image = new BitmapImage(imageSource2);
                rvuBtn02.SetContextualHelp(contextualHelp);

                PushButtonData rvuBtn03Data = new PushButtonData(UiText.ThirdButtonName(), UiText.ThirdButtonText(), assemblyPath, UiText.ThirdButtonClass());
                PushButton rvuBtn03 = ribbonPanel.AddItem(rvuBtn03Data) as PushButton;
                rvuBtn03.ToolTip = UiText.ThirdButtonToolTip();
                rvuBtn03.LargeImage = new BitmapImage(logoSource3);
                rvuBtn03.Image = new BitmapImage(imageSource3);
                rvuBtn03.SetContextualHelp(contextualHelp);

                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                ex.ReportException();
                return Result.Failed;
            }
        }

        /// <summary>
        /// Uses the same DocKey as RefreshDocData, so the entry removed is the one created for this
        /// document. If no entry exists, nothing happens.
        /// </summary>
        private void OnDocumentClosing(object sender, DocumentClosingEventArgs args)
        {
            string docPath = DocKey(args.Document);
            if (App.DocCache.ContainsKey(docPath))
            {
                App.DocCache.Remove(docPath);
            }
        }

        // a saved document's path; a new, never-saved one has none, so its title
        public static string DocKey(Document document) => string.IsNullOrEmpty(document.PathName) ? document.Title : document.PathName;

        // the id that the link lists give the host model
        public static int HostLinkId = -3;
        /// <summary>
        /// Keyed by DocKey. An entry is added the first time a window opens for a document and
        /// removed when that document closes.
        /// </summary>
        public static Dictionary<string, DocData> DocCache = new Dictionary<string, DocData>();
        /// <summary>
        /// These display names are read from UiText once, when the class is first initialized.
        /// </summary>
        public static string AllCategoriesName = UiText.AllCategories();
        public static string CurrentSelectionName = UiText.CurrentSelection();


        /// <summary>
        /// Four StorageType values are listed here, and StorageType.None is not one of them.
        /// </summary>
        public static List<StorageType> AllowedStorageTypes = new List<StorageType>() { StorageType.Double, StorageType.Integer, StorageType.String, StorageType.ElementId };

        /// <summary>
        /// Shuts down the context manager. As in startup, an exception reports itself and returns
        /// Failed.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            try
            {
                Context.Manager.Shutdown();
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                ex.ReportException();
                return Result.Failed;
            }
        }

        /// <summary>
        /// Each of the three Open methods refreshes the data for its own mode first, so the window
        /// it shows starts with current values from CurrentDoc.
        /// </summary>
        public static void OpenLinkWindow()
        {
            RefreshDocData(ModeKind.First);
            Context.ShowWindow(new Ui(), false);
        }

        public static void OpenContainedElementsWindow()
        {
            RefreshDocData(ModeKind.Second);
            Context.ShowWindow(new ContainedElementsWindow(), false);
        }

        public static void OpenExpandingContainersWindow()
        {
            RefreshDocData(ModeKind.Third);
            Context.ShowWindow(new RoomLinkWindow(), false);
        }

        /// <summary>
        /// Example: the first call for C:\a.rvt misses the cache, reads the category items and
        /// stores a new DocData. A later call for the same path reuses that DocData, so the
        /// category items are read only once until the document is closed.
        /// </summary>
        private static void RefreshDocData(ModeKind mode)
        {
            IsRefreshing = true;

            string docKey = DocKey(Context.ActiveDocument);

            if (!DocCache.ContainsKey(docKey))
            {
                var catItems = RoomLinkExtensions.GetCategoryItems(Context.ActiveDocument);
                CurrentDoc = new DocData(catItems);
                DocCache[docKey] = CurrentDoc;
            }
            else
            {
                CurrentDoc = DocCache[docKey];
            }

            // The first mode refreshes LinkModel and ParamModel without a null check. The other
            // two modes skip any view model that is still null.
            if (mode == ModeKind.First)
            {
                CurrentDoc.LinkModel.RefreshLinks();
                CurrentDoc.ParamModel.RefreshParams();
            }
            else if (mode == ModeKind.Second)
            {
                if (CurrentDoc.LinkedElementsViewModel != null)
                {
                    CurrentDoc.LinkedElementsViewModel.RefreshLinks();
                }

                if (CurrentDoc.ContainerParamViewModel != null)
                {
                    CurrentDoc.ContainerParamViewModel.RefreshContainers();
                }
            }
            else if (mode == ModeKind.Third)
            {
                if (CurrentDoc.BoundingElementsViewModel != null)
                {
                    CurrentDoc.BoundingElementsViewModel.RefreshLinks();
                }

                if (CurrentDoc.ExpandingContainerViewModel != null)
                {
                    CurrentDoc.ExpandingContainerViewModel.RefreshExpandingContainers();
                }
            }

            IsRefreshing = false;
        }
    }
}

namespace RequestHandlers
{
  using RevitHelpers;
  using DataFactory;
  using RvRoomLink;
  using Autodesk.Revit.UI;
  using Autodesk.Revit.DB;

  /// <summary>
  /// Compares the request against three LabelSettings strings and runs the matching update on the
  /// given UIApplication. An unmatched string does nothing, and exceptions are reported rather than
  /// rethrown.
  /// </summary>
  public class ExternalRequestHandler : RequestHandlerBase<string>
  {
      public override void Handle(UIApplication uiApp, string request)
      {
          try
          {
              if (request == LabelSettings.RoomDataRequest)
              {
                  uiApp.RunParameterBridgeUpdate();
              }
              else if (request == LabelSettings.ContainedElementsRequest)
              {
                  uiApp.RunContainerParameterUpdate();
              }
              else if (request == LabelSettings.ExtendContainersRequest)
              {
                  uiApp.RunExpandingContainerUpdate();
              }
          }
          catch (Exception ex)
          {
              ex.ReportException();
          }
      }
  }

  public class ActiveDocumentHandler : RequestHandlerBase<Ui>
  {
      public override void Handle(UIApplication uiApp, Ui window)
      {
          UIDocument uidoc = uiApp.ActiveUIDocument;
          Document doc = uidoc.Document;
          Autodesk.Revit.ApplicationServices.Application app = doc.Application;
      }
  }
}

namespace RvRoomLink
{
  /// <summary>
  /// With Manual transaction mode Revit does not open a transaction around the command. This
  /// command only prepares the context and opens the link window.
  /// </summary>
  [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
  [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
  public class EntryCommand : IExternalCommand
  {
    public virtual Result Execute(
      ExternalCommandData commandData,
      ref string message,
      Autodesk.Revit.DB.ElementSet elements)
    {
      try
      {
        UIApplication uiapp = commandData.Application;
        // The context's application and document fields are overwritten here, before any check, so
        // RefreshDocData and the windows read this run's document.
        App.Context.UiApp = uiapp;
        App.Context.Application = uiapp.Application;
        App.Context.ActiveDocument = uiapp.ActiveUIDocument.Document;
        App.Context.UiDocument = new UIDocument(App.Context.ActiveDocument);

        // The context's version must equal the host's trimmed version number. On a mismatch the
        // user sees a dialog and the command returns Failed without opening a window.
        if (App.Context.VersionNumber != App.Context.Application.VersionNumber.Trim())
        {
          TaskDialog.Show(UiText.VersionMismatchTitle(), UiText.VersionMismatchMessage());
          return Result.Failed;
        }

        // The license is checked only while the stored status is neither passing value. Once it
        // passes, later runs skip the check.
        if (App.Context.LicenseStatus != LicCheckResult.PassedGlobalAnyType && App.Context.LicenseStatus != LicCheckResult.PassedIndividualDateValidYear)
        {
          App.Context.CheckLicense();
        }

        // If the status is still not a passing value after the check, no window opens, yet the
        // command still returns Succeeded.
        if (App.Context.LicenseStatus == LicCheckResult.PassedGlobalAnyType ||
           App.Context.LicenseStatus == LicCheckResult.PassedIndividualDateValidYear)
        {
          App.OpenLinkWindow();
        }
        return Result.Succeeded;
      }
      catch (Exception ex)
      {
        ex.ReportException();
        return Result.Failed;
      }
    }
  }


  /// <summary>
  /// Follows the same steps as EntryCommand, but opens the expanding-containers window in the third
  /// mode.
  /// </summary>
  [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
  [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
  public class ExtendContainersToBounds : IExternalCommand
  {
    public virtual Result Execute(
      ExternalCommandData commandData,
      ref string message,
      Autodesk.Revit.DB.ElementSet elements)
    {
      try
      {
        UIApplication uiapp = commandData.Application;
        App.Context.UiApp = uiapp;
        App.Context.Application = uiapp.Application;
        App.Context.ActiveDocument = uiapp.ActiveUIDocument.Document;
        App.Context.UiDocument = new UIDocument(App.Context.ActiveDocument);

        if (App.Context.VersionNumber != App.Context.Application.VersionNumber.Trim())
        {
          TaskDialog.Show(UiText.VersionMismatchTitle(), UiText.VersionMismatchMessage());
          return Result.Failed;
        }

        if (App.Context.LicenseStatus != LicCheckResult.PassedGlobalAnyType && App.Context.LicenseStatus != LicCheckResult.PassedIndividualDateValidYear)
        {
          App.Context.CheckLicense();
        }

        if (App.Context.LicenseStatus == LicCheckResult.PassedGlobalAnyType ||
           App.Context.LicenseStatus == LicCheckResult.PassedIndividualDateValidYear)
        {
          App.OpenExpandingContainersWindow();
        }
        return Result.Succeeded;
      }
      catch (Exception ex)
      {
        ex.ReportException();
        return Result.Failed;
      }
    }
  }

  /// <summary>
  /// Follows the same steps as EntryCommand, but opens the contained-elements window in the second
  /// mode.
  /// </summary>
  [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
  [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
  public class GetContainedElementData : IExternalCommand
  {
    public virtual Result Execute(
      ExternalCommandData commandData,
      ref string message,
      Autodesk.Revit.DB.ElementSet elements)
    {
      try
      {
        UIApplication uiapp = commandData.Application;
        App.Context.UiApp = uiapp;
        App.Context.Application = uiapp.Application;
        App.Context.ActiveDocument = uiapp.ActiveUIDocument.Document;
        App.Context.UiDocument = new UIDocument(App.Context.ActiveDocument);

        if (App.Context.VersionNumber != App.Context.Application.VersionNumber.Trim())
        {
          TaskDialog.Show(UiText.VersionMismatchTitle(), UiText.VersionMismatchMessage());
          return Result.Failed;
        }

        if (App.Context.LicenseStatus != LicCheckResult.PassedGlobalAnyType && App.Context.LicenseStatus != LicCheckResult.PassedIndividualDateValidYear)
        {
          App.Context.CheckLicense();
        }

        if (App.Context.LicenseStatus == LicCheckResult.PassedGlobalAnyType ||
           App.Context.LicenseStatus == LicCheckResult.PassedIndividualDateValidYear)
        {
          App.OpenContainedElementsWindow();
        }
        return Result.Succeeded;
      }
      catch (Exception ex)
      {
        ex.ReportException();
        return Result.Failed;
      }
    }
  }
}
