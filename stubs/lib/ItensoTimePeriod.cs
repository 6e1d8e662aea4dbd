// Stands in for the library Itenso.TimePeriod (TimePeriodLibrary.NET, not served here): the TimeRange members that the
// program calls (OverlapsWith, ExpandTo, Start, End), with the library's rules: a range whose end comes before its
// start is turned round, ranges that only touch do not overlap, and a read-only range refuses to change.
using System;

namespace Itenso.TimePeriod
{
    /// <summary>
    /// A time range from Start to End.
    /// </summary>
    public class TimeRange
    {
        public TimeRange(DateTime start, DateTime end) : this(start, end, false)
        {
        }

        public TimeRange(DateTime start, DateTime end, bool isReadOnly)
        {
            Start = start <= end ? start : end;
            End = start <= end ? end : start;
            IsReadOnly = isReadOnly;
        }

        public DateTime Start { get; private set; }

        public DateTime End { get; private set; }

        public bool IsReadOnly { get; }

        /// <summary>
        /// Whether the two ranges share time; ranges that only touch (one ends when the other starts) do not.
        /// </summary>
        public bool OverlapsWith(TimeRange test)
        {
            if (test.Start == Start && test.End == End)
            {
                return true;
            }
            return test.Start < End && Start < test.End;
        }

        /// <summary>
        /// Widens this range to take in the other one.
        /// </summary>
        public void ExpandTo(TimeRange period)
        {
            if (IsReadOnly)
            {
                throw new NotSupportedException("TimeRange is read-only");
            }
            if (period.Start < Start)
            {
                Start = period.Start;
            }
            if (period.End > End)
            {
                End = period.End;
            }
        }
    }
}
