/*
 * Holds the configurable audio alert items: content to deliver (IContent), a threshold rule
 * (ITrigger), telemetry warnings that pair a sensor name with a trigger and content, and switch
 * reports that hold a list of contents. The two PropertyChangedRepeater classes call
 * NotifyPropertyChanged from a setter only when the new value differs from the stored one. Each
 * type offers Copy, which builds a fresh object graph so that editing the copy leaves the source
 * untouched. Members marked JsonIgnore are never saved, so after deserialization they hold the
 * values the constructor sets.
 */
using Newtonsoft.Json;
using PritaRen.Core.Models;
using System.Collections.Generic;

namespace PritaRen.Core.Audio
{
    /// <summary>
    /// Members are numbered 0 to 3 by position. INHIBIT is 0, so it is the ComparableState of a
    /// freshly created ITrigger.
    /// </summary>
    public enum CompareableState
    {
        INHIBIT,
        UNDER,
        OVER,
        EQUAL
    }

    public class IContent
    {
        /// <summary>
        /// This field is not serialized. An IContent read from JSON therefore keeps the twelve
        /// empty entries that the constructor creates, not any saved values.
        /// </summary>
        [JsonIgnore]
        public Dictionary<int, string> dictValueStorage;
        public AlertNotificationType type { get; set; }
        public double Volume { get; set; } = -1;
        public string data { get; set; }
        public IContent()
        {
            type = AlertNotificationType.Voice;
            data = "";
            if (dictValueStorage == null)
            {
                // Seeds keys 1 through 12, each mapped to an empty string, so indexing by those
                // keys works on a new instance. Indexing any other key throws
                // KeyNotFoundException.
                dictValueStorage = new Dictionary<int, string>() { {1, "" }, { 2, "" }, { 3, "" }, { 4, "" }, { 5, "" }, { 6, "" }, { 7, "" }, { 8, "" }, { 9, "" }, { 10, "" }, { 11, "" }, { 12, "" } };
            }
        }

        /// <summary>
        /// The copy keeps type, data, Volume and the dictionary contents.
        /// </summary>
        public IContent Copy()
        {
            // The object initializer runs after the constructor, so the default dictionary is
            // replaced by a copy of this instance's entries. Copy throws NullReferenceException if
            // data is null and ArgumentNullException if dictValueStorage is null.
            return new IContent
            {
                type = this.type,
                data = new string(data.ToCharArray()),
                Volume = Volume,
                dictValueStorage = new Dictionary<int, string>(dictValueStorage),
            };
        }
    }

    /// <summary>
    /// Copy duplicates the three value-type properties, so a copy shares no state with its source.
    /// </summary>
    [System.Serializable]
    public class ITrigger{
        public float Threshold {get; set;}
        public CompareableState ComparableState {get; set;}
        public int RepeatTime {get; set;}

        public ITrigger Copy()
        {
            var result = new ITrigger();
            result.Threshold = Threshold;
            result.ComparableState = ComparableState;
            result.RepeatTime = RepeatTime;
            return result;
        }
    }
    /// <summary>
    /// Each setter returns early, without storing a value or raising NotifyPropertyChanged, when
    /// the new value equals the current one.
    /// </summary>
    public class TelemetryWarning : PropertyChangedRepeater
    {
        private bool _Enable = true;
        public bool Enable
        {
            get
            {
                return _Enable;
            }
            set
            {
                if (_Enable == value)
                    return;

                _Enable = value;

                NotifyPropertyChanged();
            }
        }

        private string _SensorName;
        public string SensorName
        {
            get
            {
                return _SensorName;
            }
            set
            {
                if (!string.Equals(_SensorName, value, System.StringComparison.Ordinal))
                {
                    _SensorName = value;

                    NotifyPropertyChanged();
                }

            }
        }


        private int _EventId;
        public int EventId
        {
            get
            {
                return _EventId;
            }
            set
            {
                if (_EventId == value)
                    return;

                _EventId = value;

                NotifyPropertyChanged();
            }
        }

        private ITrigger _Trigger;
        public ITrigger Trigger
        {
            get
            {
                return _Trigger;
            }
            set
            {
                // ITrigger does not override Equals, so this is a reference check. Assigning a
                // different instance with identical values still raises a notification.
                if (object.Equals(_Trigger, value))
                    return;

                _Trigger = value;

                NotifyPropertyChanged();
            }
        }

