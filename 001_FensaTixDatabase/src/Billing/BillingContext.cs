/*
 * Maps the billing tables (accounts, plans, subscriptions, usage, summaries, transactions, credits
 * and financial entities) to EF Core sets. A context built with options uses them, and one built
 * without falls back to SQL Server through DBConnection.Connect.
 */
using DataManagerAPI.Databases;
using Microsoft.EntityFrameworkCore;

namespace FensaTix.Database.Billing
{
    /// <summary>
    /// EF Core context for the billing database; the connection is the BillingDF entry of Config.json.
    /// </summary>
    public partial class BillingContext : DbContext
    {
        /// <summary>
        /// Used by new BillingContext() outside dependency injection, where OnConfiguring then
        /// supplies the connection.
        /// </summary>
        public BillingContext()
        {
        }

        public BillingContext(DbContextOptions<BillingContext> options)
            : base(options)
        {
        }

        public virtual DbSet<UsageDetails> UsageDetails { get; set; }
        public virtual DbSet<BillingAccounts> BillingAccounts { get; set; }
        public virtual DbSet<Plans> Plans { get; set; }
        public virtual DbSet<SubscriptionDetails> SubscriptionDetails { get; set; }
        public virtual DbSet<FinancialEntities> FinancialEntities { get; set; }
        public virtual DbSet<FinancialEntitySiteLinks> FinancialEntitySiteLinks { get; set; }
        public virtual DbSet<Transactions> Transactions { get; set; }
        public virtual DbSet<BillingSummaries> BillingSummaries { get; set; }
        public virtual DbSet<Credits> Credits { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // True when options passed to the second constructor already chose a provider, which
            // is then kept.
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseSqlServer(DBConnection.Connect("BillingDF"));
            }
        }
    }
}
