/*
 * Builds the text of one iCalendar event from settable properties and can write it to a file.
 * Callers fill the properties in any order, then ToString wraps one VEVENT in a VCALENDAR and
 * writes each optional line only when its field holds a non-default value. ToString also writes
 * back into the object: it assigns a new ActivityId when none is set and turns an absolute
 * reminder into a relative one, so later calls reuse that UID and reminder offset. ToTempFile and
 * ToFile both go through ToString, so they share these side effects.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace MesaUtilities
{
    /// <summary>
    /// Represents an iCalendar event in the iCalendar/RFC2445 format.
    /// </summary>
    /// <remarks>http://en.wikipedia.org/wiki/ICalendar</remarks>
    [Serializable()]
    public class ICal
    {
        #region Class Level Variables...

        /// <summary>
        /// The literal T and Z make a UTC basic-format stamp, e.g. 2024-03-05 14:30:00 becomes
        /// 20240305T143000Z; the value is written as UTC, so local start and end dates are
        /// converted before formatting and other dates are relabelled as UTC by the setters.
        /// </summary>
        private const string _DATEFORMAT = @"yyyyMMdd\THHmmss\Z";
        /// <summary>
        /// Date-only form used for all-day events, e.g. 5 March 2024 becomes 20240305; it is
        /// applied to the stored value with no UTC conversion, so the calendar day written is the
        /// one the DateTime itself holds.
        /// </summary>
        private const string _DATEFORMATALLDAY = "yyyyMMdd";

        /// <summary>
        /// Chooses between the DATE-valued start and end lines and the UTC date-time lines in
        /// ToString; it does not change how the dates are stored.
        /// </summary>
        private bool _allDayEvent;

        /// <summary>
        /// Guid.Empty means no UID yet; ToString replaces it with a new Guid and keeps it, so
        /// repeated output of the same object carries the same UID.
        /// </summary>
        private Guid _activityId = Guid.Empty;
        private string _organizerName = string.Empty;
        private string _organizerEmail = string.Empty;
        /// <summary>
        /// MinValue is the unset marker for this field and _endDate; ToString writes no DTSTART or
        /// DTEND for it.
        /// </summary>
        private DateTime _startDate = DateTime.MinValue;
        private DateTime _endDate = DateTime.MinValue;
        private string _location = string.Empty;
        private string _subject = string.Empty;
        /// <summary>
        /// TimeSpan.Zero means no relative reminder; for a non-zero value only its size is used,
        /// and it is always written as a lead before the start.
        /// </summary>
        private TimeSpan _reminderRelative = TimeSpan.Zero;
        /// <summary>
        /// Used only while _reminderRelative is Zero; ToString then derives the offset from it and
        /// stores the result in _reminderRelative.
        /// </summary>
        private DateTime _reminderAbsolute = DateTime.MinValue;
        private string _description = string.Empty;

        #endregion Class Level Variables...

        #region Public Properties...

        public System.Guid ActivityId
        {
            get { return _activityId; }
            set { _activityId = value; }
        }

        public string OrganizerName
        {
            get { return _organizerName; }
            set { _organizerName = value; }
        }

        public string OrganizerEmail
        {
            get { return _organizerEmail; }
            set { _organizerEmail = value; }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            // Local dates are kept as local and converted to UTC when written; other dates keep
            // their ticks and only the kind is changed to Utc. MinValue is left alone because it
            // means "not set" and suppresses DTSTART.
            set {
                if (value == DateTime.MinValue) {
                    _startDate = value;
                } else {
                    _startDate = value.Kind == DateTimeKind.Local ? value : new DateTime(value.Ticks, DateTimeKind.Utc);
                }
            }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
            // Same rule as StartDate: local dates stay local, others keep their ticks with the
            // kind Utc, and MinValue means no DTEND line.
            set {
                if (value == DateTime.MinValue) {
                    _endDate = value;
                } else {
                    _endDate = value.Kind == DateTimeKind.Local ? value : new DateTime(value.Ticks, DateTimeKind.Utc);
                }
            }
        }

        public bool AllDayEvent
        {
            get { return _allDayEvent; }
            set { _allDayEvent = value; }
        }

        public string Location
        {
            get { return _location; }
            set { _location = value; }
        }

        public string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

        public TimeSpan ReminderRelative
        {
            get { return _reminderRelative; }
            set { _reminderRelative = value; }
        }

        public DateTime ReminderAbsolute
        {
            get { return _reminderAbsolute; }
            // Unlike the start and end setters, every non-MinValue date here, local ones included,
            // keeps its ticks and is relabelled Utc, so no time-zone conversion happens.
            set {
                if (value == DateTime.MinValue) {
                    _reminderAbsolute = value;
                } else {
                    _reminderAbsolute = new DateTime(value.Ticks, DateTimeKind.Utc);
                }
            }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        #endregion Public Properties...

        #region Constructor...

        public ICal()
        {
        }

        #endregion Constructor...

        #region Public Methods...

        /// <summary>
        /// Builds the calendar text line by line, each line ending with the platform newline; the
        /// wrapper, TRANSP, UID and DTSTAMP lines are always present, while ORGANIZER, DTSTART,
        /// DTEND, LOCATION, DESCRIPTION, SUMMARY and the VALARM block depend on field values.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("BEGIN:VCALENDAR");
            builder.AppendLine("PRODID:-//Torlaro//OutlookSync//EN");
            builder.AppendLine("VERSION:2.0");
            builder.AppendLine("METHOD:PUBLISH");
            builder.AppendLine("BEGIN:VEVENT");

            // ORGANIZER needs an email; a name alone writes nothing, and a name with an email
            // gives ORGANIZER;CN={name}:MAILTO:{email}.
            if (!string.IsNullOrEmpty(_organizerEmail))
            {
                builder.Append("ORGANIZER");
                if (!string.IsNullOrEmpty(_organizerName))
                {
                    builder.AppendFormat(";CN={0}", _organizerName);
                }
                if (!string.IsNullOrEmpty(_organizerEmail))
                {
                    builder.AppendFormat(":MAILTO:{0}", _organizerEmail);
                }
                builder.Append(Environment.NewLine);
            }

            if (_startDate != DateTime.MinValue)
            {
                if (_allDayEvent)
                {
                    builder.AppendFormat("DTSTART;VALUE=DATE:{0}{1}", _startDate.ToString(_DATEFORMATALLDAY), Environment.NewLine);
                }
                else
                {
                    // ToUniversalTime converts values still marked Local; values the setter
                    // relabelled as Utc pass through unchanged before they are formatted with the
                    // Z suffix.
                    builder.AppendFormat("DTSTART:{0}{1}", _startDate.ToUniversalTime().ToString(_DATEFORMAT), Environment.NewLine);
                }
            }

            if (_endDate != DateTime.MinValue)
            {
                if (_allDayEvent)
                {
                    // A DATE-valued DTEND is exclusive in iCalendar, so one day is added: an
                    // all-day event ending on 5 March writes DTEND;VALUE=DATE:20240306.
                    builder.AppendFormat("DTEND;VALUE=DATE:{0}{1}", _endDate.AddDays(1).ToString(_DATEFORMATALLDAY), Environment.NewLine);
                }
                else
                {
                    builder.AppendFormat("DTEND:{0}{1}", _endDate.ToUniversalTime().ToString(_DATEFORMAT), Environment.NewLine);
                }
            }

            if (!string.IsNullOrEmpty(_location))
            {
                builder.AppendFormat("LOCATION:{0}{1}", _location, Environment.NewLine);
            }

            builder.AppendLine("TRANSP:OPAQUE");

            if (_activityId == Guid.Empty)
            {
                // Stored back into the field, so later calls and reads of ActivityId see the same
                // generated value.
                _activityId = Guid.NewGuid();
            }

            builder.AppendFormat("UID:{0}{1}", _activityId, Environment.NewLine);
            // DTSTAMP is the current UTC time, so two calls on the same object give different text
            // even when nothing else changed.
            builder.AppendFormat("DTSTAMP:{0}{1}", DateTime.UtcNow.ToString(_DATEFORMAT), Environment.NewLine);

            if (!string.IsNullOrEmpty(_description))
            {
                // Platform line breaks become the two literal characters backslash and n, which
                // keeps the value on one content line as iCalendar TEXT escaping expects.
                builder.AppendFormat("DESCRIPTION:{0}{1}", _description.Replace(Environment.NewLine, "\\n"), Environment.NewLine);
            }
            if (!string.IsNullOrEmpty(_subject))
            {
                builder.AppendFormat("SUMMARY:{0}{1}", _subject, Environment.NewLine);
            }

            // Example: a start of 10:00 and an absolute reminder of 09:45 give -15 minutes, which
            // is stored in _reminderRelative; DateTime subtraction uses raw ticks and ignores
            // Kind.
            if (_reminderRelative == TimeSpan.Zero && _reminderAbsolute != DateTime.MinValue)
            {
                _reminderRelative = _reminderAbsolute - _startDate;
            }
            if (_reminderRelative != TimeSpan.Zero)
            {
                builder.AppendLine("BEGIN:VALARM");
                // The offset is taken as whole absolute minutes, truncated by the int cast, and
                // always written as negative: -15 or +15 minutes both give TRIGGER:-PT15M, and
                // 90.5 minutes gives -PT90M.
                builder.AppendFormat("TRIGGER:-PT{0}M{1}", (int)Math.Abs(_reminderRelative.TotalMinutes), Environment.NewLine);
                builder.AppendLine("ACTION:DISPLAY");
                builder.AppendLine("DESCRIPTION:Reminder");
                builder.AppendLine("END:VALARM");
            }

            builder.AppendLine("END:VEVENT");
            builder.AppendLine("END:VCALENDAR");
            return builder.ToString();
        }

        public string ToTempFile()
        {
            // Uses Subject as the file name; a null or empty Subject falls back to the default
            // name in the overload.
            return ToTempFile(Subject);
        }

        public string ToTempFile(string fileNameWithoutExtension)
        {
            if (string.IsNullOrEmpty(fileNameWithoutExtension))
            {
                fileNameWithoutExtension = "My Activity";
            }
            char[] invalidChars = Path.GetInvalidFileNameChars();
            for (int i = 0; i < invalidChars.Length; i++)
            {
                // Each invalid file-name character is removed rather than replaced, so a subject
                // such as Q1/Q2 Review becomes Q1Q2 Review.
                fileNameWithoutExtension = fileNameWithoutExtension.Replace(invalidChars[i].ToString(), "");
            }
            // GetTempPath is used only to find the temp folder.
            string tempDir = Path.GetTempPath();
            // ChangeExtension replaces everything after the last dot, so a name such as Plan v1.2
            // becomes Plan v1.ics rather than Plan v1.2.ics.
            string tempfileWithExt = Path.ChangeExtension(fileNameWithoutExtension, "ics");
            string tempFile = Path.Combine(tempDir, tempfileWithExt);
            // A file of the same name already in the temp folder is overwritten, because ToFile
            // opens its writer without append.
            ToFile(tempFile);
            return tempFile;
        }

        public void ToFile(string filePath)
        {
            // Goes through ToString, so the UID and reminder write-back happen here too.
            string iCalendarData = ToString();
            if (!string.IsNullOrEmpty(iCalendarData))
            {
                using (StreamWriter writer = new StreamWriter(filePath, false))
                {
                    writer.Write(iCalendarData);
                }
            }
        }

        #endregion Public Methods...
    }
}
