/*
 * Builds and stores per-device usage charges for one billing account over a billing period. The
 * view model's IsActual value decides whether the rows are estimated or actual. The account's plan
 * is resolved first. The account's devices are then gathered from counter allocation histories,
 * either through the branches linked to a branch-type financial entity or through the companies of
 * a company-type account on the same server. Existing rows of the same kind inside the period are
 * deleted before new ones are built, so rerunning a period replaces rows rather than adding to
 * them. Each price is a monthly price for the currency, or a fixed fallback, prorated by the share
 * of the period a device covers and multiplied by the month count, and all rows are saved in one
 * CreateRange call and returned.
 */
using FensaTix.Database.Billing;
using FensaTix.Database.ResellerPortal;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository.Billing;
using FensaTix.Repository.ResellerPortal;
using FensaTix.Repository.RetailCamControlPanel;
using VelbeMex.Enums;
using VelbeMex.ViewModel;
using Microsoft.EntityFrameworkCore.Internal;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace FensaTix.v3.Domain.Services
{
    public partial class BillingManager
    {
        /// <summary>
        /// The view model's billingAccount must be set, because its Id, OdooPartnerId and Currency
        /// are read directly. The monthDifference computed from StartDate and EndDate multiplies
        /// every price built below, so a two-month period doubles each full-period charge.
        /// </summary>
        private List<UsageDetails> GenerateUsageDetail(BillingVM usageDetailVM)
        {
            // Collects every row built below and is returned even when empty. A null view model
            // skips all reads, deletions and writes and returns this empty list.
            List<UsageDetails> usageDetails = new List<UsageDetails>();

            if(usageDetailVM != null)
            {
                //Months
                int monthDifference = GetMonthDifference(usageDetailVM.StartDate, usageDetailVM.EndDate);

                // The enum's name as text is both the filter for deleting old rows and the value
                // stamped on every new row, including rows built in the actual branch. This keeps
                // estimated and actual rows for the same period apart.
                string Estimated = usageDetailVM.IsActual.ToString();

                //get default price
                double defaultPrice = 8.5;

                // The account is read back from the repository by the Id carried on the view
                // model. The stored row supplies EntityId, EntityType and ServerGuid, while
                // OdooPartnerId and Currency are still read from the view model's copy.
                var billingAccount = _billingAccountRepository.GetWhere(s => s.Id == usageDetailVM.billingAccount.Id).FirstOrDefault();

                // Reassigned from priceSetting before any price is computed, so this empty
                // instance is only a starting value.
                OdooPricingSettingVM getThePricing = new OdooPricingSettingVM();

                // Stays empty when the account's EntityType is neither Branch nor Company, which
                // leaves no allocated devices to bill.
                List<AllCounterAllocationHistories> totalAllocationListData = new List<AllCounterAllocationHistories>();

                // Plan lookup order: first the plan tied to this account; failing that, the first
                // plan with no account at all. An account plan that names a BasePlanId is then
                // swapped for that base plan. The resolved plan's Id goes into PlanId on each new
                // row, or an empty string when none is found.
                var getAccountPlan = _planRepository.GetWhere(s => s.BillingAccountId == billingAccount.Id).FirstOrDefault();

                if (getAccountPlan == null)
                {
                    getAccountPlan = _planRepository.GetWhere(s => s.BillingAccountId == null).FirstOrDefault();
                }
                else
                {
                    // Both null and empty BasePlanId count as having no base plan, so the
                    // account's own plan is kept.
                    if (getAccountPlan.BasePlanId != null && getAccountPlan.BasePlanId != "")
                    {
                        getAccountPlan = _planRepository.GetWhere(s => s.Id == getAccountPlan.BasePlanId).FirstOrDefault();
                    }
                }

                #region Management of Plan
                //Get subscription Info
                var subscriptionList = _subscriptionDetailRepository.GetWhere(s => s.BillingAccountId == billingAccount.Id && (s.EndDate >= DateTime.UtcNow || s.EndDate == null)).ToList();

                // These are the plan ids of subscriptions still open when the method runs: EndDate
                // today or later, or no EndDate. The filter compares against the current UTC time,
                // not the billing period.
                var planList = subscriptionList.Select(s => s.PlanId).ToList();

                if (planList.Count == 0 || planList == null)
                {
                    // With no open subscription, the resolved plan's BasePlanId is added instead.
                    // If the plan was already swapped for its base plan above, this reads the base
                    // plan's own BasePlanId.
                    if(getAccountPlan != null && getAccountPlan.BasePlanId != "")
                    {
                        planList.Add(getAccountPlan.BasePlanId);
                    }
                }

                // Pricing rows for the view model's Odoo partner, kept to products whose name
                // contains Month. The Where is deferred, so each later lookup by currency
                // re-filters the list GetAllPricingList returned here without calling it again.
                var priceSetting = GetAllPricingList(usageDetailVM.billingAccount.OdooPartnerId.ToString()).Where(s => s.ProductName.Contains("Month"));

                #endregion

                List<OdooSagePurchasedVM> newAllocation = new List<OdooSagePurchasedVM>();

                if (billingAccount != null)
                {
                    // True when the account's financial entity has a non-zero ResellerId. When no
                    // entity matches, FirstOrDefault on a bool gives false and the account is
                    // priced as an end customer.
                    bool reseller = _financialEntitiesRepository.GetWhere(s => s.Id.ToString() == billingAccount.EntityId).Select(s => s.ResellerId != 0).FirstOrDefault();

                    #region Getting Allocation List of the Counter
                    // The two entity types find devices differently, and any other type adds none.
                    // Rows with an empty CounterCompanySerial are dropped in both cases, because
                    // the serial is the key every later step groups, deletes and bills by.
                    switch (billingAccount.EntityType)
                    {
                        case (int)AccountTypeEnum.Branch:

                            //Get CompanyId
                            var financialEntities = _financialEntitiesRepository.GetWhere(s => s.Id.ToString() == billingAccount.EntityId).FirstOrDefault();

                            // With no matching financial entity, the list stays empty and no
                            // allocated devices are billed.
                            if (financialEntities != null)
                            {
                                // These are the branch ids linked to this financial entity. A
                                // history row counts only if its branch is among them and its
                                // CompanyId and ServerGuid both match the entity's.
                                var getBranches = _financialEntitySiteLinkRepository.GetWhere(s => s.FinancialEntityId.ToString() == billingAccount.EntityId).Select(s => s.BranchId).ToList();

                                totalAllocationListData = _allCounterAllocationHistoriesRepository.GetWhere(s => getBranches.Contains(s.BranchId)
                                                && s.CompanyId == financialEntities.CompanyId && s.ServerGuid == financialEntities.ServerGuid
                                                && s.CounterCompanySerial != "").ToList();
                            }

                            break;
                        case (int)AccountTypeEnum.Company:

                            // For a company-type account, EntityId is read as a number and matched
                            // against the ResellerId of the companies on the account's server.
                            // Histories of every such company on the same ServerGuid are then
                            // collected.
                            var allServerCompanyIds = _allServerCompaniesRepository.GetWhere(s => s.ServerGuid == billingAccount.ServerGuid
                                                            && s.ResellerId == Convert.ToInt64(billingAccount.EntityId)).Select(s => s.CompanyId).ToList();

                            totalAllocationListData = _allCounterAllocationHistoriesRepository.GetWhere(s => s.ServerGuid == billingAccount.ServerGuid
                                                            && allServerCompanyIds.Contains(s.CompanyId)
                                                            && s.CounterCompanySerial != "").ToList();

                            break;
                    }

                    #endregion

                    #region Getting Device that have allocate or have subscription
                    // Serials excluded from actual billing; the estimated branch does not consult
                    // this list.
                    List<string> toRemoveDevices = new List<string>();

                    if (totalAllocationListData != null)
                    {
                        // One entry per device serial. This list drives the exclusion checks, the
                        // deletion of old rows and both billing branches.
                        List<string> getAllocatedDevices = totalAllocationListData.Select(s => s.CounterCompanySerial).Distinct().ToList();

                        List<string> getUnallocatedDevices = newAllocation.Select(s => s.CompanySerial).Distinct().ToList();

                        // Each device's own history rows are examined on their own to decide
                        // whether it is dropped from actual billing.
                        for (int i = 0; i < getAllocatedDevices.Count; i++)
                        {
                            //Get AXS About AllCounterAllocationHistories
                            var getAXSFromHistories = totalAllocationListData.Where(s => s.CounterCompanySerial == getAllocatedDevices[i]).ToList();

                            // fromDateHistories holds the device's most recent history row and
                            // endDateHistories its earliest. Neither is null inside the loop,
                            // because each serial came from these same rows.
                            var fromDateHistories = getAXSFromHistories.OrderByDescending(s => s.OccuredDateTime).FirstOrDefault();

                            var endDateHistories = getAXSFromHistories.OrderBy(s => s.OccuredDateTime).FirstOrDefault();

                            if (fromDateHistories != null)
                            {
                                // A device whose latest event is a transfer dated on or before the
                                // period start is excluded from actual billing.
                                if (fromDateHistories.AllocationType == (int)RetailCamControlPanel.Enums.AllocationTypeEnum.transfer && fromDateHistories.OccuredDateTime <= usageDetailVM.StartDate)
                                {
                                    if (!toRemoveDevices.Contains(getAllocatedDevices[i]))
                                    {
                                        toRemoveDevices.Add(getAllocatedDevices[i]);
                                    }
                                }

                                // The same rule applies to a block: if the latest event is a block
                                // at or before StartDate, the device is excluded.
                                if (fromDateHistories.AllocationType == (int)RetailCamControlPanel.Enums.AllocationTypeEnum.blocked && fromDateHistories.OccuredDateTime <= usageDetailVM.StartDate)
                                {
                                    if (!toRemoveDevices.Contains(getAllocatedDevices[i]))
                                    {
                                        toRemoveDevices.Add(getAllocatedDevices[i]);
                                    }
                                }

                                // An unblock excludes the device only when both its earliest and
                                // latest events fall at or after EndDate. For a period ending on
                                // day 30, a lone unblock on day 32 excludes the device, while a
                                // lone unblock on day 10 keeps it.
                                if (fromDateHistories.AllocationType == (int)RetailCamControlPanel.Enums.AllocationTypeEnum.unblocked && endDateHistories.OccuredDateTime >= usageDetailVM.EndDate && fromDateHistories.OccuredDateTime >= usageDetailVM.EndDate)
                                {
                                    if (!toRemoveDevices.Contains(getAllocatedDevices[i]))
                                    {
                                        toRemoveDevices.Add(getAllocatedDevices[i]);
                                    }
                                }
                            }
                        }

                        // Earlier rows of the same kind for these serials are matched only when
                        // their whole window lies inside the period. A row that merely overlaps,
                        // starting before StartDate or ending after EndDate, is not matched and
                        // stays.
                        var getUsageDetail = _usageDetailRepository.GetWhere(s => (getAllocatedDevices.Contains(s.CompanySerial) || getUnallocatedDevices.Contains(s.CompanySerial))
                                            && s.StartDate >= usageDetailVM.StartDate && s.EndDate <= usageDetailVM.EndDate && s.IsActual == Estimated).ToList();


                        if (getUsageDetail.Count() > 0)
                        {
                            // The old rows are removed before any new row is built. A rerun that
                            // finds fewer billable devices therefore leaves fewer rows for the
                            // period.
                            _usageDetailRepository.DeleteRange(getUsageDetail);
                        }

                        // The price type defaults to end customer and becomes reseller when the
                        // financial entity has a reseller. In the estimated branch, only end
                        // customers are charged for purchased devices that have no allocation
                        // history.
                        var getFromIsReseller = VelbeMex.Enums.CustomerPriceType.EndCustomer;

                        if (reseller)
                        {
                            getFromIsReseller = VelbeMex.Enums.CustomerPriceType.Reseller;
                        }

                        #region Estimated
                        // Estimated rows get one row per device spanning the period. They cover
                        // every allocated device, since toRemoveDevices is not applied here, plus,
                        // for end customers, every purchased device with no allocation history.
                        if (usageDetailVM.IsActual == EstimatedEnum.ESTIMATED)
                        {
                            #region Get The List Of Empty Devices no AXS
                            var wantFinancialEntities = _financialEntitiesRepository.GetWhere(s => s.Id.ToString() == billingAccount.EntityId).FirstOrDefault();

                            if (wantFinancialEntities != null)
                            {
                                // Purchased devices are fetched for the financial entity's Odoo
                                // partner. Pricing above was fetched with the partner id on the
                                // view model's billing account.
                                var odooSagePurchasedDevice = GetOdooSagePurchasedDevice(new List<string>
                                    {
                                        wantFinancialEntities.OdooPartnerId.ToString()
                                    });

                                List<string> allocatedDevices = totalAllocationListData.Select(s => s.CounterCompanySerial).Distinct().ToList();

                                // These are purchased serials absent from every allocation
                                // history.
                                List<OdooSagePurchasedVM> unAllocatedDevices = odooSagePurchasedDevice.Where(w => !allocatedDevices.Contains(w.CompanySerial)).ToList();

                                if (getFromIsReseller == CustomerPriceType.EndCustomer)
                                {
                                    foreach (var x in unAllocatedDevices)
                                    {
                                        //To get total Days
                                        int TotalDays = 0;
                                        double totalPrice = 0;

                                        // An unallocated device has no history to take a branch
                                        // from, so its row gets branch id 0 and empty branch code
                                        // and name.
                                        var defaultPair = new DatePairVM
                                        {
                                            BranchId = 0,
                                            BranchCode = "",
                                            BranchName = "",
                                            StartDate = usageDetailVM.StartDate,
                                            EndDate = usageDetailVM.EndDate
                                        };

                                        //Get Correct Start date and end Date
                                        var generateDatePair = GetCorrectPair(defaultPair, usageDetailVM.StartDate, usageDetailVM.EndDate);

                                        //Calculate Days
                                        TotalDays = CalculateDaysByPair(defaultPair, usageDetailVM.StartDate, usageDetailVM.EndDate);

                                        // The price lookup falls back to USD when the account has
                                        // no currency. The row's own Currency is left empty in
                                        // that case, so a row can be priced from a USD entry yet
                                        // carry no currency.
                                        string currency = (!string.IsNullOrEmpty(usageDetailVM.billingAccount.Currency)) ? usageDetailVM.billingAccount.Currency : "USD";

                                        // This pair has no dates or branch. The day count
                                        // CalculateDaysByPair gives for it is the count the code
                                        // treats as the full period: it is compared with TotalDays
                                        // and used as the proration denominator.
                                        var defaultPairForDays = new DatePairVM();

                                        //Get Correct Default For Days
                                        int TotalDaysForDefault = CalculateDaysByPair(defaultPairForDays, usageDetailVM.StartDate, usageDetailVM.EndDate);

                                        // Takes the first Month pricing row in that currency, or
                                        // null when none matches.
                                        getThePricing = priceSetting.Where(s => s.CurrencyName == currency).FirstOrDefault();

                                        // A missing row or a NormalPrice of 0 switches to the
                                        // fixed defaultPrice. The proration is the same either
                                        // way.
                                        if (getThePricing != null && getThePricing.NormalPrice != 0)
                                        {
                                            // When the device's days equal the full-period count,
                                            // it pays the monthly price times monthDifference with
                                            // no proration.
                                            if (TotalDays == TotalDaysForDefault)
                                            {
                                                totalPrice = getThePricing.NormalPrice * monthDifference;
                                                //else get Limited Price
                                            }
                                            else
                                            {
                                                // Partial coverage is prorated. The cast to double
                                                // keeps the ratio fractional, since integer division
                                                // would turn 15/30 into 0. For example, 15 of 30
                                                // days at NormalPrice 10 with monthDifference 2
                                                // gives 0.5 × 10 × 2 = 10.
                                                totalPrice = ((double)TotalDays / TotalDaysForDefault) * getThePricing.NormalPrice * monthDifference;
                                            }
                                        }
                                        else
                                        {
                                            if (TotalDays == TotalDaysForDefault)
                                            {
                                                totalPrice = defaultPrice * monthDifference;
                                            }
                                            else
                                            {
                                                // The fallback price is prorated the same way: 10 of
                                                // 30 days with monthDifference 1 gives 8.5 × 10 / 30
                                                // ≈ 2.8333 before rounding.
                                                totalPrice = ((double)TotalDays / TotalDaysForDefault) * defaultPrice * monthDifference;
                                            }
                                        }

                                        // GetCorrectPair must return both dates, because .Value on
                                        // a null DateTime? throws InvalidOperationException.
                                        // ChargablePrice passes through RoundUpToTwoDecimalPlaces,
                                        // and each row gets a fresh Guid as its Id.
                                        var createByCompanySerial = new UsageDetails
                                        {
                                            Id = Guid.NewGuid().ToString(),
                                            CompanySerial = x.CompanySerial,
                                            StartDate = generateDatePair.StartDate.Value,
                                            EndDate = generateDatePair.EndDate.Value,
                                            PlanId = (getAccountPlan != null) ? getAccountPlan.Id : "",
                                            ChargablePrice = RoundUpToTwoDecimalPlaces(totalPrice),
                                            Currency = (usageDetailVM.billingAccount != null && usageDetailVM.billingAccount.Currency != null) ? usageDetailVM.billingAccount.Currency : "",
                                            IsActual = Estimated,
                                            BranchCode = generateDatePair.BranchCode ?? "",
                                            BranchId = generateDatePair.BranchId == null ? 0 : (long)generateDatePair.BranchId,
                                            BranchName = generateDatePair.BranchName ?? ""
                                        };
                                        // Rows are only collected here; nothing is written until
                                        // the CreateRange call at the end.
                                        usageDetails.Add(createByCompanySerial);
                                    }
                                }

                                // Allocated devices are billed here whether or not they appear in
                                // toRemoveDevices.
                                foreach (var allocate in allocatedDevices)
                                {
                                    //To get total Days
                                    int TotalDays = 0;
                                    double totalPrice = 0;

                                    // Branch fields come from the device's most recent history
                                    // row. The null checks cover a serial with no matching row,
                                    // which gives branch 0 and empty names.
                                    var getLatestAllocation = totalAllocationListData.Where(s => s.CounterCompanySerial == allocate).OrderByDescending(w => w.OccuredDateTime).FirstOrDefault();

                                    var defaultPair = new DatePairVM
                                    {
                                        BranchId = getLatestAllocation?.BranchId ?? 0,
                                        BranchCode = getLatestAllocation != null ? getLatestAllocation.BranchCode : "",
                                        BranchName = getLatestAllocation != null ? getLatestAllocation.BranchName : "",
                                        StartDate = usageDetailVM.StartDate,
                                        EndDate = usageDetailVM.EndDate
                                    };

                                    //Get Correct Start date and end Date
                                    var generateDatePair = GetCorrectPair(defaultPair, usageDetailVM.StartDate, usageDetailVM.EndDate);

                                    //Calculate Days
                                    TotalDays = CalculateDaysByPair(defaultPair, usageDetailVM.StartDate, usageDetailVM.EndDate);

                                    // Uses the same USD fallback for the price lookup as for
                                    // unallocated devices.
                                    string currency = (!string.IsNullOrEmpty(usageDetailVM.billingAccount.Currency)) ? usageDetailVM.billingAccount.Currency : "USD";

                                    var defaultPairForDays = new DatePairVM();

                                    //Get Correct Default For Days
                                    int TotalDaysForDefault = CalculateDaysByPair(defaultPairForDays, usageDetailVM.StartDate, usageDetailVM.EndDate);

                                    // Looked up again for each device with the same currency, so
                                    // every device in this branch gets the same pricing row.
                                    getThePricing = priceSetting.Where(s => s.CurrencyName == currency).FirstOrDefault();

                                    if (getThePricing != null && getThePricing.NormalPrice != 0)
                                    {
                                        if (TotalDays == TotalDaysForDefault)
                                        {
                                            totalPrice = getThePricing.NormalPrice * monthDifference;
                                            //else get Limited Price
                                        }
                                        else
                                        {
                                            totalPrice = ((double)TotalDays / TotalDaysForDefault) * getThePricing.NormalPrice * monthDifference;
                                        }
                                    }
                                    else
                                    {
                                        if (TotalDays == TotalDaysForDefault)
                                        {
                                            totalPrice = defaultPrice * monthDifference;
                                        }
                                        else
                                        {
                                            totalPrice = ((double)TotalDays / TotalDaysForDefault) * defaultPrice * monthDifference;
                                        }
                                    }

                                    // Same row shape as for unallocated devices, but CompanySerial
                                    // is the allocated serial and the branch comes from its latest
                                    // history row.
                                    var createByCompanySerial = new UsageDetails
                                    {
                                        Id = Guid.NewGuid().ToString(),
                                        CompanySerial = allocate,
                                        StartDate = generateDatePair.StartDate.Value,
                                        EndDate = generateDatePair.EndDate.Value,
                                        PlanId = (getAccountPlan != null) ? getAccountPlan.Id : "",
                                        ChargablePrice = RoundUpToTwoDecimalPlaces(totalPrice),
                                        Currency = (usageDetailVM.billingAccount != null && usageDetailVM.billingAccount.Currency != null) ? usageDetailVM.billingAccount.Currency : "",
                                        IsActual = Estimated,
                                        BranchCode = generateDatePair.BranchCode ?? "",
                                        BranchId = generateDatePair.BranchId == null ? 0 : (long)generateDatePair.BranchId,
                                        BranchName = generateDatePair.BranchName ?? ""
                                    };
                                    usageDetails.Add(createByCompanySerial);
                                }
                            }
                            #endregion
                        }
                        #endregion

                        #region Actual
                        // Actual rows cover only devices kept after the transfer, block and
                        // unblock rules. Each device becomes one row per date pair produced from
                        // its history.
                        if (usageDetailVM.IsActual == EstimatedEnum.ACTUAL)
                        {
                            // Fetched once for all devices and matched on the account's currency
                            // with no USD fallback. A null or unmatched currency yields null here,
                            // and every device in this branch is then priced from defaultPrice.
                            getThePricing = priceSetting.Where(s => s.CurrencyName == usageDetailVM.billingAccount.Currency).FirstOrDefault();

                            //Devices that are not transferred or blocked in the period
                            List<string> newAllocatedDevice = getAllocatedDevices.Where(s => !toRemoveDevices.Contains(s)).ToList();

                            for (int i = 0; i < newAllocatedDevice.Count; i++)
                            {
                                //To get total Days
                                int TotalDays = 0;
                                double totalPrice = 0;

                                // GeneratePair walks the history in occurrence order; the rows come in storage order, so they are ordered here.
                                var deviceHistories = totalAllocationListData.Where(s => s.CounterCompanySerial == newAllocatedDevice[i]).OrderBy(s => s.OccuredDateTime).ToList();

                                // Each returned pair yields its own row, with its own dates and
                                // branch fields, priced by that pair's days within the period.
                                var datePairs = GeneratePair(deviceHistories);

                                if (datePairs != null && datePairs.Count() > 0)
                                {
                                    // totalPrice is overwritten for each pair, so each row's price
                                    // reflects only that pair's days. If the full-period count is
                                    // 30, pairs of 10 and 20 days at NormalPrice 9 with
                                    // monthDifference 1 give rows of 3 and 6.
                                    foreach (var pair in datePairs)
                                    {
                                        //Calculate Days
                                        TotalDays = CalculateDaysByPair(pair, usageDetailVM.StartDate, usageDetailVM.EndDate);

                                        //Get Correct Start date and end Date
                                        var generateDatePair = GetCorrectPair(pair, usageDetailVM.StartDate, usageDetailVM.EndDate);

                                        // Recomputed for each pair from an empty pair, so the
                                        // full-period count is the same for every row.
                                        var defaultPairForDays = new DatePairVM();

                                        //Get Correct Default For Days
                                        int TotalDaysForDefault = CalculateDaysByPair(defaultPairForDays, usageDetailVM.StartDate, usageDetailVM.EndDate);

                                        if (getThePricing != null && getThePricing.NormalPrice != 0)
                                        {
                                            if (TotalDays == TotalDaysForDefault)
                                            {
                                                totalPrice = getThePricing.NormalPrice * monthDifference;
                                            }
                                            else
                                            {
                                                totalPrice = ((double)TotalDays / TotalDaysForDefault) * getThePricing.NormalPrice * monthDifference;
                                            }
                                        }
                                        else
                                        {
                                            if (TotalDays == TotalDaysForDefault)
                                            {
                                                totalPrice = defaultPrice * monthDifference;
                                            }
                                            else
                                            {
                                                totalPrice = ((double)TotalDays / TotalDaysForDefault) * defaultPrice * monthDifference;
                                            }
                                        }

                                        // IsActual takes the Estimated string, which in this
                                        // branch holds the enum's ACTUAL name, so the delete
                                        // filter matches these rows on the next run.
                                        var createByCompanySerial = new UsageDetails
                                        {
                                            Id = Guid.NewGuid().ToString(),
                                            CompanySerial = newAllocatedDevice[i],
                                            StartDate = generateDatePair.StartDate.Value,
                                            EndDate = generateDatePair.EndDate.Value,
                                            PlanId = (getAccountPlan != null) ? getAccountPlan.Id : "",
                                            ChargablePrice = RoundUpToTwoDecimalPlaces(totalPrice),
                                            IsActual = Estimated,
                                            Currency = (usageDetailVM.billingAccount != null && usageDetailVM.billingAccount.Currency != null) ? usageDetailVM.billingAccount.Currency : "",
                                            BranchCode = generateDatePair.BranchCode ?? "",
                                            BranchId = generateDatePair.BranchId == null ? 0 : (long)generateDatePair.BranchId,
                                            BranchName = generateDatePair.BranchName ?? ""
                                        };
                                        usageDetails.Add(createByCompanySerial);
                                    }
                                }
                                else
                                {
                                    // When no pairs come back, one row spans the whole period. Its
                                    // branch is taken from the last history row in the order the
                                    // repository returned them, not from the ordered list used for
                                    // pairs.
                                    var getLatestAllocation = totalAllocationListData.Where(s => s.CounterCompanySerial == newAllocatedDevice[i]).LastOrDefault();

                                    var defaultPair = new DatePairVM
                                    {
                                        StartDate = usageDetailVM.StartDate,
                                        EndDate = usageDetailVM.EndDate,
                                        BranchId = getLatestAllocation?.BranchId ?? 0,
                                        BranchCode = getLatestAllocation != null ? getLatestAllocation.BranchCode : "",
                                        BranchName = getLatestAllocation != null ? getLatestAllocation.BranchName : ""
                                    };

                                    //Calculate Days
                                    TotalDays = CalculateDaysByPair(defaultPair, usageDetailVM.StartDate, usageDetailVM.EndDate);

                                    //Get Correct Start date and end Date
                                    var generateDatePair = GetCorrectPair(defaultPair, usageDetailVM.StartDate, usageDetailVM.EndDate);

                                    // Same full-period count as in the other cases, so a device
                                    // with no pairs whose days fill the period pays the unprorated
                                    // price.
                                    var defaultPairForDays = new DatePairVM();

                                    //Get Correct Default For Days
                                    int TotalDaysForDefault = CalculateDaysByPair(defaultPairForDays, usageDetailVM.StartDate, usageDetailVM.EndDate);

                                    if (getThePricing != null && getThePricing.NormalPrice != 0)
                                    {
                                        if (TotalDays == TotalDaysForDefault)
                                        {
                                            totalPrice = getThePricing.NormalPrice * monthDifference;
                                        }
                                        else
                                        {
                                            totalPrice = ((double)TotalDays / TotalDaysForDefault) * getThePricing.NormalPrice * monthDifference;
                                        }
                                    }
                                    else
                                    {
                                        if (TotalDays == TotalDaysForDefault)
                                        {
                                            totalPrice = defaultPrice * monthDifference;
                                        }
                                        else
                                        {
                                            totalPrice = ((double)TotalDays / TotalDaysForDefault) * defaultPrice * monthDifference;
                                        }
                                    }

                                    var createByCompanySerial = new UsageDetails
                                    {
                                        Id = Guid.NewGuid().ToString(),
                                        CompanySerial = newAllocatedDevice[i],
                                        StartDate = generateDatePair.StartDate.Value,
                                        EndDate = generateDatePair.EndDate.Value,
                                        PlanId = (getAccountPlan != null) ? getAccountPlan.Id : "",
                                        ChargablePrice = RoundUpToTwoDecimalPlaces(totalPrice),
                                        IsActual = Estimated,
                                        Currency = (usageDetailVM.billingAccount != null && usageDetailVM.billingAccount.Currency != null) ? usageDetailVM.billingAccount.Currency : "",
                                        BranchCode = generateDatePair.BranchCode ?? "",
                                        BranchId = generateDatePair.BranchId == null ? 0 : (long)generateDatePair.BranchId,
                                        BranchName = generateDatePair.BranchName ?? ""
                                    };
                                    usageDetails.Add(createByCompanySerial);
                                }
                            }
                        }
                        #endregion
                    }
                    #endregion
                }

                // All rows are saved in a single CreateRange call after building. When none were
                // built, nothing is written here, though the deletions above have already been
                // issued.
                if (usageDetails != null && usageDetails.Count() > 0)
                {
                    _usageDetailRepository.CreateRange(usageDetails);
                }
            }

            // Returns the same list that was saved, empty when the view model was null or no
            // device qualified.
            return usageDetails;
        }
    }
}
