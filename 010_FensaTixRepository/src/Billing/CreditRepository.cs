using System;
using System.Linq;
using FensaTix.Database.Billing;
using Microsoft.EntityFrameworkCore;

namespace FensaTix.Repository.Billing
{
    /// <summary>
    /// The credits of the billing entities.
    /// </summary>
    public class CreditRepository : Repository<BillingContext, Credits>
    {
        /// <summary>
        /// Marks the credit consumed at the given time in one statement, only while it is not consumed yet; false when
        /// it already was (or is not there).
        /// </summary>
        public bool Consume(long id, DateTime consumedUtcDateTime)
        {
            return Set.Where(w => w.Id == id && w.ConsumedUtcDateTime == null)
                .ExecuteUpdate(s => s.SetProperty(c => c.ConsumedUtcDateTime, consumedUtcDateTime)) == 1;
        }
    }
}
