/*
 * Builds a general component from a view model, then fills its variant list once the base
 * constructor has run.
 */
using DB = FensaTix.Database;
using FensaTix.DomainObject.ViewModel;

namespace FensaTix.DomainObject.Component
{
    public class EslBoardComponent : Component
    {
        public EslBoardComponent(ComponentVM componentVM) : base(componentVM) 
        {
            SetComponentVariantList();
        }
    }
}
