/*
 * Validates a shift-wage view model. The constructor keeps the given object, possibly null.
 * Validate checks the company, granularity, wage type, wage, solution and shift fields, and throws
 * one System.Exception that lists every failed rule.
 */
using System;
using VelbeMex.ViewModel;
using Service.ViewModel;

namespace FensaTix.Service
{
    public class ShiftWage {
        public ShiftWageVM _shiftWage { get; private set; }

        public ShiftWage(ShiftWageVM shiftWage) {
            _shiftWage = shiftWage;
        }

        public void Validate() {
            // A null payload yields only the single message, with no trailing newline. Otherwise
            // each failed check adds its own newline-terminated line.
            string message = "";
            if (_shiftWage == null) {
                message = "Payload cannot be null!";
            } else {
                if (_shiftWage.CompanyId == 0) {
                    message += "CompanyId cannot be 0\n";
                }
                if (_shiftWage.GranularityID == null || _shiftWage.GranularityID == "") {
                    message += "GranularityID cannot be blank\n";
                }
                if (_shiftWage.GranularityType == 0) {
                    message += "GranularityType cannot be 0\n";
                }
                if (_shiftWage.WageType == 0) {
                    message += "WageType cannot be 0\n";
                }
                // Only a Wage exactly equal to zero is rejected here.
                if (_shiftWage.Wage == 0) {
                    message += "Wage cannot be 0\n";
                }
                if (_shiftWage.SolutionId == 0) {
                    message += "SolutionId cannot be 0\n";
                }
                if (_shiftWage.ShiftID == null || _shiftWage.ShiftID == "") {
                    message += "ShiftID cannot be blank\n";
                }
            }
            // Callers must catch System.Exception itself, since no narrower exception type is
            // thrown.
            if (message != "") {
                throw new System.Exception(message);
            }
        }
    }
}
