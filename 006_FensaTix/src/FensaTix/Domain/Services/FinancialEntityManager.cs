/*
 * Builds FinancialEntity domain objects by id: GetFinancialEntity constructs one from the given id
 * and returns it, with no lookup or caching here.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using VelbeMex.ViewModel;
using FensaTix.Repository;
using FensaTix.Repository.CentralServerControl;
using FensaTix.Utility;
using FensaTix.Utility.ViewModel;
using FensaTix.v3.Domain.Objects;
using Microsoft.EntityFrameworkCore.Internal;

namespace FensaTix.Domain.Services
{
    public class FinancialEntityManager
    {
        public FinancialEntityManager() { }

        public FinancialEntity GetFinancialEntity(long Id)
        {
            var financialEntity = new FinancialEntity(Id);
            return financialEntity;
        }
    }
}
