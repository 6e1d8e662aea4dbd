using FensaTix.DomainObject.ViewModel;

namespace FensaTix.DomainObject.Component
{
    /// <summary>
    /// The body case of a device; each case model names its own Odoo product.
    /// </summary>
    public abstract class BodyCaseComponent : Component
    {
        protected abstract override string OdooProductName { get; }

        protected BodyCaseComponent(ComponentVM componentVM) : base(componentVM)
        {
        }
    }
}
