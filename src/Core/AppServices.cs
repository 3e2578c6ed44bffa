/*
 * Static helpers shared by the add-in: the per-user data folder and the marker files kept in it,
 * text-to-parameter conversion and unit helpers, the error log writer, an ICommand for WPF
 * bindings and a list copy through JSON. DataFolder only builds a path, so each helper here that
 * writes into it creates the folder first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows.Input;
using Autodesk.Revit.DB;

namespace AppServices
{
    public static class AssemblyHelper
    {
        /// <summary>
        /// DoNotVerify returns the path even when the folder does not exist yet.
        /// </summary>
        public static string DataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), UiText.ProductName());

        // the add-in id that the manifest gives, kept in the assembly's Guid attribute
        public static string GetAddinId(Assembly assembly)
        {
            // Null when the assembly has no Guid attribute.
            return assembly.GetCustomAttribute<GuidAttribute>()?.Value;
        }

        public static bool IsVerified(string key)
        {
            // The file's presence is the whole flag; what SetVerified writes into it is not read
            // here.
            return File.Exists(Path.Combine(DataFolder, key));
        }

        public static void SetVerified(string key)
        {
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(Path.Combine(DataFolder, key), DateTime.Now.ToString("o"));
        }

        public static bool HasUnitType(Parameter parameter)
        {
            try
            {
                // A parameter whose GetUnitTypeId throws Revit's InvalidOperationException counts
                // as having no unit.
                return parameter.GetUnitTypeId() != null;
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                return false;
            }
        }

        // sets a parameter from text as FormatParameterValue writes it: numbers with a unit are in that unit
        public static bool SetFromString(Parameter parameter, string text)
        {
            if (text == null) return false;
            // Each branch parses before it sets, so text that fails to parse returns false and
            // leaves the parameter untouched.
            switch (parameter.StorageType)
            {
                case StorageType.String:
                    return parameter.Set(text);
                case StorageType.Integer:
                    return int.TryParse(text, out int intValue) && parameter.Set(intValue);
                case StorageType.Double:
                    if (!double.TryParse(text, out double doubleValue)) return false;
                    // The text is parsed in the current culture and taken in the parameter's own
                    // unit, then converted: '300' on a length in millimetres becomes 300 / 304.8 ≈
                    // 0.984 feet before Set.
                    if (HasUnitType(parameter)) doubleValue = UnitUtils.ConvertToInternalUnits(doubleValue, parameter.GetUnitTypeId());
                    return parameter.Set(doubleValue);
                case StorageType.ElementId:
                    return long.TryParse(text, out long idValue) && parameter.Set(new ElementId(idValue));
                // Other storage types, such as None, are never set.
                default:
                    return false;
            }
        }

        public static string FormatCategory(string categoryName)
        {
            return categoryName ?? string.Empty;
        }

        public static double MillimetersToFeet(double millimeters)
        {
            // Feet are Revit's internal length unit, so 304.8 gives 1.0.
            return UnitUtils.ConvertToInternalUnits(millimeters, UnitTypeId.Millimeters);
        }

        // the linked model's title, which FindDocumentByTitle finds again among the open documents
        public static string GetLinkName(RevitLinkInstance linkInstance)
        {
            return linkInstance.GetLinkDocument().Title;
        }
    }

    public static class ErrorReporter
    {
        // appends the logged entries to the log file in the data folder
        public static void Flush(List<string> log)
        {
            // An empty log creates neither the folder nor the file.
            if (log.Count == 0) return;
            Directory.CreateDirectory(AssemblyHelper.DataFolder);
            File.AppendAllLines(Path.Combine(AssemblyHelper.DataFolder, "errors.log"), log);
            // Clearing after the write stops the next flush from repeating these entries.
            log.Clear();
        }
    }

    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Subscribers are handed to CommandManager.RequerySuggested, so WPF asks CanExecute again
        /// on its own input events; this class never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { CommandManager.RequerySuggested += value; } remove { CommandManager.RequerySuggested -= value; } }

        /// <summary>
        /// Without a canExecute function the command is always enabled.
        /// </summary>
        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);

        public void Execute(object parameter) => execute(parameter);
    }

    public static class ListCopier
    {
        public static List<T> DeepCopy<T>(List<T> list)
        {
            // The JSON round trip gives new element objects as well as a new list, but carries
            // over only what System.Text.Json serializes, which is public properties by default.
            return JsonSerializer.Deserialize<List<T>>(JsonSerializer.Serialize(list));
        }
    }
}
