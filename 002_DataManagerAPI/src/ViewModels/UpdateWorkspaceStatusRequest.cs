/*
 * Carries optional Qualification and Readiness values and copies them unchanged into the domain
 * request of the same name.
 */
namespace DataManagerAPI.ViewModels
{
    public class UpdateWorkspaceStatusRequest
    {
        public int? Qualification { get; set; }
        public int? Readiness { get; set; }

        /// <summary>
        /// Nulls pass through as null, and the request itself must not be null.
        /// </summary>
        public static FensaTix.DomainObject.ViewModel.UpdateWorkspaceStatusRequest ToDomainVM(UpdateWorkspaceStatusRequest request)
        {
            return new FensaTix.DomainObject.ViewModel.UpdateWorkspaceStatusRequest
            {
                Qualification = request.Qualification,
                Readiness = request.Readiness
            };
        }
    }
}
