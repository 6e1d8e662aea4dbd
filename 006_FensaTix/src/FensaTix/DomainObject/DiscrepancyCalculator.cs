using System;

namespace FensaTix.DomainObject
{
    /// <summary>
    /// How far a site's out count is from its in count.
    /// </summary>
    public class DiscrepancyCalculator
    {
        /// <summary>
        /// (in - out) / in as a fraction rounded to 4 places (negative when more went out than in); 0 when nothing
        /// came in.
        /// </summary>
        public double CalculateInOutDiscrepancy(int inCount, int outCount)
        {
            return inCount == 0 ? 0 : Math.Round((double)(inCount - outCount) / inCount, 4);
        }
    }
}
