/*
 * Holds the run options as bindable flags plus two text values, and each setter raises a change
 * notification so a bound view updates. The constructor gives every option a starting value.
 * Nothing here reads or validates the values.
 */
using System.Reflection;
using System.Xml.Serialization;

namespace RvRoomLink.ViewModels
{
    [Obfuscation(Exclude = true)]
    public class OptionViewModel : ObservableBase
    {
        /// <summary>
        /// Backing fields are written only through their properties in this class, so every change
        /// is announced.
        /// </summary>
        private bool _useSelection;
        public bool UseSelection
        {
            get { return _useSelection; }
            // These setters notify on every assignment, even when the value is unchanged, unlike
            // the equality check in the bridge collection setters.
            set
            {
                _useSelection = value;
                OnPropertyChanged(nameof(UseSelection));
            }
        }
        private bool _useCats;
        public bool UseCats
        {
            get { return _useCats; }
            set
            {
                _useCats = value;
                OnPropertyChanged(nameof(UseCats));
            }
        }
        private bool _overwriteVals;
        public bool OverwriteVals
        {
            get { return _overwriteVals; }
            set
            {
                _overwriteVals = value;
                OnPropertyChanged(nameof(OverwriteVals));
            }
        }

        private bool _includeMainDoc;
        public bool IncludeMainDoc
        {
            get { return _includeMainDoc; }
            set
            {
                _includeMainDoc = value;
                OnPropertyChanged(nameof(IncludeMainDoc));
            }
        }

        private bool _needPreviousPhases;
        public bool NeedPreviousPhases
        {
            get { return _needPreviousPhases; }
            set
            {
                _needPreviousPhases = value;
                OnPropertyChanged(nameof(NeedPreviousPhases));
            }
        }

        private bool _usePointOnLevel;
        public bool UsePointOnLevel
        {
            get { return _usePointOnLevel; }
            set
            {
                _usePointOnLevel = value;
                OnPropertyChanged(nameof(UsePointOnLevel));
            }
        }

        /// <summary>
        /// UseGuessPoints starts on, and the text tolerance below gets its own separate starting
        /// value; the two are set independently.
        /// </summary>
        private bool _useGuessPoints;
        public bool UseGuessPoints
        {
            get { return _useGuessPoints; }
            set
            {
                _useGuessPoints = value;
                OnPropertyChanged(nameof(UseGuessPoints));
            }
        }
        /// <summary>
        /// No parsing or range check is done here, so any string, including an empty one or null,
        /// is stored as given.
        /// </summary>
        private string _guessTolerance;
        public string GuessTolerance
        {
            get { return _guessTolerance; }
            set
            {
                _guessTolerance = value;
                OnPropertyChanged(nameof(GuessTolerance));
            }
        }

        /// <summary>
        /// The six nudge flags are independent of one another, and all six start true.
        /// </summary>
        private bool _nudgeUp;
        public bool NudgeUp
        {
            get { return _nudgeUp; }
            set
            {
                _nudgeUp = value;
                OnPropertyChanged(nameof(NudgeUp));
            }
        }
        private bool _nudgeDown;
        public bool NudgeDown
        {
            get { return _nudgeDown; }
            set
            {
                _nudgeDown = value;
                OnPropertyChanged(nameof(NudgeDown));
            }
        }
        private bool _nudgeLeft;
        public bool NudgeLeft
        {
            get { return _nudgeLeft; }
            set
            {
                _nudgeLeft = value;
                OnPropertyChanged(nameof(NudgeLeft));
            }
        }
        private bool _nudgeRight;
        public bool NudgeRight
        {
            get { return _nudgeRight; }
            set
            {
                _nudgeRight = value;
                OnPropertyChanged(nameof(NudgeRight));
            }
        }
        private bool _nudgeFront;
        public bool NudgeFront
        {
            get { return _nudgeFront; }
            set
            {
                _nudgeFront = value;
                OnPropertyChanged(nameof(NudgeFront));
            }
        }
        private bool _nudgeBack;
        public bool NudgeBack
        {
            get { return _nudgeBack; }
            set
            {
                _nudgeBack = value;
                OnPropertyChanged(nameof(NudgeBack));
            }
        }

        /// <summary>
        /// The from-room and to-room flags and their fallback flags are separate settings. By
        /// default the from-room flag is on, the to-room flag is off, and both fallback flags are
        /// on.
        /// </summary>
        private bool _useFromRoom;
        public bool UseFromRoom
        {
            get { return _useFromRoom; }
            set
            {
                _useFromRoom = value;
                OnPropertyChanged(nameof(UseFromRoom));
            }
        }
        private bool _useToRoom;
        public bool UseToRoom
        {
            get { return _useToRoom; }
            set
            {
                _useToRoom = value;
                OnPropertyChanged(nameof(UseToRoom));
            }
        }
        private bool _useFromRoomAsFallBack;
        public bool UseFromRoomAsFallBack
        {
            get { return _useFromRoomAsFallBack; }
            set
            {
                _useFromRoomAsFallBack = value;
                OnPropertyChanged(nameof(UseFromRoomAsFallBack));
            }
        }
        private bool _useToRoomAsFallBack;
        public bool UseToRoomAsFallBack
        {
            get { return _useToRoomAsFallBack; }
            set
            {
                _useToRoomAsFallBack = value;
                OnPropertyChanged(nameof(UseToRoomAsFallBack));
            }
        }

        /// <summary>
        /// Like the tolerance, this is stored as text without checks.
        /// </summary>
        private string _defaultVal;
        public string DefaultVal
        {
            get { return _defaultVal; }
            set
            {
                _defaultVal = value;
                OnPropertyChanged(nameof(DefaultVal));
            }
        }

        public OptionViewModel()
        {
            // Chained assignments run right to left, each through its setter, so every one of
            // these raises its own change notification.
            this.UseCats = this.UsePointOnLevel = this.UseFromRoom = this.UseGuessPoints = this.IncludeMainDoc = this.OverwriteVals = true;
            // Selection, to-room and previous-phase flags start off; every other flag starts on.
            this.UseSelection = this.UseToRoom = this.NeedPreviousPhases = false;
            // Read from WpfData once at construction; later changes there do not reach these
            // properties.
            this.GuessTolerance = WpfData.GuessTolerance;
            this.DefaultVal = WpfData.DefaultVal;
            this.NudgeUp = this.NudgeDown = this.NudgeFront = this.NudgeBack = this.NudgeLeft = this.NudgeRight = this.UseToRoomAsFallBack = this.UseFromRoomAsFallBack = true;
        }
    }
}
