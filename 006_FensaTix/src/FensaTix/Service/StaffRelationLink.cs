/*
 * Validates a view model holding a company id, a granularity type and id, and a staff employee id.
 * Validate collects a line for each zero or blank value and throws one System.Exception containing
 * them all.
 */
using System;

using VelbeMex.ViewModel;
using Service.ViewModel;
using Microsoft.EntityFrameworkCore;

namespace FensaTix.Service
{
    public class StaffRelationLink {
        public StaffRelationLinkVM _staffRelationLink { get; private set; }

        public StaffRelationLink(StaffRelationLinkVM staffRelationLink) {
            _staffRelationLink = staffRelationLink;
        }

        public void Validate() {
            // Messages are joined in check order. A payload failing only the GranularityType and
            // StaffEmployeeId checks produces "GranularityType cannot be 0\nStaffEmployeeId cannot
            // be blank\n".
            string message = "";
            if (_staffRelationLink == null) {
                message = "Payload cannot be null!";
            } else {
                if (_staffRelationLink.CompanyId == 0) {
                    message += "CompanyId cannot be 0\n";
                }
                if (_staffRelationLink.GranularityType == 0) {
                    message += "GranularityType cannot be 0\n";
                }
                if (_staffRelationLink.GranularityID == null || _staffRelationLink.GranularityID == "") {
                    message += "GranularityID cannot be blank\n";
                }
                if (_staffRelationLink.StaffEmployeeId == null || _staffRelationLink.StaffEmployeeId == "") {
                    message += "StaffEmployeeId cannot be blank\n";
                }                
            }
            if (message != "") {
                throw new System.Exception(message);
            }
        }
    }
}
