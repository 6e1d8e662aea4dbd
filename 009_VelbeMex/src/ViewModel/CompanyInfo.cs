/*
 * Company summary built as a tree: CompanyInfo holds account info, split into company and server
 * parts, and support contract info with one contract part. Each nested property starts as a new
 * empty instance, so a fresh CompanyInfo can be filled in through its paths without null checks.
 * DateRange adds an overlap test.
 */
using System;

namespace VelbeMex.ViewModel
{
    public class DateRange { 
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Half-open test: ranges that only touch do not overlap. For 1–5 against 5–9, 1 &lt; 9
        /// holds but 5 &lt; 5 fails, giving false.
        /// </summary>
        public bool OverlapsWith(DateRange otherRange)
        {
            return this.StartDate < otherRange.EndDate && otherRange.StartDate < this.EndDate;
        }
    }

    public class CompanyInfo
    {
        public CompanyAccountInfo CompanyAccountInfo { get; set; } = new CompanyAccountInfo();

        public CompanySupportContractInfo CompanySupportContractInfo { get; set; } = new CompanySupportContractInfo();
    }

    #region company account
    public class CompanyAccountInfo
    {
        public CompanyAccountInfo_Company CompanyAccountInfo_Company { get; set; } = new CompanyAccountInfo_Company();

        public CompanyAccountInfo_Server CompanyAccountInfo_Server { get; set; } = new CompanyAccountInfo_Server();
    }

    public class CompanyAccountInfo_Company
    {
        public string ServerGuid { get; set; }

        public string CompanyName { get; set; }

        /// <summary>
        /// The 3rd party(company) user is under
        /// </summary>
        public string ResellerName { get; set; }

        public bool Active { get; set; }
    }

    public class CompanyAccountInfo_Server
    {
        public string ServerName { get; set; }

        public string ServerAddress { get; set; }
    }
    #endregion

    #region company support contract
    public class CompanySupportContractInfo
    {
        public CompanySupportContractInfo_Contract CompanySupportContractInfo_Contract { get; set; } = new CompanySupportContractInfo_Contract();

    }

    public class CompanySupportContractInfo_Contract {
        /// <summary>
        /// Subscription flag and plan id start as false and 0.
        /// </summary>
        public bool Subscription { get; set; }

        public long PlanId { get; set; }
    }
    #endregion

}
