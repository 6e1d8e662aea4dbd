/*
 * Keeps call records in a call-centre repository: it opens a call for an opportunity, and then,
 * looked up by record Id, sets its remark or assignee or closes it with a status and a UTC done
 * time. Each public method reads through the one repository made in the constructor, changes the
 * entity and writes it back with Upsert. Any failure reaches the caller as a new plain Exception
 * whose message begins with a method name and a colon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FensaTix.Repository.Workspace;
using FensaTix.Database.Workspace;
using System.Diagnostics;
using VelbeMex.ViewModel;
using FensaTix.Utility;
using FensaTixCallCentre = FensaTix.Database.Module.IncidentModule.Call;

namespace FensaTix.Domain.Service
{
    public class CallManager
    {
        private readonly Workspace_FensaTixCallCentreRepository _fensaTixCentreRepository;
        // The logging address is Config.json's LoggingModuleAPIUrl (this machine); the fixed hosts are the fallback.
        private string LoggingModuleAPIUrl = DataManagerAPI.Helpers.Utility.GetThisServerDataManagerHostAddress("LoggingModuleAPIUrl", (TORTELIOUtility.IsLocalDebug()) ? "https://localhost:61608" : (TORTELIOUtility.IsStaging()) ? "http://192.168.2.60:8783" : "https://logging.example");

        public CallManager()
        {
            _fensaTixCentreRepository = new Workspace_FensaTixCallCentreRepository();
        }



        /// <summary>
        /// Refuses a new record when one already has the same Id, or has the same CallType and
        /// OpportunityId and a status outside 3, 4 and 5. For example, an open call of type 2 with
        /// status 1 on opportunity 50 blocks a second type-2 request for 50, but once it has status
        /// 4 a new record is created.
        /// </summary>
        public void CreateCallRequest(CallCentreVM callCentreVM)
        {
            try
            {
                // A matching call with one of these CallStatus values no longer blocks a new
                // request.
                List<int> doneCheckList = new List<int>() { 3, 4, 5 };
                FensaTixCallCentre fensaTixCallCentre = _fensaTixCentreRepository.GetWhere(s => s.Id == callCentreVM.Id 
                                                          || (s.CallType == callCentreVM.CallType && s.OpportunityId == callCentreVM.OpportunityId && !doneCheckList.Contains(s.CallStatus))).FirstOrDefault();

                if (fensaTixCallCentre == null)
                {

                    if (callCentreVM != null)
                    {
                        // Copies only CallType, OpportunityId, Assignee and CallStatus from the
                        // view model, and stamps the creation time here in UTC. Id and Remark are
                        // not taken from the view model.
                        FensaTixCallCentre callCentre = new FensaTixCallCentre()
                        {
                            CallType = callCentreVM.CallType,
                            OpportunityId = callCentreVM.OpportunityId,
                            UtcCreatedDateTime = DateTime.UtcNow,
                            Assignee = callCentreVM.Assignee,
                            CallStatus = callCentreVM.CallStatus,

                        };
                        _fensaTixCentreRepository.Upsert(callCentre);
                    }
                }
                else
                {
                    // This exception also passes through the catch below, so the caller sees
                    // "CreateCallRequest : Call List has been exists!".
                    throw new Exception("Call List has been exists!");
                }


            }
            catch (Exception e)
            {
                // Frame 0 of e's stack trace is the method where e was thrown, so an error from
                // inside the repository carries that inner method's name rather than this one. The
                // new exception gets no inner exception, so the original type and trace are not
                // passed on.
                throw new Exception(new StackTrace(e).GetFrame(0).GetMethod().Name + " : " + e.Message);
            }
        }

        /// <summary>
        /// Overwrites the whole remark with the given value, whatever it is.
        /// </summary>
        public void UpdateRemark(long Id, string Remark)
        {
            try
            {
                FensaTixCallCentre fensaTixCallCentre = _fensaTixCentreRepository.GetWhere(s => s.Id == Id).FirstOrDefault();
                if (fensaTixCallCentre != null)
                {
                    fensaTixCallCentre.Remark = Remark;
                    _fensaTixCentreRepository.Upsert(fensaTixCallCentre);
                }
                else
                {
                    throw new Exception("Call Log doesn't exists");
                }
            }
            catch (Exception e)
            {
                throw new Exception(new StackTrace(e).GetFrame(0).GetMethod().Name + " : " + e.Message);
            }
        }

        /// <summary>
        /// Accepts any status value. Passing 3, 4 or 5 stops this record from blocking
        /// CreateCallRequest for the same CallType and OpportunityId.
        /// </summary>
        public void DoneCall(long Id, int CallStatus)
        {
            try
            {
                FensaTixCallCentre fensaTixCallCentre = _fensaTixCentreRepository.GetWhere(s => s.Id == Id).FirstOrDefault();

                if (fensaTixCallCentre != null)
                {
                    fensaTixCallCentre.UtcCallDoneDate = DateTime.UtcNow;
                    fensaTixCallCentre.CallStatus = CallStatus;
                    _fensaTixCentreRepository.Upsert(fensaTixCallCentre);
                }
                else
                {
                    throw new Exception("Call Log doesn't exists");
                }
            }

            catch (Exception e)
            {
                throw new Exception(new StackTrace(e).GetFrame(0).GetMethod().Name + " : " + e.Message);
            }
        }

        /// <summary>
        /// Replaces the assignee with the given id. The id is not checked against any user list
        /// here.
        /// </summary>
        public void SetAssignee(long Id, int AssigneeId)
        {
            try
            {
                FensaTixCallCentre fensaTixCallCentre = _fensaTixCentreRepository.GetWhere(s => s.Id == Id).FirstOrDefault();
                if (fensaTixCallCentre != null)
                {
                    fensaTixCallCentre.Assignee = AssigneeId;
                    _fensaTixCentreRepository.Upsert(fensaTixCallCentre);
                }
                else
                {
                    throw new Exception("Call Log doesn't exists");
                }
            }
            catch (Exception e)
            {
                throw new Exception(new StackTrace(e).GetFrame(0).GetMethod().Name + " : " + e.Message);
            }
        }
    }
}
