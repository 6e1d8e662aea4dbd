// Stand-in for Itenso.TimePeriod (TimePeriodLibrary.NET, not served here): the TimeRange members the code calls.
// A range overlaps another when they share more than an end point (ranges that only touch do not overlap);
// ExpandTo widens a range so that it also covers the other.
using System;

namespace Itenso.TimePeriod
{
    public class TimeRange
    {
        public TimeRange(DateTime start, DateTime end, bool isReadOnly)
        {
            Start = start <= end ? start : end;
            End = start <= end ? end : start;
            IsReadOnly = isReadOnly;
        }

        public DateTime Start { get; private set; }

        public DateTime End { get; private set; }

        public bool IsReadOnly { get; }

        public bool OverlapsWith(TimeRange other)
        {
            return Start < other.End && other.Start < End;
        }

        public void ExpandTo(TimeRange other)
        {
            if (IsReadOnly)
            {
                throw new NotSupportedException("TimeRange is read-only");
            }
            if (other.Start < Start)
            {
                Start = other.Start;
            }
            if (other.End > End)
            {
                End = other.End;
            }
        }
    }
}
