using DataManagerAPI.Databases;
using Microsoft.EntityFrameworkCore;

namespace FensaTix.Database.Billing
{
    /// <summary>
    /// EF Core context for the billing database; the connection is the BillingDF entry of Config.json.
    /// </summary>
    public partial class BillingContext : DbContext
    {
        public BillingContext()
        {
        }

        public BillingContext(DbContextOptions<BillingContext> options)
            : base(options)
        {
        }


        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseSqlServer(DBConnection.Connect("BillingDF"));
            }
        }
    }
}
