using System;

namespace FensaTix.DomainObject
{
    /// <summary>
    /// How well a site's in and out counts agree.
    /// </summary>
    public class AccuracyCalculator
    {
        /// <summary>
        /// The smaller count over the larger, as a fraction rounded to 4 places: 1 when both agree, 0 when one side
        /// counted nothing (or neither did).
        /// </summary>
        public double CalculateInOutAccuracy(int inCount, int outCount)
        {
            int larger = Math.Max(inCount, outCount);
            return larger <= 0 ? 0 : Math.Round((double)Math.Min(inCount, outCount) / larger, 4);
        }
    }
}
