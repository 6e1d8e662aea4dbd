using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using GlobalVerificationService = DataManagerAPI.Service.GlobalVerificationService;
using AccessToken = DataManagerAPI.ViewModels.AccessToken;
using FensaTix.DomainObject.ViewModel;
using FensaTix.Repository;
using FensaTix.TORTELIOEnum;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace FensaTix.Service
{
    /// <summary>
    /// The verification workspace of one device (by company serial), changed by the caller of the access token: its
    /// status and audit stage (DeviceVerificationDetails), its device profiles (DeviceProfileDetails) and its tuner
    /// (CounterHealthChecks). A device is under verification while it has a CounterHealthChecks row.
    /// </summary>
    public class VerificationService
    {
        /// <summary>
        /// The stages a device may move to from each stage; a device with no stage yet may only start verification.
        /// </summary>
        private static readonly Dictionary<VerificationAuditStage, List<VerificationAuditStage>> NextAuditStages = new Dictionary<VerificationAuditStage, List<VerificationAuditStage>>
        {
            { VerificationAuditStage.VerifyStart, new List<VerificationAuditStage> { VerificationAuditStage.VerifyCompleted, VerificationAuditStage.TuningStart } },
            { VerificationAuditStage.VerifyCompleted, new List<VerificationAuditStage> { VerificationAuditStage.TuningStart, VerificationAuditStage.AuditCompleted } },
            { VerificationAuditStage.TuningStart, new List<VerificationAuditStage> { VerificationAuditStage.TuningInProgress, VerificationAuditStage.TuningClosed } },
            { VerificationAuditStage.TuningInProgress, new List<VerificationAuditStage> { VerificationAuditStage.TuningCompleted, VerificationAuditStage.TuningClosed } },
            { VerificationAuditStage.TuningCompleted, new List<VerificationAuditStage> { VerificationAuditStage.FootfallTuningCompleted, VerificationAuditStage.TuningInProgress } },
            { VerificationAuditStage.TuningClosed, new List<VerificationAuditStage> { VerificationAuditStage.TuningStart } },
            { VerificationAuditStage.FootfallTuningCompleted, new List<VerificationAuditStage> { VerificationAuditStage.AuditCompleted, VerificationAuditStage.TuningInProgress } },
            { VerificationAuditStage.AuditCompleted, new List<VerificationAuditStage> { VerificationAuditStage.QcCompleted, VerificationAuditStage.QcRejected } },
            { VerificationAuditStage.QcCompleted, new List<VerificationAuditStage> { VerificationAuditStage.SiteCertified, VerificationAuditStage.SiteRejected } },
            { VerificationAuditStage.QcRejected, new List<VerificationAuditStage> { VerificationAuditStage.TuningStart } },
            { VerificationAuditStage.SiteRejected, new List<VerificationAuditStage> { VerificationAuditStage.TuningStart } },
            { VerificationAuditStage.SiteCertified, new List<VerificationAuditStage> { VerificationAuditStage.VerifyStart } },
        };

        private readonly string _deviceSerial;
        private readonly AccessToken _accessToken;

        public VerificationService(string deviceSerial, AccessToken accessToken)
        {
            _deviceSerial = deviceSerial;
            _accessToken = accessToken;
        }

        /// <summary>
        /// Sets the workspace's qualification and readiness; a null field is kept.
        /// </summary>
        public ApiResponse UpdateWorkspaceStatus(UpdateWorkspaceStatusRequest request)
        {
            var response = CheckDevice();
            if (response.Status != 200) return response;
            if (request == null) return Fail(400, "Invalid Body.");
            var details = GetDetails();
            details.Qualification = request.Qualification ?? details.Qualification;
            details.Readiness = request.Readiness ?? details.Readiness;
            new DeviceVerificationDetailRepository().Upsert(details);
            response.Data = details;
            return response;
        }

        /// <summary>
        /// Moves the device to a tuning stage (TuningInProgress, TuningCompleted or TuningClosed) that its stage allows.
        /// </summary>
        public ApiResponse UpdateTuningStage(UpdateTuningStageRequest request)
        {
            if (request == null) return Fail(400, "Invalid Body.");
            switch (request.TuningStage)
            {
                case VerificationAuditStage.TuningInProgress:
                case VerificationAuditStage.TuningCompleted:
                case VerificationAuditStage.TuningClosed:
                    return UpdateAuditStage((int)request.TuningStage);
                default:
                    return Fail(400, $"{request.TuningStage} is not a tuning stage.");
            }
        }

        /// <summary>
        /// Replaces the device's profiles (of the caller's server) with the given profile ids.
        /// </summary>
        public ApiResponse UpdateDeviceProfileDetails(List<int> deviceProfileIds)
        {
            var response = CheckDevice();
            if (response.Status != 200) return response;
            if (deviceProfileIds == null) return Fail(400, "Invalid Body.");
            using var db = new RetailCamControlPanelContext();
            var existing = db.DeviceProfileDetails.Where(w => w.DeviceSerial == _deviceSerial && w.ServerGuid == _accessToken.ServerGUID).ToList();
            db.DeviceProfileDetails.RemoveRange(existing);
            var created = deviceProfileIds.Distinct().Select(s => new DeviceProfileDetails
            {
                ServerGuid = _accessToken.ServerGUID,
                DeviceSerial = _deviceSerial,
                DeviceProfileId = s.ToString()
            }).ToList();
            db.DeviceProfileDetails.AddRange(created);
            db.SaveChanges();
            response.Data = created;
            return response;
        }

        /// <summary>
        /// Gives the device's counters to a tuner of the ERP's tuner list (by ERP user id), name and id.
        /// </summary>
        public ApiResponse ChangeAssignee(int assigneeId)
        {
            var response = CheckDevice();
            if (response.Status != 200) return response;
            using var db = new RetailCamControlPanelContext();
            var tuner = new GlobalVerificationService(db).GetJobRoleDetails(2, false, true, 2).FirstOrDefault(f => f.OdooUserId == assigneeId);
            if (tuner == null) return Fail(400, $"{assigneeId} is not an active tuner.");
            var counters = db.CounterHealthChecks.Where(w => w.CompanySerial == _deviceSerial).ToList();
            counters.ForEach(counter =>
            {
                counter.VerificationTunerOdooUserId = tuner.OdooUserId;
                counter.VerificationTuner = tuner.Name;
            });
            db.SaveChanges();
            response.Data = tuner;
            return response;
        }

        /// <summary>
        /// Moves the device to an audit stage that its present stage allows (GetNextAuditStageOptions).
        /// </summary>
        public ApiResponse UpdateAuditStage(int auditStage)
        {
            var response = CheckDevice();
            if (response.Status != 200) return response;
            if (!Enum.IsDefined(typeof(VerificationAuditStage), auditStage)) return Fail(400, $"{auditStage} is not an audit stage.");
            var details = GetDetails();
            var stage = (VerificationAuditStage)auditStage;
            var options = details.AuditStage == null
                ? new List<VerificationAuditStage> { VerificationAuditStage.VerifyStart }
                : GetNextAuditStageOptions((VerificationAuditStage)details.AuditStage);
            if (!options.Contains(stage))
            {
                return Fail(400, $"{_deviceSerial} cannot move from {(details.AuditStage == null ? "no stage" : ((VerificationAuditStage)details.AuditStage).ToString())} to {stage}.");
            }
            details.AuditStage = auditStage;
            details.AuditStageUpdateDateTime = DateTime.UtcNow;
            new DeviceVerificationDetailRepository().Upsert(details);
            response.Data = details;
            return response;
        }

        /// <summary>
        /// The stages a device may move to from the given stage.
        /// </summary>
        public List<VerificationAuditStage> GetNextAuditStageOptions(VerificationAuditStage currentAuditStage)
        {
            return NextAuditStages.TryGetValue(currentAuditStage, out var options) ? options.ToList() : new List<VerificationAuditStage>();
        }

        /// <summary>
        /// 200 when the caller has an access token and the device is under verification, else the error.
        /// </summary>
        private ApiResponse CheckDevice()
        {
            if (_accessToken == null) return Fail(401, "Invalid Access Token.");
            using var db = new RetailCamControlPanelContext();
            if (string.IsNullOrEmpty(_deviceSerial) || !db.CounterHealthChecks.Any(w => w.CompanySerial == _deviceSerial))
            {
                return Fail(404, $"Device {_deviceSerial} is not under verification.");
            }
            return new ApiResponse();
        }

        private DeviceVerificationDetails GetDetails()
        {
            return new DeviceVerificationDetailRepository().GetByDeviceSerial(_deviceSerial).FirstOrDefault()
                ?? new DeviceVerificationDetails { Serial = _deviceSerial };
        }

        private static ApiResponse Fail(int status, string error)
        {
            return new ApiResponse { Status = status, Error = error };
        }
    }
}
