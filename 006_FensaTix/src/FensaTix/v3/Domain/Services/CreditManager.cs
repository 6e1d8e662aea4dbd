/*
 * Credits are stored as one row per unit. AddCredit checks the request, writes Quantity identical
 * rows for the entity in a single CreateRange call, then posts a log entry listing their ids.
 * ConsumeCredit finds one credit by its id and its owning entity, then asks the repository to mark
 * it consumed; the repository answers false when the credit was consumed before. Both methods call
 * Log only after the repository write returns, so a request that throws earlier leaves no log
 * entry.
 */
using System;
using System.Linq;
using FensaTix.Database.Billing;
using FensaTix.Repository.Billing;
using FensaTix.Utility;
using VelbeMex.Enums;
using VelbeMex.ViewModel;

namespace FensaTix.v3.Domain.Services
{
    /// <summary>
    /// The credits (verification, warranty) that billing entities hold: added in numbers, consumed one by one, once.
    /// </summary>
    public class CreditManager
    {
        private readonly CreditRepository _creditRepository = new CreditRepository();

        /// <summary>
        /// Gives the entity Quantity new credits of the type.
        /// </summary>
        public void AddCredit(AddCreditVM addCreditVM)
        {
            // Any int can be cast to an enum, so this rejects values outside the declared
            // CreditType members before they are stored as ints.
            if (!Enum.IsDefined(typeof(CreditType), addCreditVM.Type))
            {
                throw new TORTELIOException.InvalidTypeException("Unknown credit type", addCreditVM.Type.ToString());
            }
            if (!Enum.IsDefined(typeof(BillingEntityType), addCreditVM.EntityType))
            {
                throw new TORTELIOException.InvalidTypeException("Unknown billing entity type", addCreditVM.EntityType.ToString());
            }
            // This check runs before Enumerable.Range, which throws on a negative count; a zero
            // would otherwise give an empty list of credits.
            if (addCreditVM.Quantity <= 0)
            {
                throw new Exception("The quantity of credits must be positive");
            }

            // The time is read once, so every credit of a batch shares it: Quantity 3 gives three
            // rows with equal CreatedUtcDateTime.
            DateTime now = DateTime.UtcNow;
            var credits = Enumerable.Range(0, addCreditVM.Quantity).Select(i => new Credits
            {
                Type = (int)addCreditVM.Type,
                EntityType = (int)addCreditVM.EntityType,
                EntityTypeId = addCreditVM.EntityTypeId,
                CreatedUtcDateTime = now
            }).ToList();
            _creditRepository.CreateRange(credits);

            Log(addCreditVM.EntityType, addCreditVM.EntityTypeId, CreditActionEnum.AddCredit,
                $"{addCreditVM.Quantity} {addCreditVM.Type} credits added", credits.Select(s => s.Id).Serialize(false));
        }

        /// <summary>
        /// Consumes the entity's credit CreditId; a credit is consumed once only.
        /// </summary>
        public void ConsumeCredit(ConsumeCreditVM consumeCreditVM)
        {
            // The match includes EntityType and EntityTypeId, so a credit id held by another
            // entity is reported as not found.
            Credits credit = _creditRepository.GetOne(w => w.Id == consumeCreditVM.CreditId
                && w.EntityType == (int)consumeCreditVM.EntityType && w.EntityTypeId == consumeCreditVM.EntityTypeId);
            if (credit == null)
            {
                throw new Exception("Credit not found");
            }
            // Consume decides the once-only rule, and a false result is taken to mean the credit
            // was consumed already.
            if (!_creditRepository.Consume(credit.Id, DateTime.UtcNow))
            {
                throw new Exception("Credit already consumed");
            }

            Log(consumeCreditVM.EntityType, consumeCreditVM.EntityTypeId, CreditActionEnum.ConsumeCredit,
                $"{(CreditType)credit.Type} credit {credit.Id} consumed", credit.Id.ToString());
        }

        /// <summary>
        /// Sends the credit activity to the Operations log (the action in Status).
        /// </summary>
        private static void Log(BillingEntityType entityType, string entityTypeId, CreditActionEnum action, string message, string detail)
        {
            string url = $"{TORTELIOUtility.GetProjectURL((int)DataManagerAPI.EnumItem.ProjectURL.Operations)}/Log?logType={(int)LogType.CreditActivity}";
            // Status carries the action's enum name, AddCredit or ConsumeCredit. Detail carries
            // what the caller passed: the serialized id list or a single id.
            TORTELIOUtility.PostUsingAPICall<object>(url, new CreditActivityVM
            {
                EntityType = (long)entityType,
                EntityTypeId = entityTypeId,
                Message = message,
                Status = action.ToString(),
                Detail = detail,
                CreatedUtcDateTime = DateTime.UtcNow
            });
        }
    }
}
