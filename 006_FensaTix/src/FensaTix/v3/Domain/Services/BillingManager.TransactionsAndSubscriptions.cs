/*
 * Runs billing work on per-account ledgers and on company subscriptions. Money moves through the
 * private AddTransaction, which applies a signed amount to the account balance, stamps that
 * balance on the transaction row, saves both and logs the change. The public AddTransaction and
 * AddPayment reach it after finding the account, and GenerateStatement recomputes balances from
 * the stored rows with the same SignedAmount rule. A subscription is running while its
 * EndedUtcDateTime is null: Subscribe ends every running subscription of the company before
 * creating the new one, and Unsubscribe ends only those of the named plan. Payment and
 * subscription activity goes to the Operations service through LogActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Database.Billing;
using FensaTix.Repository.Billing;
using FensaTix.Repository.CentralServerControl;
using FensaTix.Repository.RetailCamControlPanel;
using FensaTix.Utility;
using FensaTix.v3.Domain.Objects;
using VelbeMex.Enums;
using VelbeMex.ViewModel;

namespace FensaTix.v3.Domain.Services
{
    /// <summary>
    /// The billing jobs of the v3 Billing controller: billing summaries, transactions and statements of a billing
    /// account, device usage bills, support service plans and subscriptions of a company, and payments.
    /// </summary>
    public partial class BillingManager
    {
        /// <summary>
        /// Each repository is created once, in the constructor, and reused by every method of the
        /// instance.
        /// </summary>
        private readonly BillingAccountRepository _billingAccountRepository;
        private readonly PlanRepository _planRepository;
        private readonly SubscriptionDetailRepository _subscriptionDetailRepository;
        private readonly FinancialEntitiesRepository _financialEntitiesRepository;
        private readonly FinancialEntitySiteLinkRepository _financialEntitySiteLinkRepository;
        private readonly RCCP_AllCounterAllocationHistoriesRepository _allCounterAllocationHistoriesRepository;
        private readonly CSC_AllServerCompaniesRepository _allServerCompaniesRepository;
        private readonly UsageDetailRepository _usageDetailRepository;
        private readonly TransactionRepository _transactionRepository;
        private readonly BillingSummaryRepository _billingSummaryRepository;
        private readonly RCCP_CompanyDeviceUsageBillsRepository _companyDeviceUsageBillsRepository;

        public BillingManager()
        {
            _billingAccountRepository = new BillingAccountRepository();
            _planRepository = new PlanRepository();
            _subscriptionDetailRepository = new SubscriptionDetailRepository();
            _financialEntitiesRepository = new FinancialEntitiesRepository();
            _financialEntitySiteLinkRepository = new FinancialEntitySiteLinkRepository();
            _allCounterAllocationHistoriesRepository = new RCCP_AllCounterAllocationHistoriesRepository();
            _allServerCompaniesRepository = new CSC_AllServerCompaniesRepository();
            _usageDetailRepository = new UsageDetailRepository();
            _transactionRepository = new TransactionRepository();
            _billingSummaryRepository = new BillingSummaryRepository();
            _companyDeviceUsageBillsRepository = new RCCP_CompanyDeviceUsageBillsRepository();
            _deviceUsageRepository = new RCCP_DeviceUsageRepository();
            _supportServicePlanRepository = new RCCP_SupportServicePlanRepository();
            _productSupportServicePriceRepository = new RCCP_ProductSupportServicePriceRepository();
            _companySupportContractSubscriptionsRepository = new RCCP_CompanySupportContractSubscriptionsRepository();
        }

        /// <summary>
        /// Charges the account's devices over the period (isActual: 1 estimated, 2 actual; rows of the same kind in the
        /// period are replaced) and keeps their total as a billing summary under a new reference name.
        /// </summary>
        public object GenerateBillingSummary(Objects.Billing billing, DateTime startDate, DateTime endDate, int isActual)
        {
            // Called only for its check: it throws a 404 when the account is missing, before any
            // usage is generated.
            GetBillingAccount(billing);
            var billingVM = new BillingVM { billingAccount = billing, StartDate = startDate, EndDate = endDate, IsActual = (EstimatedEnum)isActual };
            List<UsageDetails> usageDetails = GenerateUsageDetail(billingVM);

            // IsActual is stored as the enum member's name, and a missing currency is stored as an
            // empty string.
            var summary = new BillingSummaries
            {
                BillingAccountId = billing.Id,
                StartDate = startDate,
                EndDate = endDate,
                IsActual = billingVM.IsActual.ToString(),
                TotalAmount = RoundUpToTwoDecimalPlaces(usageDetails.Sum(s => s.ChargablePrice)),
                Currency = billing.Currency ?? "",
                CreatedUtcDateTime = DateTime.UtcNow
            };
            // The summary is created first because its generated Id is part of the reference name;
            // a second Update then stores that name.
            _billingSummaryRepository.Create(summary);
            // TryParse ignores case. When PaymentMode is null or is not a BillingType name,
            // billingType is left at the enum's default value and the reference name is still
            // built.
            Enum.TryParse(billing.PaymentMode, true, out BillingType billingType);
            summary.ReferenceName = GenerateReferenceName(billing, billingType, billingVM.IsActual, summary.Id);
            _billingSummaryRepository.Update(summary);

            Log(new BillingActivityLogVM
            {
                EntityType = (int)EntityType.BillingSummary,
                EntityId = summary.Id.ToString(),
                Message = $"Billing summary {summary.ReferenceName} of billing account {billing.Id}: {usageDetails.Count} charges, {summary.TotalAmount} {summary.Currency}",
                Detail = summary.Serialize(false),
                CreatedUtcDateTime = DateTime.UtcNow
            });
            // Gives back the saved summary together with the charges it totals.
            return new { Summary = summary, UsageDetails = usageDetails };
        }

        /// <summary>
        /// Debits or credits the account and keeps the transaction with the balance it leaves.
        /// </summary>
        public object AddTransaction(TransactionType transactionType, Objects.Billing billing, double amount, string description, string reference)
        {
            // The account is loaded, or a 404 is thrown, before the shared private overload
            // updates the balance.
            return AddTransaction(GetBillingAccount(billing), transactionType, amount, description, reference);
        }

        /// <summary>
        /// The account's transactions of the days from startDate to endDate, with the balance before and after them,
        /// and the billing summaries of the period; the account's last statement date becomes endDate.
        /// </summary>
        public object GenerateStatement(Objects.Billing billing, DateTime startDate, DateTime endDate)
        {
            BillingAccounts account = GetBillingAccount(billing);
            // The period covers whole days: from is startDate's midnight and until is the midnight
            // after endDate. For 1 to 31 March, every transaction before 1 April 00:00 counts.
            DateTime from = startDate.Date;
            DateTime until = endDate.Date.AddDays(1);
            // Everything before until is loaded once. Transactions before from make the opening
            // balance and the rest become the statement lines.
            List<Transactions> transactions = _transactionRepository.GetWhere(w => w.BillingAccountId == account.Id && w.CreatedUtcDateTime < until);
            // The opening balance is recomputed from the rows, not read from AccountBalance: a
            // credit of 100 and a debit of 30 give 70.
            double openingBalance = transactions.Where(w => w.CreatedUtcDateTime < from).Sum(SignedAmount);
            // Ties on timestamp are broken by Id so that the lines keep a stable order.
            List<Transactions> lines = transactions.Where(w => w.CreatedUtcDateTime >= from).OrderBy(o => o.CreatedUtcDateTime).ThenBy(o => o.Id).ToList();
            // Only summaries lying wholly within the days are listed; one that starts before from,
            // or ends on or after until, is left out.
            List<BillingSummaries> summaries = _billingSummaryRepository.GetWhere(w => w.BillingAccountId == account.Id && w.StartDate >= from && w.EndDate < until);

            // Producing a statement also writes to the account: LastStatementDate becomes endDate
            // as given, time of day included.
            account.LastStatementDate = endDate;
            _billingAccountRepository.Update(account);
            // ClosingBalance is the opening balance plus the signed sum of the lines, so an
            // opening 70 followed by a debit of 20 closes at 50. The Balance stored on each
            // transaction is not used.
            return new
            {
                BillingAccountId = account.Id,
                billing.CompanyName,
                billing.Currency,
                StartDate = startDate,
                EndDate = endDate,
                OpeningBalance = RoundUpToTwoDecimalPlaces(openingBalance),
                Transactions = lines,
                BillingSummaries = summaries,
                ClosingBalance = RoundUpToTwoDecimalPlaces(openingBalance + lines.Sum(SignedAmount))
            };
        }

        /// <summary>
        /// The company's device usage bill of the latest month numbered month (1 to 12; the current month or before):
        /// each device's usage under each subscription of the month, priced per day by the plan's support price.
        /// </summary>
        public object GenerateCompanyDeviceUsageBill(long companyId, int month)
        {
            DateTime now = DateTime.UtcNow;
            // A month outside 1 to 12 makes the DateTime constructor throw.
            DateTime periodStart = new DateTime(now.Year, month, 1);
            // A month that has not started yet this year means the same month of last year. In
            // March, month 5 gives May of last year and month 3 gives this March.
            if (periodStart > now) periodStart = periodStart.AddYears(-1);

            // An existing bill row for the company and period start is reused, so asking for the
            // same month again adds no row.
            CompanyDeviceUsageBills bill = _companyDeviceUsageBillsRepository.GetOne(w => w.CompanyId == companyId && w.PeriodStartUtcDateTime == periodStart);
            if (bill == null)
            {
                bill = new CompanyDeviceUsageBills { CompanyId = companyId, PeriodStartUtcDateTime = periodStart, PeriodEndUtcDateTime = periodStart.AddMonths(1) };
                _companyDeviceUsageBillsRepository.Create(bill);
            }

            CompanyDeviceUsageBillVM billVM = GetCompanyDeviceUsageBillMapper().Map<CompanyDeviceUsageBillVM>(bill);
            // CreatedUtcDateTime and Month are set after mapping. The total is worked out from the
            // mapped DeviceUsageDetail on each call, not read from the stored bill.
            billVM.CreatedUtcDateTime = now;
            billVM.Month = month;
            billVM.TotalAmount = (double)CalculateTotalAmount(billVM.DeviceUsageDetail);
            return billVM;
        }

        /// <summary>
        /// A new support service plan of the company, based on the plan BasePlanId.
        /// </summary>
        public object AddSubcriptionPlan(AddSubcriptionPlanPayload payload)
        {
            var plan = new SupportServicePlans
            {
                ServerGuid = payload.ServerGuid,
                CompanyId = payload.CompanyId,
                Name = payload.SubscriptionPlanName,
                BasePlanId = payload.BasePlanId
            };
            // The plan row is created with the payload's values as given, and that same object is
            // returned.
            _supportServicePlanRepository.Create(plan);
            return plan;
        }

        /// <summary>
        /// Subscribes the company to the plan from now on; the subscription it was running ends now.
        /// </summary>
        public void Subscribe(SubscribeSubcriptionPlanPayload payload)
        {
            // The plan must exist before any running subscription is touched.
            if (GetSupportServicePlanById(payload.SubscriptionPlanId) == null)
            {
                throw new Exception("Subscription plan not found");
            }
            List<CompanySupportContractSubscriptions> running = GetRunningSubscriptions(payload);
            // Subscribing again to a plan that is already running is refused, so the same plan is
            // never ended and restarted here.
            if (running.Any(w => w.PlanId == payload.SubscriptionPlanId))
            {
                throw new Exception("The company is already subscribed to this plan");
            }

            // One timestamp is both the end of the old subscriptions and the start of the new one,
            // so there is no gap or overlap between them.
            DateTime now = DateTime.UtcNow;
            // Every running subscription of the company ends, whatever its plan, so after this
            // call only the new one is running.
            foreach (var subscription in running)
            {
                subscription.EndedUtcDateTime = now;
                _companySupportContractSubscriptionsRepository.Update(subscription);
            }
            _companySupportContractSubscriptionsRepository.Create(new CompanySupportContractSubscriptions
            {
                ServerGuid = payload.ServerGuid,
                CompanyId = payload.CompanyId,
                PlanId = payload.SubscriptionPlanId,
                StartedUtcDateTime = now
            });
            // The log is written only after all updates and the create have gone through; an
            // exception above skips it.
            LogSubscription(payload, payload.SubscriptionPlanId, SubscriptionActionEnum.Subscribe);
        }

        /// <summary>
        /// Ends now the company's running subscription to the plan.
        /// </summary>
        public void Unsubscribe(UnsubscribeSubcriptionPlanPayload payload)
        {
            // Only running rows of the named plan are ended; the company's other plans keep
            // running.
            List<CompanySupportContractSubscriptions> running = GetRunningSubscriptions(payload).Where(w => w.PlanId == payload.SubscriptionPlanId).ToList();
            if (running.Count == 0)
            {
                throw new Exception("The company is not subscribed to this plan");
            }
            foreach (var subscription in running)
            {
                // Each ended row reads DateTime.UtcNow on its own, unlike the shared timestamp in
                // Subscribe.
                subscription.EndedUtcDateTime = DateTime.UtcNow;
                _companySupportContractSubscriptionsRepository.Update(subscription);
            }
            LogSubscription(payload, payload.SubscriptionPlanId, SubscriptionActionEnum.Unsubscribe);
        }

        /// <summary>
        /// Credits the payment to the billing account of the financial entity on the server (a transaction that goes
        /// to Sage's log), and logs the payment with its outcome.
        /// </summary>
        public void AddPayment(AddPaymentPayload payload)
        {
            // The activity record is built first so that the same record is logged on success or
            // failure.
            var paymentActivity = new PaymentActivityVM
            {
                Serverguid = payload.ServerGuid,
                CompanyId = payload.CompanyId,
                FinancialEntityId = payload.FinancialEntityId,
                Amount = payload.Amount,
                TransactionNumber = payload.TransactionNumber,
                SageType = (long)payload.SageType,
                PaymentAction = (long)PaymentActionEnum.AddPayment,
                CreatedUtcDateTime = DateTime.UtcNow
            };
            try
            {
                string financialEntityId = payload.FinancialEntityId.ToString();
                // The account is matched on the server and on EntityId, which holds the financial
                // entity id as text; hence the ToString above.
                BillingAccounts account = _billingAccountRepository.GetOne(w => w.ServerGuid == payload.ServerGuid && w.EntityId == financialEntityId);
                if (account == null)
                {
                    throw new Exception("Billing account not found");
                }
                // A payment is posted as a credit, with the description Payment and the
                // transaction number as its reference.
                AddTransaction(account, TransactionType.CREDIT, (double)payload.Amount, "Payment", payload.TransactionNumber);
                paymentActivity.TransactionStatus = PaymentTransactionStatus.Success.ToString();
                paymentActivity.Message = $"Payment {payload.TransactionNumber} of {payload.Amount} to billing account {account.Id}";
            }
            catch (Exception ex)
            {
                // On failure the payment is logged as Failed with the exception message. The
                // exception is then rethrown with its stack intact, so the caller still sees it.
                paymentActivity.TransactionStatus = PaymentTransactionStatus.Failed.ToString();
                paymentActivity.Message = ex.Message;
                LogActivity(LogType.PaymentActivity, paymentActivity);
                throw;
            }
            // This log call sits after the try block, so an error inside it is not caught and
            // logged as a failed payment.
            LogActivity(LogType.PaymentActivity, paymentActivity);
        }

        /// <summary>
        /// The account of the billing object (its Id), which must be kept in the billing database.
        /// </summary>
        private BillingAccounts GetBillingAccount(Objects.Billing billing)
        {
            // An empty or null Id skips the lookup and ends in the same 404 as an unknown id.
            BillingAccounts account = billing.Id.IsNullOrEmpty() ? null : _billingAccountRepository.GetOne(w => w.Id == billing.Id);
            if (account == null)
            {
                throw new TORTELIOException.TORTELIOException("Billing account not found", 404);
            }
            return account;
        }

        private object AddTransaction(BillingAccounts account, TransactionType transactionType, double amount, string description, string reference)
        {
            // Enum.IsDefined rejects an integer cast to TransactionType that names no member,
            // before anything is written.
            if (!Enum.IsDefined(typeof(TransactionType), transactionType))
            {
                throw new TORTELIOException.InvalidTypeException("Unknown transaction type", transactionType.ToString());
            }
            var transaction = new Transactions
            {
                BillingAccountId = account.Id,
                TransactionType = (int)transactionType,
                Amount = amount,
                Description = description,
                Reference = reference,
                CreatedUtcDateTime = DateTime.UtcNow
            };
            // The new balance is rounded and copied to the transaction, so each row records the
            // balance right after it. A balance of 50 with a debit of 20 leaves 30 on both the
            // account and the row.
            account.AccountBalance = RoundUpToTwoDecimalPlaces(account.AccountBalance + SignedAmount(transaction));
            transaction.Balance = account.AccountBalance;
            // The account is updated before the transaction row is created; the two saves are
            // separate calls.
            _billingAccountRepository.Update(account);
            _transactionRepository.Create(transaction);

            Log(new BillingActivityLogVM
            {
                EntityType = (int)EntityType.BillingAccount,
                EntityId = account.Id,
                Message = $"{transactionType} of {amount} ({reference}): balance {account.AccountBalance}",
                Detail = transaction.Serialize(false),
                CreatedUtcDateTime = DateTime.UtcNow
            });
            // Returned as object so that the public overload can pass it straight back.
            return transaction;
        }

        /// <summary>
        /// The amount as it changes the balance: a credit adds, a debit takes away.
        /// </summary>
        private static double SignedAmount(Transactions transaction)
        {
            // Any type other than CREDIT counts as a debit and is subtracted.
            return transaction.TransactionType == (int)TransactionType.CREDIT ? transaction.Amount : -transaction.Amount;
        }

        private List<CompanySupportContractSubscriptions> GetRunningSubscriptions(SubcriptionPlanPayload payload)
        {
            // A running subscription is one with no end time; the plan is not part of this filter.
            return _companySupportContractSubscriptionsRepository.GetWhere(w => w.ServerGuid == payload.ServerGuid && w.CompanyId == payload.CompanyId && w.EndedUtcDateTime == null);
        }

        private void LogSubscription(SubcriptionPlanPayload payload, long subscriptionPlanId, SubscriptionActionEnum action)
        {
            LogActivity(LogType.SubscriptionActivity, new SubscriptionActivityVM
            {
                SubscriptionPlanId = subscriptionPlanId,
                Serverguid = payload.ServerGuid,
                CompanyId = payload.CompanyId,
                SubscriptionAction = (long)action,
                Message = $"{action} company {payload.CompanyId} of server {payload.ServerGuid} to plan {subscriptionPlanId}",
                CreatedUtcDateTime = DateTime.UtcNow
            });
        }

        /// <summary>
        /// Sends an activity log to the Operations log of its type.
        /// </summary>
        private static void LogActivity(LogType logType, LogBaseVM logVM)
        {
            // The log type's numeric value goes in the query string of the Operations project's
            // Log endpoint.
            string url = $"{TORTELIOUtility.GetProjectURL((int)DataManagerAPI.EnumItem.ProjectURL.Operations)}/Log?logType={(int)logType}";
            TORTELIOUtility.PostUsingAPICall<object>(url, logVM);
        }

        /// <summary>
        /// The monthly prices of the Odoo partner (the pricing cube's rows of that partner).
        /// </summary>
        private IEnumerable<OdooPricingSettingVM> GetAllPricingList(string odooPartnerId)
        {
            // The single filter keeps pricing rows whose OdooPartnerId equals the given partner
            // id.
            var filters = new List<object> { new And<string, string, List<string>>("odoo_pricing_setting_rule_3.OdooPartnerId", "equals", new List<string> { odooPartnerId }) };
            return Cube.GetBasicPricingList(filters);
        }

        /// <summary>
        /// The devices the Odoo partners bought (the purchased-device cube's rows of those partners).
        /// </summary>
        private List<OdooSagePurchasedVM> GetOdooSagePurchasedDevice(List<string> partnerIds)
        {
            // Cube members are named with the cube name as prefix, and the filter, the dimensions
            // and the row reads below all use that form.
            string cube = "odoo_sage_purchased_device";
            var query = new CubeQuery
            {
                filters = new List<object> { new And<string, string, List<string>>(cube + ".OdooPartnerId", "equals", partnerIds) },
                dimensions = new List<string> { cube + ".SageReferenceId", cube + ".CompanySerial", cube + ".PurchaseDate", cube + ".OdooPartnerId" },
                measures = new List<string>(),
                limit = 0,
            };
            // An error field in the answer becomes an exception carrying its text.
            var answer = CubeUtility.CallApi(query);
            if (answer["error"] != null)
            {
                throw new Exception(answer["error"].ToString());
            }
            // Each data row becomes one OdooSagePurchasedVM, read by the same prefixed keys listed
            // in the dimensions.
            return answer["data"].Select(row => new OdooSagePurchasedVM
            {
                SageReferenceId = (string)row[cube + ".SageReferenceId"],
                CompanySerial = (string)row[cube + ".CompanySerial"],
                PurchaseDate = (DateTime)row[cube + ".PurchaseDate"],
                OdooPartnerId = (long)row[cube + ".OdooPartnerId"]
            }).ToList();
        }
    }
}
