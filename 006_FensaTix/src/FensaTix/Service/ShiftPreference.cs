/*
 * Checks a shift-preference view model before use. The constructor stores any value, including
 * null, and Validate must be called separately. Validate gathers every failed field rule into one
 * message and throws if any rule failed.
 */
using VelbeMex.ViewModel;
using System;

namespace FensaTix.Service
{
    public class ShiftPreference {
        /// <summary>
        /// Set only by the constructor. It may hold null, which Validate reports.
        /// </summary>
        public ShiftPreferenceVM _shiftPreference { get; private set; }

        public ShiftPreference(ShiftPreferenceVM shiftPreference) {
            _shiftPreference = shiftPreference;
        }

        public void Validate() {
            // Failed checks append instead of returning early, so one exception lists them all.
            // For example, CompanyId 0 plus ShiftID "" gives "CompanyId cannot be 0\nShiftID
            // cannot be blank\n".
            string message = "";
            if (_shiftPreference == null) {
                message = "Payload cannot be null!";
            } else {
                if (_shiftPreference.CompanyId == 0) {
                    message += "CompanyId cannot be 0\n";
                }
                // Only null and "" count as blank; a value made of spaces passes.
                if (_shiftPreference.GranularityId == null || _shiftPreference.GranularityId == "") {
                    message += "GranularityId cannot be blank\n";
                }
                if (_shiftPreference.GranularityType == 0) {
                    message += "GranularityType cannot be 0\n";
                }
                if (_shiftPreference.StartTime == null) {
                    message += "StartTime cannot be null\n";
                }
                if (_shiftPreference.EndTime == null) {
                    message += "EndTime cannot be null\n";
                }
                if (_shiftPreference.ShiftID == null || _shiftPreference.ShiftID == "") {
                    message += "ShiftID cannot be blank\n";
                }
            }
            // An empty message means every rule passed, so Validate returns normally.
            if (message != "") {
                throw new System.Exception(message);
            }
        }
    }
}
