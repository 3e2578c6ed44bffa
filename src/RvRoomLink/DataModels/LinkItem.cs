/*
 * Serializable record for one Revit document offered as a link choice: its numeric id, name,
 * active-document flag and own phases.
 */
using System;
using System.Collections.ObjectModel;


namespace RvRoomLink.DataModels
{
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class LinkItem
    {
        public int IdInt { get; set; }
        public String Name { get; set; }
        public bool IsActiveDoc { get; set; }
        
        public ObservableCollection<PhaseItem> Phases { get; set; }
    }
}
