/*
 * Exposes billing, subscription, credit and payment operations as anonymous POST endpoints under
 * api/v3/Billing/. Each action is a thin wrapper: it binds a JSON body, forwards it to
 * BillingManager or CreditManager, and turns the outcome into an HTTP response. The summary,
 * transaction and statement actions first wrap the billing account id in a Billing object of type
 * BillingAccount, and they turn only TORTELIOException into a 400. Every action after them passes
 * its view model straight through and maps any exception to a 400 carrying the message text.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using FensaTix.v3.Domain.Objects;
using Newtonsoft.Json;
using FensaTix.v3.Domain.Services;
using FensaTix.Domain.Services;
using DataManagerAPI.Databases.RetailCamControlPanel;
using VelbeMex.ViewModel;
using VelbeMex.Enums;
using Microsoft.AspNetCore.Authorization;
using FensaTix.TORTELIOException;
namespace DataManagerAPI.v3.Controllers
{
    /// <summary>
    /// With [ApiController], complex parameters bind from the request body even without [FromBody],
    /// and an invalid model is answered with an automatic 400 before any action body runs.
    /// </summary>
    [ApiController]
    [Route("api/v3/[action]")]
    public class BillingController : ControllerBase
    {
        BillingManager _billingManager;
        CreditManager _creditManager;
        FinancialEntityManager _financialEntityManager;
        /// <summary>
        /// Managers are created directly in the constructor rather than injected. ASP.NET Core
        /// builds a controller per request, so each request gets its own set.
        /// </summary>
        public BillingController()
        {
            _billingManager = new BillingManager();
            _creditManager = new CreditManager();
            _financialEntityManager = new FinancialEntityManager();
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Billing/GenerateBillingSummary")]
        public IActionResult GenerateBillingSummary([FromBody] GenerateBillingSummaryVM gbilling)
        {
            // Only TORTELIOException is caught here, so any other exception escapes to the
            // framework's error handling instead of becoming a 400.
            try
            {

                // The summary covers the billing account between startDate and endDate; isActual
                // is passed to the manager unchanged.
                var billing = new FensaTix.v3.Domain.Objects.Billing(gbilling.billingAccountId, EntityType.BillingAccount);
                return Ok(_billingManager.GenerateBillingSummary(billing, gbilling.startDate, gbilling.endDate, gbilling.isActual));
            }
            catch (TORTELIOException nfex)
            {
                // A new TORTELIOException holding only the message and error code becomes the 400
                // body; it is never thrown, so none of the caught exception's stack is carried
                // along.
                return BadRequest(new TORTELIOException(nfex.Message, nfex.ErrorCode));
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Billing/AddTransaction")]
        public IActionResult AddTransaction([FromBody] GenerateTransactionVM transaction)
        {
            try
            {
                var billing = new FensaTix.v3.Domain.Objects.Billing(transaction.billingAccountId, EntityType.BillingAccount);
                // Arguments reach the manager in the order transaction type, billing account,
                // amount, description, reference, and the manager's return value becomes the 200
                // body.
                return Ok(_billingManager.AddTransaction(transaction.transactionType, billing, transaction.PaymentAmount, transaction.Description, transaction.Reference));
            }
            catch (TORTELIOException nfex)
            {
                return BadRequest(new TORTELIOException(nfex.Message, nfex.ErrorCode));
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Billing/GenerateStatement")]
        public IActionResult GenerateStatement([FromBody] VelbeMex.ViewModel.GenerateStatementVM statement)
        {
            try
            {
                var billing = new FensaTix.v3.Domain.Objects.Billing(statement.billingAccountId, EntityType.BillingAccount);
                return Ok(_billingManager.GenerateStatement(billing, statement.StartDate, statement.EndDate));
            }
            catch (TORTELIOException nfex)
            {
                return BadRequest(new TORTELIOException(nfex.Message, nfex.ErrorCode));
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Billing/CompanyDeviceUsageBill")]
        public IActionResult GenerateCompanyDeviceUsageBill(GenerateCompanyDeviceUsageBillVM generateCompanyDeviceUsageBillVM)
        {
            try
            {
                // From here on, every action catches any Exception and returns only its message
                // string as the 400 body.
                return Ok(_billingManager.GenerateCompanyDeviceUsageBill(generateCompanyDeviceUsageBillVM.CompanyId, generateCompanyDeviceUsageBillVM.Month));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Billing/AddSubcriptionPlan")]
        public IActionResult AddSubcriptionPlan(AddSubcriptionPlanPayload payload)
        {
            try
            {
                return Ok(_billingManager.AddSubcriptionPlan(payload));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Billing/Subscribe")]
        public IActionResult Subscribe(SubscribeSubcriptionPlanPayload payload)
        {
            try
            {
                // Subscribe, Unsubscribe, AddCredit, ConsumeCredit and AddPayment answer with an
                // empty 200 on success; nothing from the manager call is sent back.
                _billingManager.Subscribe(payload);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Billing/Unsubscribe")]
        public IActionResult Unsubscribe(UnsubscribeSubcriptionPlanPayload payload)
        {
            try
            {
                _billingManager.Unsubscribe(payload);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Billing/AddCredit")]
        public IActionResult AddCredit(AddCreditVM addCreditVM)
        {
            try
            {
                // Credit calls are the only ones routed to CreditManager instead of
                // BillingManager.
                _creditManager.AddCredit(addCreditVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
        [HttpPost]
        [AllowAnonymous]
        [ActionName("Billing/ConsumeCredit")]
        public IActionResult ConsumeCredit(ConsumeCreditVM consumeCreditVM)
        {
            try
            {
                _creditManager.ConsumeCredit(consumeCreditVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [ActionName("Billing/AddPayment")]
        public IActionResult AddPayment(AddPaymentPayload payload)
        {
            try
            {
                _billingManager.AddPayment(payload);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Body model for the device-usage bill. When Newtonsoft.Json reads the body, JsonProperty
        /// maps the camelCase keys companyId and month, and a missing key leaves the default 0.
        /// </summary>
        public class GenerateCompanyDeviceUsageBillVM
        {
            [JsonProperty("companyId")]
            public long CompanyId { get; set; }
            [JsonProperty("month")]
            public int Month { get; set; }
        }
    }
}
