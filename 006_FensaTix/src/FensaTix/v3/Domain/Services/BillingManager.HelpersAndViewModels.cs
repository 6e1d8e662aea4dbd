/*
 * Helpers that turn allocation history and device usage into dated, priced billing periods, plus
 * the view models they fill. Allocation and deallocation events become start/end pairs, which can
 * be cut into yearly, quarterly or monthly cycles and then clamped or counted against a billing
 * window. On the usage side, each device usage row is intersected with the company's support
 * subscriptions and priced per day, using a per-instance price cache that falls back along a
 * plan's BasePlanId chain. The AutoMapper configuration runs those repository lookups while it
 * maps a stored bill, and CalculateTotalAmount sums the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FensaTix.Repository.RetailCamControlPanel;
using FensaTix.Utility;
using FensaTix.Repository;
using AutoMapper;
using FensaTix.Database.Billing;
using FensaTix.v3.Domain.Objects;
using VelbeMex.ViewModel;
using VelbeMex.Enums;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using FensaTix.Database.ResellerPortal;
using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.v3.Domain.Services
{
    public partial class BillingManager
    {

        #region Private variable

        /// <summary>
        /// Readonly repositories, so they are assigned only during construction; the usage and
        /// pricing helpers below query them directly, with no batching.
        /// </summary>
        private readonly RCCP_DeviceUsageRepository _deviceUsageRepository;
        private readonly RCCP_SupportServicePlanRepository _supportServicePlanRepository;
        private readonly RCCP_ProductSupportServicePriceRepository _productSupportServicePriceRepository;
        private readonly RCCP_CompanySupportContractSubscriptionsRepository _companySupportContractSubscriptionsRepository;

        /// <summary>
        /// Holds the logging endpoint once Log has built it, so later calls skip rebuilding it.
        /// </summary>
        private string logUrl;

        #endregion

        #region Private function
        /// <summary>
        /// Events are read in the order given; nothing here sorts them. An Allocation opens a pair,
        /// and a later Allocation overwrites that start. A DeAllocation closes the pair with its
        /// own branch fields, and its start is null if no Allocation came first. For example,
        /// Allocation 1 Jan, DeAllocation 10 Feb, Allocation 1 Mar gives [1 Jan–10 Feb] and [1
        /// Mar–open].
        /// </summary>
        private List<DatePairVM> GeneratePair(List<AllCounterAllocationHistories> allocationHistories)
        {
            Dictionary<string, List<AllCounterAllocationHistories>> basket = new Dictionary<string, List<AllCounterAllocationHistories>>();
            List<DatePairVM> datePairs = new List<DatePairVM>();

            DateTime? startDate = null;
            DateTime? endDate = null;

            string BranchCode = "";
            long BranchId = 0;
            string BranchName = "";

            // Round-tripping through JSON lets fields be read by name with JToken.Value.
            // AllocationType is read as an int, so it has to serialize as a number.
            JArray cIds = JArray.Parse(JsonConvert.SerializeObject(allocationHistories));
            foreach (var p in cIds)
            {
                var allocationType = p.Value<int>("AllocationType");

                if (allocationType == (int)AllocationType.Allocation)
                {
                    startDate = p.Value<DateTime>("OccuredDateTime");
                    endDate = null;

                    BranchCode = p.Value<string>("BranchCode");
                    BranchId = p.Value<long>("BranchId");
                    BranchName = p.Value<string>("BranchName");
                }
                else if (allocationType == (int)AllocationType.DeAllocation)
                {
                    endDate = p.Value<DateTime>("OccuredDateTime");
                    BranchCode = p.Value<string>("BranchCode");
                    BranchId = p.Value<long>("BranchId");
                    BranchName = p.Value<string>("BranchName");

                    datePairs.Add(new DatePairVM()
                    {
                        StartDate = startDate,
                        EndDate = endDate,
                        BranchCode = BranchCode,
                        BranchId = BranchId,
                        BranchName = BranchName
                    });
                    // Clearing the start keeps a DeAllocation from producing a second pair, and it
                    // decides whether the trailing open-ended pair below is added.
                    startDate = null;
                }
            }
            // An unpaired start date is kept as an open-ended pair
            if (startDate.HasValue)
            {
                datePairs.Add(new DatePairVM()
                {
                    StartDate = startDate,
                    EndDate = null,
                    BranchCode = BranchCode,
                    BranchId = BranchId,
                    BranchName = BranchName
                });
            }

            return datePairs;

        }

        /// <summary>
        /// Moves one cycle forward and one day more. For example, 15 Jan 2024 gives 15 Jan 2025
        /// plus one day, 16 Jan 2025, annually, and 16 Apr 2024 quarterly. Any other cycle type
        /// throws ArgumentException.
        /// </summary>
        private DateTime GetCycleEndDate(DateTime startDate, BillingCycleType cycleType)
        {
            switch (cycleType)
            {
                case BillingCycleType.ANNUALLY:
                    return startDate.AddYears(1).AddDays(1); // Add 1 day to include the last day of the cycle

                case BillingCycleType.QUARTERLY:
                    return startDate.AddMonths(3).AddDays(1); // Add 1 day to include the last day of the cycle

                default:
                    throw new ArgumentException("Invalid cycle type.");
            }
        }
        /// <summary>
        /// Sends the range to the yearly or quarterly splitter. Any other cycle type throws
        /// ArgumentException.
        /// </summary>
        private List<DatePairVM> GetFullCyclePair(DatePairVM dateRange, BillingCycleType cycleType, BillingType billingType)
        {
            switch (cycleType)
            {
                case BillingCycleType.ANNUALLY:
                    return SplitIntoBillingCyclesByYear(dateRange, billingType);

                case BillingCycleType.QUARTERLY:
                    return SplitIntoBillingCyclesByQuarter(dateRange, billingType);

                default:
                    throw new ArgumentException("Invalid cycle type.");
            }
        }


        /// <summary>
        /// Math.Round with two digits and the default mode rounds to the nearest value, with
        /// midpoints going to even: 1.125 gives 1.12.
        /// </summary>
        private double RoundUpToTwoDecimalPlaces(double value)
        {
            double multiplier = 100.0;
            return Math.Round(value, 2);
        }

        /// <summary>
        /// Cuts the range at each 31 December. For example, 10 Jun 2023 to 1 Mar 2025 gives [10
        /// Jun–31 Dec 2023], [1 Jan–31 Dec 2024] and [1 Jan–1 Mar 2025]. StartDate must be set. A
        /// null EndDate makes the loop condition false, so the result is empty.
        /// </summary>
        private List<DatePairVM> SplitIntoBillingCyclesByYear(DatePairVM dateRange, BillingType billingType)
        {
            List<DatePairVM> billingCycles = new List<DatePairVM>();
            DateTime currentStart = dateRange.StartDate.Value;

            while (currentStart <= dateRange.EndDate)
            {


                // The end is set at midnight. If currentStart carries a time of day, the next
                // start still begins at midnight on 1 January.
                DateTime currentEnd = new DateTime(currentStart.Year, 12, 31);

                if (currentEnd > dateRange.EndDate) currentEnd = dateRange.EndDate.Value;

                billingCycles.Add(new DatePairVM()
                {
                    StartDate = currentStart,
                    EndDate = currentEnd,
                    BranchId = dateRange.BranchId,
                    BranchCode = dateRange.BranchCode,
                    BranchName = dateRange.BranchName
                });

                // The next cycle starts the day after this one ends, so the pieces never overlap
                // and leave no gaps.
                currentStart = currentEnd.AddDays(1);
            }
            return billingCycles;
        }

        /// <summary>
        /// Both StartDate and EndDate must be set, because .Value throws on null. The branch copied
        /// in each piece comes from the input range.
        /// </summary>
        private List<DatePairVM> SplitIntoBillingCyclesByMonth(DatePairVM dateRange, BillingType billingType)
        {
            List<DatePairVM> billingCycles = new List<DatePairVM>();
            DateTime currentStart = dateRange.StartDate.Value;
            DateTime currentEnd = dateRange.StartDate.Value;
            DateTime UtcNow = DateTime.UtcNow;

            // Prepaid cycles are anchored on the 5th and all other types on the 1st of the start
            // month. The anchored start can therefore fall before or after the range's StartDate:
            // 20 Jan becomes 5 Jan, and 3 Jan becomes 5 Jan.
            if (billingType == BillingType.Prepaid)
            {
                currentStart = new DateTime(currentStart.Year, currentStart.Month, 5);
            }
            else
            {
                currentStart = new DateTime(currentStart.Year, currentStart.Month, 1);
            }

            while (currentStart <= dateRange.EndDate.Value)
            {

                // Postpaid pieces end on the month's last day. Every other type ends one calendar
                // month later, so Prepaid from 5 Jan runs 5 Jan–5 Feb, then 6 Feb–6 Mar, and so
                // on.
                if (billingType == BillingType.Postpaid)
                {
                    currentEnd = new DateTime(currentStart.Year, currentStart.Month, DateTime.DaysInMonth(currentStart.Year, currentStart.Month));
                }
                else
                {
                    currentEnd = currentStart.AddMonths(1);
                }


                // The last piece is cut back to the range's EndDate.
                if (currentEnd > dateRange.EndDate) currentEnd = dateRange.EndDate.Value;

                billingCycles.Add(new DatePairVM()
                {
                    StartDate = currentStart,
                    EndDate = currentEnd,
                    BranchId = dateRange.BranchId,
                    BranchCode = dateRange.BranchCode,
                    BranchName = dateRange.BranchName
                });

                currentStart = currentEnd.AddDays(1);
            }
            return billingCycles;

        }

        /// <summary>
        /// Each piece ends on the last day of the month three months after its start. For 15 Jan to
        /// 31 Dec 2024 this gives [15 Jan–30 Apr], [1 May–31 Aug] and [1 Sep–31 Dec]. A null
        /// EndDate gives an empty list.
        /// </summary>
        private List<DatePairVM> SplitIntoBillingCyclesByQuarter(DatePairVM dateRange, BillingType billingType)
        {
            List<DatePairVM> billingCycles = new List<DatePairVM>();
            DateTime currentStart = dateRange.StartDate.Value;
            while (currentStart <= dateRange.EndDate)
            {

                DateTime quarterEnd = currentStart.AddMonths(3);
                DateTime currentEnd = new DateTime(quarterEnd.Year, quarterEnd.Month, DateTime.DaysInMonth(quarterEnd.Year, quarterEnd.Month));

                if (currentEnd > dateRange.EndDate) currentEnd = dateRange.EndDate.Value;

                billingCycles.Add(new DatePairVM()
                {
                    StartDate = currentStart,
                    EndDate = currentEnd,
                    BranchId = dateRange.BranchId,
                    BranchCode = dateRange.BranchCode,
                    BranchName = dateRange.BranchName
                });

                currentStart = currentEnd.AddDays(1);
            }
            return billingCycles;
        }


        /// <summary>
        /// Changes the passed pair in place and returns the same instance, so the caller's object
        /// is clamped too. A null StartDate or EndDate fails its comparison and takes the default.
        /// </summary>
        private DatePairVM GetCorrectPair(DatePairVM datePair, DateTime defaultStart, DateTime defaultEnd)
        {
            datePair.StartDate = datePair.StartDate >= defaultStart ? datePair.StartDate.Value : defaultStart;
            datePair.EndDate = datePair.EndDate <= defaultEnd ? datePair.EndDate.Value : defaultEnd;
            return datePair;
        }

        /// <summary>
        /// Counts days inclusively after clamping to the window, with a null end taking the
        /// default. For example, 1 Mar to 31 Mar gives 30 whole days plus 1, which is 31. An end
        /// two days before the start gives -1.
        /// </summary>
        private int CalculateDaysByPair(DatePairVM datePair, DateTime defaultStart, DateTime defaultEnd)
        {
            int totalDays = 0;

            DateTime startDate = datePair.StartDate >= defaultStart ? datePair.StartDate.Value : defaultStart;
            DateTime endDate = datePair.EndDate <= defaultEnd ? datePair.EndDate.Value : defaultEnd;

            var diff = endDate - startDate;
            // The cast truncates partial days toward zero before the inclusive +1 is added.
            totalDays += ((int)(diff).TotalDays) + 1;

            return totalDays;
        }

        /// <summary>
        /// Only years and months count, not days. For example, Jan 2024 to Mar 2024 gives 0 + 1 - 3
        /// - 1 = -3, which becomes 3, and Mar to Jan of the same year gives 1.
        /// </summary>
        public static int GetMonthDifference(DateTime startDate, DateTime endDate)
        {
            int monthDifference = (12 * (startDate.Year - endDate.Year)) + startDate.Month - endDate.Month - 1;
            return Math.Abs(monthDifference);
        }

        /// <summary>
        /// The prefix depends on the billing type, and for Postpaid on whether the bill is
        /// estimated. The counter is zero-padded to six digits: 42 becomes 000042, while values
        /// over 999999 keep all their digits. Prepaid, Postpaid and the default case read
        /// billing.SageReferenceId; the direct-sales and trial cases never touch billing.
        /// </summary>
        private string GenerateReferenceName(Objects.Billing billing, BillingType billingType, EstimatedEnum estimated, long Counter)
        {
            string refName = "";

            switch (billingType)
            {
                case BillingType.Prepaid:
                    refName = billing.SageReferenceId + "-SA" + Counter.ToString("D6");
                    break;

                case BillingType.Postpaid:

                    // A Postpaid bill that is neither ESTIMATED nor ACTUAL falls through to the
                    // INV prefix.
                    if (estimated == EstimatedEnum.ESTIMATED)
                    {
                        refName = billing.SageReferenceId + "-PF" + Counter.ToString("D6");
                    }
                    else if (estimated == EstimatedEnum.ACTUAL)
                    {
                        refName = billing.SageReferenceId + "-AF" + Counter.ToString("D6");
                    }
                    else
                    {
                        refName = billing.SageReferenceId + "-INV" + Counter.ToString("D6");
                    }


                    break;

                case BillingType.Direct_Sales_Prepaid:
                    refName = "F" + Counter.ToString("D6");
                    break;
                
                case BillingType.Direct_Sales_Postpaid:
                    refName = "INV" + Counter.ToString("D6");
                    break;

                case BillingType.Trial:
                    refName = "T" + Counter.ToString("D6");
                    break;
                default:
                    refName = billing.SageReferenceId + "-INV" + Counter.ToString("D6");
                    break;

            }

            return refName;
        }

        /// <summary>
        /// Rows overlapping the window are grouped by device serial. The first row seen for a
        /// serial fixes its ProductType. Each row is priced against the subscriptions active in its
        /// clipped span.
        /// </summary>
        private IEnumerable<DeviceUsageDetailVM> GetCompanyDeviceUsageDetail(long companyId, DateTime startDateTime, DateTime endDateTime)
        {
            // A row is fetched when it starts before the window's end and is still open or ends at
            // or after the window's start.
            var usageDetailGroupedList = _deviceUsageRepository.GetWhere(usage =>
                usage.CompanyId == companyId
                && usage.StartedUtcDateTime < endDateTime
                && (usage.EndedUtcDateTime == null || usage.EndedUtcDateTime >= startDateTime)
            );

            var deviceUsages = new Dictionary<string, DeviceUsageDetailVM>();

            foreach (var deviceWithUsage in usageDetailGroupedList)
            {
                DateTime effectiveStartDate;
                DateTime? effectiveEndDate;
                // The start is clamped to the window. An open row is closed at endDateTime, but a
                // closed row keeps its own end even if that end lies past the window.
                effectiveStartDate = deviceWithUsage.StartedUtcDateTime < startDateTime ? startDateTime : deviceWithUsage.StartedUtcDateTime;
                effectiveEndDate = deviceWithUsage.EndedUtcDateTime == null ? endDateTime : deviceWithUsage.EndedUtcDateTime;

                if (!deviceUsages.ContainsKey(deviceWithUsage.DeviceSerial))
                {
                    deviceUsages[deviceWithUsage.DeviceSerial] = new DeviceUsageDetailVM(deviceWithUsage.DeviceSerial, deviceWithUsage.ProductType);
                }

                // Subscriptions are queried again for every usage row, so the repository is hit
                // once per row.
                var companySubscriptions = GetCompanySubscriptionsInRange(companyId, effectiveStartDate, effectiveEndDate.Value);
                var usageDetails = GetUsageDetail(deviceWithUsage.ProductType, effectiveStartDate, effectiveEndDate.Value, companySubscriptions);
                deviceUsages[deviceWithUsage.DeviceSerial].UsageDetail.AddRange(usageDetails);

            }

            return deviceUsages.Values;
        }

        /// <summary>
        /// Returns one entry per subscription that overlaps the span, so overlapping subscriptions
        /// each add a priced entry. A subscription with no end is treated as running to
        /// DateTime.MaxValue.
        /// </summary>
        private IEnumerable<UsageDetailVM> GetUsageDetail(int productType, DateTime startDateTime, DateTime endDateTime,
            IEnumerable<CompanySupportContractSubscriptions> subscriptions)
        {
            var usageDetails = new List<UsageDetailVM>();

            foreach (var subscription in subscriptions)
            {
                var subStartDate = subscription.StartedUtcDateTime;
                var subEndDate = subscription.EndedUtcDateTime ?? DateTime.MaxValue;

                if (startDateTime <= subEndDate && endDateTime >= subStartDate)
                {
                    // The priced span is the intersection of the usage span and the subscription
                    // span.
                    var effectiveStartDate = startDateTime > subStartDate ? startDateTime : subStartDate;
                    var effectiveEndDate = endDateTime < subEndDate ? endDateTime : subEndDate;

                    var plan = GetSupportServicePlanById(subscription.PlanId);
                    var productPrice = GetProductSupportServicePrice(productType, plan);

                    var usageDetail = new UsageDetailVM(effectiveStartDate, effectiveEndDate, CalculateNumberOfDays(effectiveStartDate, effectiveEndDate), plan.Id, productPrice);
                    usageDetails.Add(usageDetail);
                }
            }

            return usageDetails;
        }


        /// <summary>
        /// Prices are cached per (productType, planId). On a miss, the loop climbs BasePlanId until
        /// some plan has a price row for this product type.
        /// </summary>
        private decimal GetProductSupportServicePrice(int productType, SupportServicePlans plan)
        {

            if (_deviceSupportPrices.ContainsKey((productType, plan.Id)))
            {
                return _deviceSupportPrices[(productType, plan.Id)];
            }

            ProductSupportServicePrices price = null;

            // The loop stops when a price is found or plan becomes null. In the null case, reading
            // plan.Id below throws.
            while(plan != null && price == null)
            {
                price = _productSupportServicePriceRepository.GetWhere(product => product.ProductType == productType
                && product.ServicePlanId == plan.Id).FirstOrDefault();


                if (price == null)
                    plan = GetSupportServicePlanById(plan.BasePlanId);
            }

            // The price is stored under the plan where it was found, which may be an ancestor. A
            // later call for the original plan then walks the chain again.
            _deviceSupportPrices[(productType, plan.Id)] = price.Price;
            return _deviceSupportPrices[(productType, plan.Id)];
        }

        /// <summary>
        /// Loads every subscription of the company and filters in memory. Overlap is inclusive at
        /// both ends, and an open end counts as DateTime.MaxValue.
        /// </summary>
        private List<CompanySupportContractSubscriptions> GetCompanySubscriptionsInRange(long companyId, DateTime startDateTime, DateTime endDate)
        {
            var subscriptionsInRange = new List<CompanySupportContractSubscriptions>();

            foreach (var subscription in _companySupportContractSubscriptionsRepository.GetWhere(sub => sub.CompanyId == companyId))
            {
                var subStartDate = subscription.StartedUtcDateTime;
                var subEndDate = subscription.EndedUtcDateTime ?? DateTime.MaxValue;

                if (startDateTime <= subEndDate && endDate >= subStartDate)
                {
                    subscriptionsInRange.Add(subscription);
                }
            }
            return subscriptionsInRange;
        }


        private SupportServicePlans GetSupportServicePlanById(long id)
        {
            // The null-forgiving operator only quiets the compiler. A missing plan still reaches
            // callers, which read plan.Id.
            return _supportServicePlanRepository.GetById(id)!;
        }

        /// <summary>
        /// Whole days, end not included, with partial days dropped: 1 Mar to 31 Mar at midnight
        /// gives 30. Unlike CalculateDaysByPair, no +1 is added.
        /// </summary>
        private int CalculateNumberOfDays(DateTime startDateTime, DateTime endDateTime)
        {
            return (endDateTime - startDateTime).Days;
        }

        private decimal CalculateTotalAmount(IEnumerable<DeviceUsageDetailVM> deviceUsagePeriods)
        {
            // Adds Price times days for every usage entry of every device. An empty input sums to
            // 0.
            decimal totalAmount = deviceUsagePeriods.SelectMany(p => p.UsageDetail.Select(u => u.TotalAmount)).Sum();
            return totalAmount;
        }

        /// <summary>
        /// A new configuration is built on each call. Members other than DeviceUsageDetail map by
        /// AutoMapper's name matching.
        /// </summary>
        private IMapper GetCompanyDeviceUsageBillMapper()
        {
            var config = new MapperConfiguration(cfg =>
            {
                // Mapping each bill runs GetCompanyDeviceUsageDetail for that company and period,
                // which queries usage, subscriptions, plans and prices as part of the mapping.
                cfg.CreateMap<CompanyDeviceUsageBills, CompanyDeviceUsageBillVM>()
                .ForMember(dest => dest.DeviceUsageDetail, opt => opt.MapFrom(src =>
                    GetCompanyDeviceUsageDetail(src.CompanyId, src.PeriodStartUtcDateTime, src.PeriodEndUtcDateTime)));
            });

            return new Mapper(config);
        }
        #endregion
        private void Log(BillingActivityLogVM logVM)
        {
            // The endpoint is composed only while logUrl is empty; afterwards the stored value is
            // reused.
            if (logUrl.IsNullOrEmpty()) logUrl = $"{TORTELIOUtility.GetProjectURL((int)DataManagerAPI.EnumItem.ProjectURL.Sage)}/Log?logType={(int)TORTELIOEnum.LogType.SageSync}";
            TORTELIOUtility.PostUsingAPICall<object>(logUrl, logVM);
        }

        /// <summary>
        /// Per-instance cache filled by GetProductSupportServicePrice. It lives as long as this
        /// BillingManager.
        /// </summary>
        private readonly Dictionary<(int productType, long planId), decimal> _deviceSupportPrices = new Dictionary<(int, long), decimal>();
        private class DemoProductCubeVM
        {   
            public int Id { get; set; }
            public CustomerPriceType PriceType{ get; set; }
            public string Currency { get; set; }
            public ProductType ProductType { get; set; }
            public string PlanId { get; set; }
            public double? Price { get; set; }
        }


        public class BillingVM
        {
            public Objects.Billing billingAccount { get; set; }
            public DateTime StartDate { get; set; }
            public DateTime EndDate { get; set; }
            public EstimatedEnum IsActual { get; set; }
        }

        private class DemoDevicePurchasedVM
        {   
            public int Id { get; set; }
            public string DeviceSerial { get; set; }
            public DateTime PurchaseDate { get; set; }
            public EntityType EntityType { get; set; }
            public string EntityId { get; set; }
            public long ProductId { get; set; }
        }

        /// <summary>
        /// In the pairs from GeneratePair, a null EndDate means the allocation is still open, and a
        /// null StartDate means a deallocation with no allocation before it.
        /// </summary>
        public class DatePairVM
        {
            public DateTime? StartDate { get; set; }
            public DateTime? EndDate { get; set; }
            public long? BranchId { get; set; }
            public string BranchName { get; set; }
            public string BranchCode { get; set; }
        }


        public class UsageDetailVM
        {
            public DateTime StartedUtcDateTime { get; set; }
            public DateTime? EndedUtcDateTime { get; set; }
            public int TotalDurationInDays { get; set; }
            public long SupportServicePlanId { get; set; }
            public decimal Price { get; set; }

            /// <summary>
            /// Computed on each read. A price of 1.50 over 30 days gives 45.00.
            /// </summary>
            public decimal TotalAmount => Price * TotalDurationInDays;


            public UsageDetailVM(DateTime startedUtcDateTime, DateTime? endedUtcDateTime, int totalDurationInDays, long supportServicePlanId, decimal supportServicePrice)
            {
                this.StartedUtcDateTime = startedUtcDateTime;
                this.EndedUtcDateTime = endedUtcDateTime;
                this.TotalDurationInDays = totalDurationInDays;
                this.SupportServicePlanId = supportServicePlanId;
                this.Price = supportServicePrice;
            }
        }

        public class DeviceUsageDetailVM
        {
            public string DeviceSerial { get; set; }
            public int ProductType { get; set; }
            public List<UsageDetailVM> UsageDetail { get; set; }

            /// <summary>
            /// The list is created here so GetCompanyDeviceUsageDetail can AddRange into it at
            /// once.
            /// </summary>
            public DeviceUsageDetailVM(string deviceSerial, int productType)
            {
                this.UsageDetail = new List<UsageDetailVM>();
                this.DeviceSerial = deviceSerial;
                this.ProductType = productType;
            }
        }

        // Main container class for the bill
        public class CompanyDeviceUsageBillVM
        {
            public long Id { get; set; }
            public long CompanyId { get; set; }
            public DateTime CreatedUtcDateTime { get; set; }
            public int Month { get; set; }
            public double TotalAmount { get; set; }

            /// <summary>
            /// Filled by the mapper from live usage queries, not from stored columns.
            /// </summary>
            public IEnumerable<DeviceUsageDetailVM> DeviceUsageDetail { get; set; }
        }
    }
}
