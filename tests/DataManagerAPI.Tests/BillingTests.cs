/*
 * Drives the v3 Billing HTTP jobs through the shared ProgramFixture client and checks both the
 * JSON replies and the rows the jobs leave in the Billing, RetailCamControlPanel and cubejs
 * databases. Each test instance gets its own tag and random company, partner and branch ids.
 * Helpers such as Account, History, SupportPlan and Subscription seed rows keyed by these values,
 * and Dispose deletes everything carrying them once the test ends. The first group of tests covers
 * one job each. The second group pins down the rules the jobs follow: allocation spans, estimated
 * versus actual charges, reruns and refusals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Database.Billing;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// The v3 Billing jobs (api/v3/Billing/…) over HTTP against the running program: billing summaries over the
    /// allocation history of an account's devices, transactions, statements, device usage bills, support plans and
    /// subscriptions, credits and payments. Each test writes rows of its own (a billing account, server and serials
    /// named after a unique tag, the cube rows of Cube.js's stand-in) and removes them again.
    /// </summary>
    [Collection("Program")]
    public class BillingTests : IDisposable
    {
        /// <summary>
        /// Connection to the cubejs database, which holds the billing address, pricing rule and
        /// purchased device rows the jobs read. It is used only through Sql.
        /// </summary>
        private const string CubeDb = "Server=127.0.0.1;Database=cubejs;Uid=dbuser;Pwd=DataManager-Sample-1";

        private readonly ProgramFixture program;
        /// <summary>
        /// The per-instance tag serves as billing account id, server guid, plan name and serial
        /// prefix. xUnit makes a new instance per test, so no two tests share these rows.
        /// </summary>
        private readonly string tag = "BT" + Guid.NewGuid().ToString("N").Substring(0, 10);
        /// <summary>
        /// Random ids in the ranges 930000000-939999999, 940000000-949999999 and
        /// 950000000-959999999 keep the company, partner and branch rows of one test apart from
        /// those of other runs.
        /// </summary>
        private readonly long companyId = 930000000L + Random.Shared.Next(10000000);
        private readonly long partnerId = 940000000L + Random.Shared.Next(10000000);
        private readonly long branchId = 950000000L + Random.Shared.Next(10000000);
        /// <summary>
        /// The generated id of the financial entity created by Account. It stays 0 in tests that
        /// never call Account.
        /// </summary>
        private long financialEntityId;

        public BillingTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>
        /// Deletes only by tag, company, partner and branch values, so it also runs harmlessly
        /// after tests that created few or none of these rows.
        /// </summary>
        public void Dispose()
        {
            using (var db = new BillingContext())
            {
                db.UsageDetails.RemoveRange(db.UsageDetails.Where(w => w.CompanySerial.StartsWith(tag)));
                db.BillingAccounts.RemoveRange(db.BillingAccounts.Where(w => w.Id == tag));
                db.Plans.RemoveRange(db.Plans.Where(w => w.BillingAccountId == tag));
                db.Transactions.RemoveRange(db.Transactions.Where(w => w.BillingAccountId == tag));
                db.BillingSummaries.RemoveRange(db.BillingSummaries.Where(w => w.BillingAccountId == tag));
                db.FinancialEntities.RemoveRange(db.FinancialEntities.Where(w => w.ServerGuid == tag));
                db.FinancialEntitySiteLinks.RemoveRange(db.FinancialEntitySiteLinks.Where(w => w.BranchId == branchId));
                db.Credits.RemoveRange(db.Credits.Where(w => w.EntityTypeId.StartsWith(tag)));
                db.SaveChanges();
            }
            using (var db = new RetailCamControlPanelContext())
            {
                db.AllCounterAllocationHistories.RemoveRange(db.AllCounterAllocationHistories.Where(w => w.ServerGuid == tag));
                // Plan ids are read into a list before the plans are removed. Prices are keyed by
                // plan id, not by tag, and could not be found once the plans are gone.
                var planIds = db.SupportServicePlans.Where(w => w.ServerGuid == tag).Select(s => s.Id).ToList();
                db.SupportServicePlans.RemoveRange(db.SupportServicePlans.Where(w => w.ServerGuid == tag));
                db.ProductSupportServicePrices.RemoveRange(db.ProductSupportServicePrices.Where(w => planIds.Contains(w.ServicePlanId)));
                db.CompanySupportContractSubscriptions.RemoveRange(db.CompanySupportContractSubscriptions.Where(w => w.ServerGuid == tag));
                db.DeviceUsages.RemoveRange(db.DeviceUsages.Where(w => w.CompanyId == companyId));
                db.CompanyDeviceUsageBills.RemoveRange(db.CompanyDeviceUsageBills.Where(w => w.CompanyId == companyId));
                db.SaveChanges();
            }
            Sql("DELETE FROM company_billing_address WHERE BillingAccountId = @tag", ("@tag", tag));
            Sql("DELETE FROM odoo_pricing_setting_rule_3 WHERE OdooPartnerId = @p", ("@p", partnerId));
            Sql("DELETE FROM odoo_sage_purchased_device WHERE OdooPartnerId = @p", ("@p", partnerId));
        }

        private static void Sql(string sql, params (string, object)[] parameters)
        {
            TestDatabase.Run(CubeDb, sql, parameters);
        }

        /// <summary>
        /// Posts the body as JSON to the named job and blocks on the result. The raw body is
        /// returned with the status so that tests can look for refusal messages.
        /// </summary>
        private (HttpStatusCode Status, string Body) Post(string job, object body)
        {
            var response = program.Client.PostAsync("api/v3/Billing/" + job,
                new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result;
            return (response.StatusCode, response.Content.ReadAsStringAsync().Result);
        }

        // ---- rows ----

        /// <summary>
        /// A billing account (of the sites of a financial entity, or reseller-priced) with its cube row, its plan and a
        /// monthly price of 10 USD for its Odoo partner.
        /// </summary>
        private void Account(double balance = 0, bool reseller = false)
        {
            using (var db = new BillingContext())
            {
                // The reseller flag switches ResellerId from 0 to 1. The estimated summary test
                // changes it afterwards to check purchased devices.
                var entity = new FinancialEntities { ResellerId = reseller ? 1 : 0, CompanyId = companyId, ServerGuid = tag, OdooPartnerId = partnerId };
                db.FinancialEntities.Add(entity);
                // The entity is saved first so that its generated Id exists before the site link
                // and the billing account refer to it.
                db.SaveChanges();
                financialEntityId = entity.Id;
                db.FinancialEntitySiteLinks.Add(new FinancialEntitySiteLinks { FinancialEntityId = entity.Id, BranchId = branchId });
                db.BillingAccounts.Add(new BillingAccounts { Id = tag, EntityType = 1, EntityId = entity.Id.ToString(), ServerGuid = tag, AccountBalance = balance });
                db.Plans.Add(new Plans { Id = tag + "-plan", BillingAccountId = tag, BasePlanId = "" });
                db.SaveChanges();
            }
            // The cube's billing address row repeats the balance and financial entity id and adds
            // a Sage reference of "S" plus the tag. That reference later opens every summary
            // reference name.
            Sql("INSERT INTO company_billing_address (BillingAccountId, ServerGuid, CompanyId, CompanyName, AccountBalance, IsActive, PaymentMode, Currency, FinancialEntityId, SageReferenceId, OdooPartnerId, ResellerId)"
                + " VALUES (@tag, @tag, @c, 'Billing test', @b, '1', 'Postpaid', 'USD', @f, @sage, @p, 0)",
                ("@tag", tag), ("@c", companyId), ("@b", balance), ("@f", financialEntityId), ("@sage", "S" + tag), ("@p", partnerId));
            // This is the single pricing rule of 10 USD for the partner. Every prorated charge the
            // summary tests expect is derived from it.
            Sql("INSERT INTO odoo_pricing_setting_rule_3 VALUES ('Billing test', @p, @sage, 1, 'Counter', 2, 'Counter Month', 'USD', 10)",
                ("@p", partnerId), ("@sage", "S" + tag));
        }

        /// <summary>
        /// Stores one allocation history entry for a serial on the test's branch. The tests pass 1
        /// for an allocation and give other types in their own comments.
        /// </summary>
        private void History(string serial, int allocationType, DateTime occured)
        {
            using var db = new RetailCamControlPanelContext();
            db.AllCounterAllocationHistories.Add(new AllCounterAllocationHistories
            {
                ServerGuid = tag, CompanyId = companyId, BranchId = branchId, BranchCode = "BC", BranchName = "Branch",
                CounterCompanySerial = serial, AllocationType = allocationType, OccuredDateTime = occured
            });
            db.SaveChanges();
        }

        /// <summary>
        /// Runs the summary for January 2024, with isActual 2 for actual charges and 1 for
        /// estimated ones as the tests use them. The body is parsed only on 200, so callers get
        /// null for a refusal.
        /// </summary>
        private (HttpStatusCode Status, JObject Body) Summary(int isActual)
        {
            var (status, body) = Post("GenerateBillingSummary", new { billingAccountId = tag, startDate = "2024-01-01", endDate = "2024-01-31", isActual });
            return (status, status == HttpStatusCode.OK ? JObject.Parse(body) : null);
        }

        private static Dictionary<string, double> Charges(JObject summary)
        {
            // Keys each usage detail as serial, space, start day, dash and end day, such as
            // "<tag>-D1 10-31", and maps it to its ChargablePrice. Two details with the same key
            // would make ToDictionary throw.
            return summary["UsageDetails"].ToDictionary(d => (string)d["CompanySerial"] + " " + ((DateTime)d["StartDate"]).Day + "-" + ((DateTime)d["EndDate"]).Day, d => (double)d["ChargablePrice"]);
        }

        /// <summary>
        /// Creates a support plan under the tag. When a price is given, it also adds a price for
        /// product type 1; a null price leaves the plan with no price of its own.
        /// </summary>
        private long SupportPlan(long basePlanId, decimal? price)
        {
            using var db = new RetailCamControlPanelContext();
            var plan = new SupportServicePlans { ServerGuid = tag, CompanyId = companyId, Name = tag, BasePlanId = basePlanId };
            db.SupportServicePlans.Add(plan);
            db.SaveChanges();
            if (price != null)
            {
                db.ProductSupportServicePrices.Add(new ProductSupportServicePrices { ServicePlanId = plan.Id, ProductType = 1, Price = price.Value });
                db.SaveChanges();
            }
            return plan.Id;
        }

        /// <summary>
        /// A null end leaves the subscription running.
        /// </summary>
        private void Subscription(long planId, DateTime started, DateTime? ended)
        {
            using var db = new RetailCamControlPanelContext();
            db.CompanySupportContractSubscriptions.Add(new CompanySupportContractSubscriptions { ServerGuid = tag, CompanyId = companyId, PlanId = planId, StartedUtcDateTime = started, EndedUtcDateTime = ended });
            db.SaveChanges();
        }

        private List<CompanySupportContractSubscriptions> Subscriptions()
        {
            using var db = new RetailCamControlPanelContext();
            // Ordered by Id, so index 0 is the subscription that existed before the job ran.
            return db.CompanySupportContractSubscriptions.Where(w => w.ServerGuid == tag).OrderBy(o => o.Id).ToList();
        }

        private BillingAccounts StoredAccount()
        {
            using var db = new BillingContext();
            return db.BillingAccounts.Single(w => w.Id == tag);
        }

        // ---- one test per job ----

        [Fact]
        public void GenerateBillingSummary_ChargesEachAllocatedDeviceForItsDays_AndKeepsTheSummaryUnderAReference()
        {
            Account();
            // D1 is allocated on 10 Jan, within the period. D2 was allocated in December, before
            // the period, so it is charged for all of January.
            History(tag + "-D1", 1, new DateTime(2024, 1, 10));
            History(tag + "-D2", 1, new DateTime(2023, 12, 1));

            var (status, summary) = Summary(2);

            Assert.Equal(HttpStatusCode.OK, status);
            var charges = Charges(summary);
            Assert.Equal(2, charges.Count);
            Assert.Equal(7.1, charges[tag + "-D1 10-31"]); // 22 of 31 days of 10 USD
            Assert.Equal(10, charges[tag + "-D2 1-31"]);
            // 17.1 is the two device charges added together.
            Assert.Equal(17.1, (double)summary["Summary"]["TotalAmount"]);
            // The reference is the Sage reference, then "-AF", then the summary id zero-padded to
            // six digits; an id of 42 gives "S<tag>-AF000042".
            Assert.Equal("S" + tag + "-AF" + ((long)summary["Summary"]["Id"]).ToString("D6"), (string)summary["Summary"]["ReferenceName"]);
            using (var db = new BillingContext())
            {
                // Both charges are stored as ACTUAL usage details, and a single summary row is
                // kept for the account.
                Assert.Equal(2, db.UsageDetails.Count(w => w.CompanySerial.StartsWith(tag) && w.IsActual == "ACTUAL"));
                Assert.Single(db.BillingSummaries.Where(w => w.BillingAccountId == tag));
            }
            Assert.Contains(ProgramFixture.StandInLogs("1"), l => ((string)l["Message"]).Contains((string)summary["Summary"]["ReferenceName"]));
        }

        [Fact]
        public void AddTransaction_CreditsAddToAndDebitsTakeFromTheBalance()
        {
            Account(balance: 5);

            // Starting from a balance of 5, the type 2 payment of 100 gives 105, and the type 1
            // payment of 30.5 then gives 74.5. The stored account must match the last reply.
            var (credit, creditBody) = Post("AddTransaction", new { billingAccountId = tag, PaymentAmount = 100, Reference = "R1", transactionType = 2, Description = "top up" });
            var (debit, debitBody) = Post("AddTransaction", new { billingAccountId = tag, PaymentAmount = 30.5, Reference = "R2", transactionType = 1, Description = "fee" });

            Assert.Equal(HttpStatusCode.OK, credit);
            Assert.Equal(HttpStatusCode.OK, debit);
            Assert.Equal(105, (double)JObject.Parse(creditBody)["Balance"]);
            Assert.Equal(74.5, (double)JObject.Parse(debitBody)["Balance"]);
            Assert.Equal(74.5, StoredAccount().AccountBalance);
        }

        [Fact]
        public void GenerateStatement_GivesThePeriodsTransactionsBetweenTheBalancesBeforeAndAfter()
        {
            Account();
            using (var db = new BillingContext())
            {
                // Transactions fall on both sides of March. The 50 on 28 Feb sets the opening
                // balance, the 20 in and 5 out inside March are listed, and the 1 on 1 Apr is left
                // out. That gives a closing balance of 50 + 20 - 5 = 65.
                db.Transactions.AddRange(
                    new Transactions { BillingAccountId = tag, TransactionType = 2, Amount = 50, Reference = "before", CreatedUtcDateTime = new DateTime(2024, 2, 28) },
                    new Transactions { BillingAccountId = tag, TransactionType = 2, Amount = 20, Reference = "first", CreatedUtcDateTime = new DateTime(2024, 3, 1) },
                    new Transactions { BillingAccountId = tag, TransactionType = 1, Amount = 5, Reference = "last", CreatedUtcDateTime = new DateTime(2024, 3, 31, 23, 0, 0) },
                    new Transactions { BillingAccountId = tag, TransactionType = 1, Amount = 1, Reference = "after", CreatedUtcDateTime = new DateTime(2024, 4, 1) });
                db.SaveChanges();
            }

            var (status, body) = Post("GenerateStatement", new { billingAccountId = tag, StartDate = "2024-03-01", EndDate = "2024-03-31" });

            Assert.Equal(HttpStatusCode.OK, status);
            var statement = JObject.Parse(body);
            Assert.Equal(50, (double)statement["OpeningBalance"]);
            Assert.Equal(new[] { "first", "last" }, statement["Transactions"].Select(t => (string)t["Reference"]));
            Assert.Equal(65, (double)statement["ClosingBalance"]);
            // Generating the statement also records its end date on the account.
            Assert.Equal(new DateTime(2024, 3, 31), StoredAccount().LastStatementDate);
        }

        [Fact]
        public void CompanyDeviceUsageBill_PricesEachDevicesDaysOfTheMonthByItsSubscriptionsPlan()
        {
            // The job takes only a month number, so the test uses last month. The subscription
            // starts a year earlier and the device two months before the month, so both cover
            // every day of it.
            DateTime month = DateTime.UtcNow.AddMonths(-1);
            DateTime start = new DateTime(month.Year, month.Month, 1);
            int days = DateTime.DaysInMonth(month.Year, month.Month);
            long plan = SupportPlan(0, 0.5m);
            Subscription(plan, start.AddYears(-1), null);
            using (var db = new RetailCamControlPanelContext())
            {
                db.DeviceUsages.Add(new DeviceUsages { CompanyId = companyId, DeviceSerial = tag + "-D1", ProductType = 1, StartedUtcDateTime = start.AddMonths(-2) });
                db.SaveChanges();
            }

            var (status, body) = Post("CompanyDeviceUsageBill", new { companyId, month = month.Month });

            Assert.Equal(HttpStatusCode.OK, status);
            var bill = JObject.Parse(body);
            // The bill is 0.5 for every day of the month; a 31-day month gives 15.5.
            Assert.Equal(days * 0.5, (double)bill["TotalAmount"]);
            var usage = Assert.Single(Assert.Single(bill["DeviceUsageDetail"])["UsageDetail"]);
            Assert.Equal(days, (int)usage["TotalDurationInDays"]);
            using (var db = new RetailCamControlPanelContext())
            {
                // The bill is stored once, with its period starting on the 1st of the month.
                Assert.Single(db.CompanyDeviceUsageBills.Where(w => w.CompanyId == companyId && w.PeriodStartUtcDateTime == start));
            }
        }

        [Fact]
        public void AddSubcriptionPlan_KeepsTheCompanysPlanOnItsBasePlan()
        {
            // The base plan is created first so that its id can be sent and checked on the new
            // plan.
            long basePlan = SupportPlan(0, 1m);

            var (status, body) = Post("AddSubcriptionPlan", new { ServerGuid = tag, CompanyId = companyId, SubscriptionPlanName = "Gold", BasePlanId = basePlan });

            Assert.Equal(HttpStatusCode.OK, status);
            long id = (long)JObject.Parse(body)["Id"];
            using var db = new RetailCamControlPanelContext();
            var plan = db.SupportServicePlans.Single(w => w.Id == id);
            Assert.Equal(("Gold", basePlan, companyId), (plan.Name, plan.BasePlanId, plan.CompanyId));
        }

        [Fact]
        public void Subscribe_EndsTheRunningSubscriptionWhereTheNewOneStarts()
        {
            long oldPlan = SupportPlan(0, 1m);
            long newPlan = SupportPlan(0, 2m);
            // An open subscription since 1 Jan 2024, which Subscribe has to close.
            Subscription(oldPlan, new DateTime(2024, 1, 1), null);

            var (status, _) = Post("Subscribe", new { ServerGuid = tag, CompanyId = companyId, SubscriptionPlanId = newPlan });

            Assert.Equal(HttpStatusCode.OK, status);
            var subscriptions = Subscriptions();
            Assert.Equal(2, subscriptions.Count);
            // The old subscription ends exactly where the new one starts, leaving no gap or
            // overlap.
            Assert.Equal(subscriptions[1].StartedUtcDateTime, subscriptions[0].EndedUtcDateTime);
            // Only the new plan's subscription is left open.
            Assert.Equal(newPlan, Assert.Single(subscriptions, s => s.EndedUtcDateTime == null).PlanId);
            // The log under "23" must show the new plan with a SubscriptionAction of 1.
            Assert.Contains(ProgramFixture.StandInLogs("23"), l => (long)l["SubscriptionPlanId"] == newPlan && (int)l["SubscriptionAction"] == 1);
        }

        [Fact]
        public void Unsubscribe_EndsTheRunningSubscriptionToThePlan()
        {
            long plan = SupportPlan(0, 1m);
            Subscription(plan, new DateTime(2024, 1, 1), null);

            var (status, _) = Post("Unsubscribe", new { ServerGuid = tag, CompanyId = companyId, SubscriptionPlanId = plan });

            Assert.Equal(HttpStatusCode.OK, status);
            // The single subscription stays in place with an end time set; it is not deleted.
            Assert.NotNull(Assert.Single(Subscriptions()).EndedUtcDateTime);
        }

        [Fact]
        public void AddCredit_GivesTheEntityAsManyCreditsOfTheType()
        {
            // A quantity of 3 must produce three separate credit rows, each of type 2 and entity
            // type 1 and none consumed.
            var (status, _) = Post("AddCredit", new { Type = 2, Quantity = 3, EntityType = 1, EntityTypeId = tag });

            Assert.Equal(HttpStatusCode.OK, status);
            using var db = new BillingContext();
            var credits = db.Credits.Where(w => w.EntityTypeId == tag).ToList();
            Assert.Equal(3, credits.Count);
            Assert.All(credits, c => Assert.Equal((2, 1, (DateTime?)null), (c.Type, c.EntityType, c.ConsumedUtcDateTime)));
        }

        [Fact]
        public void ConsumeCredit_UsesTheEntitysCredit()
        {
            Post("AddCredit", new { Type = 1, Quantity = 2, EntityType = 3, EntityTypeId = tag });
            long creditId;
            using (var db = new BillingContext())
            {
                // Two credits exist. The lowest id is consumed, and afterwards it must be the only
                // credit with a consumed time.
                creditId = db.Credits.Where(w => w.EntityTypeId == tag).Min(m => m.Id);
            }

            var (status, _) = Post("ConsumeCredit", new { CreditId = creditId, EntityType = 3, EntityTypeId = tag });

            Assert.Equal(HttpStatusCode.OK, status);
            using (var db = new BillingContext())
            {
                Assert.Equal(creditId, db.Credits.Single(w => w.EntityTypeId == tag && w.ConsumedUtcDateTime != null).Id);
            }
        }

        [Fact]
        public void AddPayment_CreditsTheFinancialEntitysAccountAndLogsTheOutcome()
        {
            Account(balance: 10);

            // The payment is sent for the financial entity made by Account. 10 + 25.5 gives the
            // 35.5 expected, and the payment must be stored as a type 2 transaction referenced by
            // its transaction number.
            var (status, _) = Post("AddPayment", new { ServerGuid = tag, CompanyId = companyId, FinancialEntityId = financialEntityId, Amount = 25.5, TransactionNumber = tag + "-P1", SageType = 1 });

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal(35.5, StoredAccount().AccountBalance);
            using (var db = new BillingContext())
            {
                var transaction = db.Transactions.Single(w => w.BillingAccountId == tag);
                Assert.Equal((2, 25.5, tag + "-P1"), (transaction.TransactionType, transaction.Amount, transaction.Reference));
            }
            // A successful payment must be logged under "21" with TransactionStatus Success.
            Assert.Contains(ProgramFixture.StandInLogs("21"), l => (string)l["TransactionNumber"] == tag + "-P1" && (string)l["TransactionStatus"] == "Success");
        }

        // ---- the rules the jobs rest on ----

        [Fact]
        public void GenerateBillingSummary_SplitsADeviceIntoItsAllocationSpans_WhateverOrderTheHistoryWasStoredIn()
        {
            Account();
            // De-allocated on 20 Jan and allocated again on 25 Jan, after an allocation on 5 Jan; stored newest first.
            History(tag + "-D1", 1, new DateTime(2024, 1, 25));
            History(tag + "-D1", 2, new DateTime(2024, 1, 20));
            // The summary has to sort the history by time itself, giving the inclusive spans 5-20
            // (16 days) and 25-31 (7 days). 10 × 16 / 31 = 5.161… and 10 × 7 / 31 = 2.258…, so the
            // expected figures are these rounded to two decimals.
            History(tag + "-D1", 1, new DateTime(2024, 1, 5));

            var (status, summary) = Summary(2);

            Assert.Equal(HttpStatusCode.OK, status);
            var charges = Charges(summary);
            Assert.Equal(2, charges.Count);
            Assert.Equal(5.16, charges[tag + "-D1 5-20"]); // 16 of 31 days
            Assert.Equal(2.26, charges[tag + "-D1 25-31"]); // 7 of 31 days
        }

        [Fact]
        public void GenerateBillingSummary_LeavesOutOfActualChargesADeviceTransferredOrBlockedBeforeThePeriod()
        {
            Account();
            // D1 and D2 leave allocation before January, while D3 is still allocated. Only D3 is
            // charged, for the full month.
            History(tag + "-D1", 1, new DateTime(2023, 6, 1));
            History(tag + "-D1", 3, new DateTime(2023, 12, 15)); // transferred
            History(tag + "-D2", 1, new DateTime(2023, 6, 1));
            History(tag + "-D2", 4, new DateTime(2023, 12, 20)); // blocked
            History(tag + "-D3", 1, new DateTime(2023, 6, 1));

            var (status, summary) = Summary(2);

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal(new[] { tag + "-D3 1-31" }, Charges(summary).Keys);
        }

        [Fact]
        public void GenerateBillingSummary_Estimated_ChargesPurchasedDevicesWithoutAllocationOnlyForEndCustomers()
        {
            // A purchased device with no allocation history, bought before the period under the
            // account's Sage reference and partner.
            Sql("INSERT INTO odoo_sage_purchased_device VALUES (@sage, @serial, '2023-06-01', @p)", ("@sage", "S" + tag), ("@serial", tag + "-P1"), ("@p", partnerId));
            Account();
            History(tag + "-D1", 1, new DateTime(2024, 1, 10));

            var (status, summary) = Summary(1);

            Assert.Equal(HttpStatusCode.OK, status);
            var charges = Charges(summary);
            Assert.Equal(10, charges[tag + "-P1 1-31"]);
            Assert.Equal(10, charges[tag + "-D1 1-31"]); // estimated: the whole period, whatever the history
            // Estimated summaries use "-PF" where actual ones use "-AF".
            Assert.StartsWith("S" + tag + "-PF", (string)summary["Summary"]["ReferenceName"]);

            using (var db = new BillingContext())
            {
                // Making the entity a reseller drops the purchased device from the next estimated
                // summary, while the allocated D1 stays.
                db.FinancialEntities.Single(w => w.Id == financialEntityId).ResellerId = 7;
                db.SaveChanges();
            }
            Assert.Equal(new[] { tag + "-D1 1-31" }, Charges(Summary(1).Body).Keys);
        }

        [Fact]
        public void GenerateBillingSummary_Rerun_ReplacesTheChargesOfTheSameKindOnly()
        {
            Account();
            History(tag + "-D1", 1, new DateTime(2023, 12, 1));
            // One estimated run and two actual runs. The repeated actual run must replace its own
            // rows and leave the estimated row in place, so each kind ends with exactly one row.
            Summary(1);
            Summary(2);

            Summary(2);

            using var db = new BillingContext();
            Assert.Equal(1, db.UsageDetails.Count(w => w.CompanySerial == tag + "-D1" && w.IsActual == "ACTUAL"));
            Assert.Equal(1, db.UsageDetails.Count(w => w.CompanySerial == tag + "-D1" && w.IsActual == "ESTIMATED"));
        }

        [Fact]
        public void BillingJobs_OfAnUnknownBillingAccount_AreRefused()
        {
            // Account is never called, so the tag matches no billing account and every job must be
            // refused with 400.
            var (summary, summaryBody) = Post("GenerateBillingSummary", new { billingAccountId = tag, startDate = "2024-01-01", endDate = "2024-01-31", isActual = 2 });
            var (transaction, _) = Post("AddTransaction", new { billingAccountId = tag, PaymentAmount = 1, transactionType = 2 });
            var (payment, _) = Post("AddPayment", new { ServerGuid = tag, CompanyId = companyId, FinancialEntityId = 1, Amount = 1, TransactionNumber = tag + "-P2", SageType = 1 });

            Assert.Equal(HttpStatusCode.BadRequest, summary);
            Assert.Contains("Billing account not found", summaryBody);
            Assert.Equal(HttpStatusCode.BadRequest, transaction);
            Assert.Equal(HttpStatusCode.BadRequest, payment);
            // The refused payment must still be logged, with TransactionStatus Failed.
            Assert.Contains(ProgramFixture.StandInLogs("21"), l => (string)l["TransactionNumber"] == tag + "-P2" && (string)l["TransactionStatus"] == "Failed");
        }

        [Fact]
        public void CompanyDeviceUsageBill_GivesADetailPerSubscriptionOfTheMonth_PricedOnTheBasePlanWhenItsOwnHasNoPrice()
        {
            DateTime month = DateTime.UtcNow.AddMonths(-1);
            DateTime start = new DateTime(month.Year, month.Month, 1);
            DateTime end = start.AddMonths(1);
            long basePlan = SupportPlan(0, 1m);
            long ownPlan = SupportPlan(basePlan, null);
            long otherPlan = SupportPlan(0, 3m);
            // The company moves from ownPlan to otherPlan on the 11th. ownPlan has no price, so
            // its 10 days use its base plan's price of 1, and the rest of the month uses 3. A
            // 30-day month gives 10 + 3 × 20 = 70.
            Subscription(ownPlan, start.AddYears(-1), start.AddDays(10));
            Subscription(otherPlan, start.AddDays(10), null);
            using (var db = new RetailCamControlPanelContext())
            {
                db.DeviceUsages.Add(new DeviceUsages { CompanyId = companyId, DeviceSerial = tag + "-D1", ProductType = 1, StartedUtcDateTime = start.AddYears(-1) });
                db.SaveChanges();
            }

            var (status, body) = Post("CompanyDeviceUsageBill", new { companyId, month = month.Month });

            Assert.Equal(HttpStatusCode.OK, status);
            var bill = JObject.Parse(body);
            // Details are sorted by start time so the ownPlan span comes first.
            var details = Assert.Single(bill["DeviceUsageDetail"])["UsageDetail"].OrderBy(d => (DateTime)d["StartedUtcDateTime"]).ToList();
            Assert.Equal(2, details.Count);
            Assert.Equal((ownPlan, 1m, 10), ((long)details[0]["SupportServicePlanId"], (decimal)details[0]["Price"], (int)details[0]["TotalDurationInDays"]));
            Assert.Equal((otherPlan, 3m, (end - start).Days - 10), ((long)details[1]["SupportServicePlanId"], (decimal)details[1]["Price"], (int)details[1]["TotalDurationInDays"]));
            Assert.Equal(10 + 3 * ((end - start).Days - 10), (double)bill["TotalAmount"]);
        }

        [Fact]
        public void SubscribeAndUnsubscribe_RefuseWhatIsAlreadySo()
        {
            long plan = SupportPlan(0, 1m);

            // Order matters here. Unsubscribing with no subscription comes first, then two
            // Subscribes to the same plan and one to plan -1. Only the first Subscribe may store a
            // row.
            var (unsubscribedFirst, _) = Post("Unsubscribe", new { ServerGuid = tag, CompanyId = companyId, SubscriptionPlanId = plan });
            Post("Subscribe", new { ServerGuid = tag, CompanyId = companyId, SubscriptionPlanId = plan });
            var (subscribedTwice, body) = Post("Subscribe", new { ServerGuid = tag, CompanyId = companyId, SubscriptionPlanId = plan });
            var (unknownPlan, _) = Post("Subscribe", new { ServerGuid = tag, CompanyId = companyId, SubscriptionPlanId = -1 });

            Assert.Equal(HttpStatusCode.BadRequest, unsubscribedFirst);
            Assert.Equal(HttpStatusCode.BadRequest, subscribedTwice);
            Assert.Contains("already subscribed", body);
            Assert.Equal(HttpStatusCode.BadRequest, unknownPlan);
            Assert.Single(Subscriptions());
        }

        [Fact]
        public void ConsumeCredit_ConsumesACreditOnce_AndOnlyForItsOwnEntity()
        {
            Post("AddCredit", new { Type = 1, Quantity = 1, EntityType = 1, EntityTypeId = tag });
            long creditId;
            using (var db = new BillingContext())
            {
                creditId = db.Credits.Single(w => w.EntityTypeId == tag).Id;
            }

            // The wrong-entity attempt comes first, so its refusal cannot come from the credit
            // having been consumed already.
            var (otherEntity, _) = Post("ConsumeCredit", new { CreditId = creditId, EntityType = 1, EntityTypeId = tag + "-other" });
            var (first, _) = Post("ConsumeCredit", new { CreditId = creditId, EntityType = 1, EntityTypeId = tag });
            var (second, body) = Post("ConsumeCredit", new { CreditId = creditId, EntityType = 1, EntityTypeId = tag });

            Assert.Equal(HttpStatusCode.BadRequest, otherEntity);
            Assert.Equal(HttpStatusCode.OK, first);
            Assert.Equal(HttpStatusCode.BadRequest, second);
            Assert.Contains("already consumed", body);
        }

        [Fact]
        public void AddCredit_RefusesUnknownTypesAndQuantitiesBelowOne()
        {
            // Type 9 and quantity 0 must both be refused, and neither may leave a credit row
            // behind.
            var (unknownType, _) = Post("AddCredit", new { Type = 9, Quantity = 1, EntityType = 1, EntityTypeId = tag });
            var (noQuantity, _) = Post("AddCredit", new { Type = 1, Quantity = 0, EntityType = 1, EntityTypeId = tag });

            Assert.Equal(HttpStatusCode.BadRequest, unknownType);
            Assert.Equal(HttpStatusCode.BadRequest, noQuantity);
            using var db = new BillingContext();
            Assert.Empty(db.Credits.Where(w => w.EntityTypeId == tag));
        }
    }
}
