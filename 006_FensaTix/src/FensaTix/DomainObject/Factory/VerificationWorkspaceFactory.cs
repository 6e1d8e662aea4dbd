using System.Linq;
using FensaTix.Repository;
using FensaTix.TORTELIOEnum;

namespace FensaTix.DomainObject.Factory
{
    /// <summary>
    /// Builds the verification workspace of a counter from its camera (Ffcameras) and its verification details
    /// (DeviceVerificationDetails, whose stage VerificationService moves).
    /// </summary>
    public static class VerificationWorkspaceFactory
    {
        /// <summary>
        /// The workspace of the counter with this company serial; a counter with no stage yet has stage 0, which is
        /// none of the VerificationAuditStage members.
        /// </summary>
        public static VerificationWorkspace CreateInstance(string companySerial)
        {
            var camera = new FfcameraRepository().GetOneByCompanySerial(companySerial);
            var details = new DeviceVerificationDetailRepository().GetByDeviceSerial(companySerial).FirstOrDefault();
            return new VerificationWorkspace
            {
                Device = camera == null ? null : new Device.Device { Serial = camera.CompanySerial },
                AuditStage = (VerificationAuditStage)(details?.AuditStage ?? 0),
                IsCounterDisabled = camera?.IsDisabled ?? false
            };
        }
    }
}
