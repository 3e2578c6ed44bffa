/*
 * Carries a row's edit settings to and from the edit dialog as plain settable properties. None of
 * them raise change notifications, so a binding reads each value once and misses later changes
 * made in code.
 */
using System.Collections.ObjectModel;
using System.Windows;
using RvRoomLink.DataModels;

namespace RvRoomLink.ViewModels
{
    /// <summary>
    /// What the edit dialog shows of a row and hands back to it.
    /// </summary>
    public class EditRowViewModel
    {
        public bool UseFilters { get; set; }
        public ObservableCollection<FilterItem> Filters { get; set; }
        public FilterItem SelectedFilter { get; set; }
        public bool RecordElementCount { get; set; }
        public ObservableCollection<SourceParamItem> SourceParams { get; set; }
        public SourceParamItem SelectedElemCountParam { get; set; }
        public bool CombineElementValues { get; set; }
        /// <summary>
        /// Both sections start collapsed until a caller sets them to Visible.
        /// </summary>
        public Visibility ElemCountVisibility { get; set; } = Visibility.Collapsed;
        public Visibility CombineValuesVisibility { get; set; } = Visibility.Collapsed;
    }
}
