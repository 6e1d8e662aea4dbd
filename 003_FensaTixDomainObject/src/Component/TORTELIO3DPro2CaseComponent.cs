/*
 * Same pattern as the other case component, differing only in the fixed product name its override
 * returns.
 */
using FensaTix.DomainObject.ViewModel;
using DB = FensaTix.Database;

namespace FensaTix.DomainObject.Component
{
    public class TORTELIO3DPro2CaseComponent : BodyCaseComponent
    {
        protected override string OdooProductName { get => "3D Pro2 Metal Case"; }
        public TORTELIO3DPro2CaseComponent(ComponentVM componentVM) : base(componentVM)
        {
            // The variant list is filled after base construction has finished.
            SetComponentVariantList();
        }
    }
}