        private IContent _Content;
        public IContent Content
        {
            get
            {
                return _Content;
            }
            set
            {
                // IContent does not override Equals either, so only assigning the very same
                // instance is skipped.
                if (object.Equals(_Content, value))
                    return;

                _Content = value;

                NotifyPropertyChanged();
            }
        }

        private bool _IsWarningCleared;

        /// <summary>
        /// IsWarningCleared, LastTriggeredAt and PowerOnCheckDone are excluded from JSON. Every
        /// loaded warning therefore starts with the constructor's values for them.
        /// </summary>
        [JsonIgnore]
        public bool IsWarningCleared
        {
            get
            {
                return _IsWarningCleared;
            }
            set
            {
                if (_IsWarningCleared == value)
                    return;

                _IsWarningCleared = value;

                NotifyPropertyChanged();
            }
        }

        private System.TimeSpan _LastTriggeredAt;

        [JsonIgnore]
        public System.TimeSpan LastTriggeredAt
        {
            get
            {
                return _LastTriggeredAt;
            }
            set
            {
                if (System.TimeSpan.Equals(LastTriggeredAt, value))
                    return;

                _LastTriggeredAt = value;

                NotifyPropertyChanged();
            }
        }

        private bool _PowerOnCheckDone;

        [JsonIgnore]
        public bool PowerOnCheckDone
        {
            get
            {
                return _PowerOnCheckDone;
            }
            set
            {
                if (_PowerOnCheckDone == value)
                    return;

                _PowerOnCheckDone = value;

                NotifyPropertyChanged();
            }
        }

        public TelemetryWarning()
        {
            // Stores the time of day as a TimeSpan from local midnight, not a full date. At
            // 14:30:05 the value is 14h30m05s, and it starts again near zero after midnight.
            LastTriggeredAt = System.DateTime.Now.TimeOfDay;

            // New warnings start with EventId -1, whereas a new SwitchReport starts at 0.
            EventId = -1;

            Trigger = new ITrigger();
            Content = new IContent();
            IsWarningCleared = false;
            PowerOnCheckDone = false;

        }

        public TelemetryWarning Copy()
        {
            // The constructor stamps the current time of day, and the assignments below then
            // overwrite it with the source's values. Trigger and Content are copied deeply, so the
            // line for either one throws NullReferenceException if that property is null on the
            // source.
            var result = new TelemetryWarning();

            result.Enable = Enable;
            result.SensorName = SensorName;
            result.EventId = EventId;
            result.Trigger = Trigger.Copy();
            result.Content = Content.Copy();
            result.IsWarningCleared = IsWarningCleared;
            result.LastTriggeredAt = LastTriggeredAt;
            result.PowerOnCheckDone = PowerOnCheckDone;
            return result;
        }
    }

    public class SwitchReport : PropertyChangedRepeater
    {
        private bool _Enable = true;
        public bool Enable
        {
            get
            {
                return _Enable;
            }
            set
            {
                if (_Enable == value)
                    return;

                _Enable = value;

                NotifyPropertyChanged();
            }
        }
        private int _EventId;
        public int EventId
        {
            get
            {
                return _EventId;
            }
            set
            {
                if (_EventId == value)
                    return;

                _EventId = value;

                NotifyPropertyChanged();
            }
        }

        private List<IContent> _Entries;

        public List<IContent> Entries
        {
            get
            {
                return _Entries;
            }
            set
            {
                // This is a reference comparison. Adding items to or removing items from the same
                // list raises no notification from this class.
                if (object.Equals(_Entries, value))
                    return;

                _Entries = value;

                NotifyPropertyChanged();
            }
        }

        public SwitchReport()
        {
            // Sets the value the field already holds, so the setter returns early and no
            // notification is raised.
            EventId = 0;
            Entries = new List<IContent>();
        }

        public SwitchReport Copy()
        {
            // The constructor has already created an empty Entries list, which the loop below
            // fills. If the source's Entries is null, the foreach throws.
            var result = new SwitchReport();
            result.Enable = Enable;
            result.EventId = EventId;

            // Entries are copied one by one through IContent.Copy.
            foreach (var tag in Entries)
            {
                result.Entries.Add(tag.Copy());
            }

            return result;
        }

    }
}
