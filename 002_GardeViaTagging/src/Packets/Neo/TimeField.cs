/*
 * Extends a numeric field so its value counts seconds, taking text either as a TimeSpan or as a
 * date measured from the descriptor's reference date. Parsing turns either form into total seconds
 * and hands that to the numeric parser. The static getters turn the stored number back into a
 * TimeSpan, a DateTime offset from the reference date, or a string chosen by DisplayType.
 */
using System;
using System.IO;
using System.Numerics;

namespace GardeVia.Tagging.Packets.Neo
{
    [System.Diagnostics.DebuggerDisplay("{TypeName}")]
    public class TimeField : NumericField, ITimeField

    {
        public TimeField(IPacket parent, int ordinal,PacketFieldDescriptor descriptor)
            : base(parent, ordinal, descriptor)
        {
            if (descriptor.TimeSettings == null)
                throw new InvalidOperationException("Time Settings Required for behavior Time");
            this.ReferenceDate = descriptor.TimeSettings.ReferenceDate;
            this.DisplayType = descriptor.TimeSettings.TimeDisplayType;
        }

        protected override bool FillInternal(Stream data, bool isBigEndianStream)
        {
            return base.FillInternal(data, isBigEndianStream);
        }

        /// <summary>
        /// TimeSpan text is tried first, so "01:30:00" becomes 5400 seconds. Only when that fails
        /// is the text read as a date, which needs ReferenceDate; a date one day after the
        /// reference becomes 86400.
        /// </summary>
        protected override bool ParseInternal(string data)
        {
            DateTime dt = DateTime.MinValue;
            TimeSpan value = TimeSpan.Zero;

            if (!TimeSpan.TryParse(data, out value))
            {
                // RoundtripKind keeps the Kind given by the text, e.g. a trailing Z yields UTC,
                // while the DateTime subtraction below compares ticks without adjusting for Kind.
                if (!DateTime.TryParse(data, null, System.Globalization.DateTimeStyles.RoundtripKind, out dt))
                    return false;

                if (!this.ReferenceDate.HasValue)
                    return false;

                value = dt - this.ReferenceDate.Value;
            }

            return base.ParseInternal(value.TotalSeconds.ToString());
        }

        public DateTime? ReferenceDate { get; set; }

        public PacketFieldTimeType DisplayType { get; set; }

        /// <summary>
        /// DateTime display uses the round-trip "o" format and throws without a reference date;
        /// TimeSpan display uses the default format, e.g. 5400 seconds prints 01:30:00.
        /// </summary>
        internal static object GetStringValue(BaseField field)
        {
            TimeField timeField = field as TimeField;

            switch (timeField.DisplayType)
            {
                case PacketFieldTimeType.DateTime:
                    return timeField.GetValue<System.DateTime>().ToString("o");
                case PacketFieldTimeType.TimeSpan:
                    return timeField.GetValue<TimeSpan>().ToString();
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The stored number is read as decimal seconds and cast to double for
        /// TimeSpan.FromSeconds.
        /// </summary>
        internal static object GetTimeSpanValue(BaseField field)
        {
            return TimeSpan.FromSeconds((double)(field as TimeField).GetValue< System.Decimal>());
        }

        /// <summary>
        /// e.g. a stored 3600 gives the reference date plus one hour.
        /// </summary>
        internal static object GetDateTimeValue(BaseField field)
        {
            TimeField timeField= field as TimeField;
            if (timeField.ReferenceDate.HasValue)
                return timeField.ReferenceDate.Value.Add(timeField.GetValue<TimeSpan>());
            else
                throw new InvalidOperationException("Cannot compute timestamp without reference date.");
        }
    }
}
