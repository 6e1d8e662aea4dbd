using System;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using Service.ViewModel;
using VelbeMex.ViewModel;

namespace FensaTix.Domain.Service
{
    /// <summary>
    /// The planner's staff and their shift preferences, wages and site links. Each upsert runs the payload's
    /// validator (FensaTix.Service) first, so a refused payload changes nothing. A payload with an Id names that row
    /// (an unknown Id is refused); without one it names the row of the same natural key.
    /// </summary>
    public class StaffManager
    {
        private readonly StaffsRepository _staffsRepository = new StaffsRepository();
        private readonly ShiftPreferencesRepository _shiftPreferencesRepository = new ShiftPreferencesRepository();
        private readonly ShiftWagesRepository _shiftWagesRepository = new ShiftWagesRepository();
        private readonly StaffRelationLinksRepository _staffRelationLinksRepository = new StaffRelationLinksRepository();

        public object GetStaffById(long staffId)
        {
            return _staffsRepository.GetOne(w => w.Id == staffId) ?? throw new Exception("Staff not found");
        }

        /// <summary>
        /// Updates the staff member of the Id, or else of the company's employee id; adds one when there is none.
        /// </summary>
        public void UpsertStaff(StaffVM staffVM)
        {
            new FensaTix.Service.Staff(staffVM).Validate();
            Staffs staff = FindStaff(staffVM) ?? new Staffs();
            staff.CompanyId = staffVM.CompanyId;
            staff.FirstName = staffVM.FirstName;
            staff.LastName = staffVM.LastName;
            staff.EmployeeId = staffVM.EmployeeId;
            _staffsRepository.Upsert(staff);
        }

        public void DeleteStaff(long staffId)
        {
            _staffsRepository.Delete(_staffsRepository.GetOne(w => w.Id == staffId) ?? throw new Exception("Staff not found"));
        }

        public void DeleteStaff(StaffVM staffVM)
        {
            _staffsRepository.Delete(FindStaff(staffVM) ?? throw new Exception("Staff not found"));
        }

        /// <summary>
        /// Updates the shift of the Id, or else the same shift of the same site or area; adds one when there is none.
        /// </summary>
        public void UpsertShiftPreference(ShiftPreferenceVM shiftPreferenceVM)
        {
            new FensaTix.Service.ShiftPreference(shiftPreferenceVM).Validate();
            ShiftPreferences preference = FindShiftPreference(shiftPreferenceVM) ?? new ShiftPreferences();
            preference.CompanyId = shiftPreferenceVM.CompanyId;
            preference.GranularityType = shiftPreferenceVM.GranularityType;
            preference.GranularityId = shiftPreferenceVM.GranularityId;
            preference.StartTime = shiftPreferenceVM.StartTime;
            preference.EndTime = shiftPreferenceVM.EndTime;
            preference.ShiftID = shiftPreferenceVM.ShiftID;
            _shiftPreferencesRepository.Upsert(preference);
        }

        public void DeleteShiftPreference(ShiftPreferenceVM shiftPreferenceVM)
        {
            _shiftPreferencesRepository.Delete(FindShiftPreference(shiftPreferenceVM) ?? throw new Exception("Shift preference not found"));
        }

        /// <summary>
        /// Updates the wage of the Id, or else of the same shift, site or area and solution; adds one when there is none.
        /// </summary>
        public void UpsertShiftWage(ShiftWageVM shiftWageVM)
        {
            new FensaTix.Service.ShiftWage(shiftWageVM).Validate();
            ShiftWages wage = FindShiftWage(shiftWageVM) ?? new ShiftWages();
            wage.CompanyId = shiftWageVM.CompanyId;
            wage.GranularityType = shiftWageVM.GranularityType;
            wage.GranularityID = shiftWageVM.GranularityID;
            wage.SolutionId = shiftWageVM.SolutionId;
            wage.Wage = shiftWageVM.Wage;
            wage.WageType = shiftWageVM.WageType;
            wage.ShiftID = shiftWageVM.ShiftID;
            _shiftWagesRepository.Upsert(wage);
        }

        public void DeleteShiftWage(ShiftWageVM shiftWageVM)
        {
            _shiftWagesRepository.Delete(FindShiftWage(shiftWageVM) ?? throw new Exception("Shift wage not found"));
        }

        /// <summary>
        /// Links the employee to the site or area once; a link that is there already is kept.
        /// </summary>
        public void UpsertStaffRelationLink(StaffRelationLinkVM staffRelationLinkVM)
        {
            new FensaTix.Service.StaffRelationLink(staffRelationLinkVM).Validate();
            StaffRelationLinks link = FindStaffRelationLink(staffRelationLinkVM) ?? new StaffRelationLinks();
            link.CompanyId = staffRelationLinkVM.CompanyId;
            link.GranularityType = staffRelationLinkVM.GranularityType;
            link.GranularityID = staffRelationLinkVM.GranularityID;
            link.StaffEmployeeId = staffRelationLinkVM.StaffEmployeeId;
            _staffRelationLinksRepository.Upsert(link);
        }

        public void DeleteStaffRelationLink(StaffRelationLinkVM staffRelationLinkVM)
        {
            _staffRelationLinksRepository.Delete(FindStaffRelationLink(staffRelationLinkVM) ?? throw new Exception("Staff relation link not found"));
        }

        private Staffs FindStaff(StaffVM staffVM)
        {
            if (staffVM == null) throw new Exception("Payload cannot be null!");
            return staffVM.Id != 0
                ? _staffsRepository.GetOne(w => w.Id == staffVM.Id) ?? throw new Exception("Staff not found")
                : _staffsRepository.GetOne(w => w.CompanyId == staffVM.CompanyId && w.EmployeeId == staffVM.EmployeeId);
        }

        private ShiftPreferences FindShiftPreference(ShiftPreferenceVM vm)
        {
            if (vm == null) throw new Exception("Payload cannot be null!");
            return vm.Id != 0
                ? _shiftPreferencesRepository.GetOne(w => w.Id == vm.Id) ?? throw new Exception("Shift preference not found")
                : _shiftPreferencesRepository.GetOne(w => w.CompanyId == vm.CompanyId && w.GranularityType == vm.GranularityType
                    && w.GranularityId == vm.GranularityId && w.ShiftID == vm.ShiftID);
        }

        private ShiftWages FindShiftWage(ShiftWageVM vm)
        {
            if (vm == null) throw new Exception("Payload cannot be null!");
            return vm.Id != 0
                ? _shiftWagesRepository.GetOne(w => w.Id == vm.Id) ?? throw new Exception("Shift wage not found")
                : _shiftWagesRepository.GetOne(w => w.CompanyId == vm.CompanyId && w.GranularityType == vm.GranularityType
                    && w.GranularityID == vm.GranularityID && w.SolutionId == vm.SolutionId && w.ShiftID == vm.ShiftID);
        }

        private StaffRelationLinks FindStaffRelationLink(StaffRelationLinkVM vm)
        {
            if (vm == null) throw new Exception("Payload cannot be null!");
            return vm.Id != 0
                ? _staffRelationLinksRepository.GetOne(w => w.Id == vm.Id) ?? throw new Exception("Staff relation link not found")
                : _staffRelationLinksRepository.GetOne(w => w.CompanyId == vm.CompanyId && w.GranularityType == vm.GranularityType
                    && w.GranularityID == vm.GranularityID && w.StaffEmployeeId == vm.StaffEmployeeId);
        }
    }
}
