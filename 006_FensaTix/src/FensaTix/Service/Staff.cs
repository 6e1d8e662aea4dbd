/*
 * Validates a staff view model. Validate requires a nonzero CompanyId and a non-empty FirstName
 * and EmployeeId. It throws one System.Exception listing every failure, or only the null-payload
 * message.
 */
using System;
using VelbeMex.ViewModel;
using Microsoft.EntityFrameworkCore;

namespace FensaTix.Service
{
    public class Staff {
        public StaffVM _staff { get; private set; }

        public Staff(StaffVM staff) {
            _staff = staff;
        }

        public void Validate() {
            string message = "";
            if (_staff == null) {
                message = "Payload cannot be null!";
            } else {
                if (_staff.CompanyId == 0) {
                    message += "CompanyId cannot be 0\n";
                }
                // Null and "" are rejected; whitespace-only names pass.
                if (_staff.FirstName == null || _staff.FirstName == "") {
                    message += "FirstName cannot be blank\n";
                }
                if (_staff.EmployeeId == null || _staff.EmployeeId == "") {
                    message += "EmployeeId cannot be blank\n";
                }
            }
            if (message != "") {
                throw new System.Exception(message);
            }
        }
    }
}
