/*
 * Checks which tuning stages a verification workspace is in and whether tuning can start, and
 * looks up tuning and verification SLA values. Both SLA methods run the same Presto query through
 * PrestoHelper, parse the response message as JSON and deserialize its "data" element into
 * VerificationSLAViewVM. They then pick one property of that view model according to the
 * workspace's audit stage. No state is shared, so each call runs its own query, and -1 means no
 * SLA was found.
 */
using FensaTix.DomainObject;
using FensaTix.DomainObject.ViewModel;
using FensaTix.TORTELIOEnum;
using FensaTix.Utility;
using FensaTix.Utility.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using MethodResponse = DataManagerAPI.ViewModels.MethodResponse;
using PrestoUtility = DataManagerAPI.Helper.PrestoHelper;

namespace FensaTix.Service
{
    public class VerificationPolicyService
    {
        /// <summary>
        /// Only TuningInProgress, TuningCompleted and TuningClosed count as tuning stages, so
        /// TuningStart and every verification stage return false.
        /// </summary>
        public bool TuningStageValid(VerificationAuditStage tuningStage)
        {
            switch (tuningStage)
            {
                case VerificationAuditStage.TuningInProgress:
                case VerificationAuditStage.TuningCompleted:
                case VerificationAuditStage.TuningClosed:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only a device being attached is checked, not the audit stage; a null workspace throws
        /// NullReferenceException.
        /// </summary>
        public bool CanStartTuning(VerificationWorkspace workspace)
        {
            return workspace.Device != null;
        }

        public long CalculateTuningSLA(VerificationWorkspace workspace)
        {
            // -1 is kept as the result for finished stages and whenever the query fails or returns
            // an empty message.
            long tuningSLA = -1;
            string sql;

            switch (workspace.AuditStage)
            {
                // These finished stages skip the query entirely and return -1.
                case VerificationAuditStage.TuningCompleted:
                case VerificationAuditStage.TuningClosed:
                case VerificationAuditStage.VerifyCompleted:
                    tuningSLA = -1;
                    break;
                // Both start stages read vr32. For example, a workspace at VerifyStart gets the
                // vr32 value from the view, not vr33.
                case VerificationAuditStage.TuningStart:
                case VerificationAuditStage.VerifyStart:
                    MethodResponse queryResponse = new MethodResponse();
                    string sqlView = "hive.default.vr_verification_sla_view";
                    sql = "select * from " + sqlView + ";";
                    queryResponse = PrestoUtility.QueryPrestoDB(sql, false, false);
                    // Both checks guard JObject.Parse, which throws on an empty string.
                    if (queryResponse.IsSuccessful && !String.IsNullOrEmpty(queryResponse.Message))
                    {
                        // The "data" element is written back out as compact JSON text so
                        // JsonConvert can deserialize it into the view model; it must be a single
                        // object with that shape.
                        var dataRow = JObject.Parse(queryResponse.Message)["data"]
                        .ToString(Formatting.None);

                        tuningSLA = JsonConvert.DeserializeObject<VerificationSLAViewVM>(dataRow).vr32;
                    }
                    break;
                // Any stage not listed above, such as TuningInProgress, reads vr33 from the same
                // view.
                default:
                    queryResponse = new MethodResponse();
                    string sqlView2 = "hive.default.vr_verification_sla_view";
                    sql = "select * from " + sqlView2 + ";";
                    queryResponse = PrestoUtility.QueryPrestoDB(sql, false, false);
                    if (queryResponse.IsSuccessful && !String.IsNullOrEmpty(queryResponse.Message))
                    {
                        var dataRow = JObject.Parse(queryResponse.Message)["data"]
                        .ToString(Formatting.None);

                        tuningSLA = JsonConvert.DeserializeObject<VerificationSLAViewVM>(dataRow).vr33;
                    }
                    break;
            }

            return tuningSLA;
        }

        /// <summary>
        /// Unlike the tuning SLA, no stage skips the query here, so -1 comes back only when the
        /// query fails or its message is empty.
        /// </summary>
        public long CalculateVerificationSLA(VerificationWorkspace workspace)
        {
            long verificationSLA = -1;
            string sql;

            switch (workspace.AuditStage)
            {
                // VerifyStart reads vr30; every other stage falls to the default case and reads
                // vr31.
                case VerificationAuditStage.VerifyStart:
                    MethodResponse queryResponse = new MethodResponse();
                    string sqlView = "hive.default.vr_verification_sla_view";
                    sql = "select * from " + sqlView + ";";
                    queryResponse = PrestoUtility.QueryPrestoDB(sql, false, false);
                    if (queryResponse.IsSuccessful && !String.IsNullOrEmpty(queryResponse.Message))
                    {
                        var dataRow = JObject.Parse(queryResponse.Message)["data"]
                        .ToString(Formatting.None);

                        verificationSLA = JsonConvert.DeserializeObject<VerificationSLAViewVM>(dataRow).vr30;
                    }
                    break;
                default:
                    MethodResponse queryResponse2 = new MethodResponse();
                    string sqlView2 = "hive.default.vr_verification_sla_view";
                    sql = "select * from " + sqlView2 + ";";
                    queryResponse2 = PrestoUtility.QueryPrestoDB(sql, false, false);

                    // The same success and non-empty checks guard parsing as in the other
                    // branches.
                    if (queryResponse2.IsSuccessful && !String.IsNullOrEmpty(queryResponse2.Message))
                    {
                        var dataRow = JObject.Parse(queryResponse2.Message)["data"]
                        .ToString(Formatting.None);

                        verificationSLA = JsonConvert.DeserializeObject<VerificationSLAViewVM>(dataRow).vr31;
                    }
                    break;
            }

            return verificationSLA;
        }
    }
}
