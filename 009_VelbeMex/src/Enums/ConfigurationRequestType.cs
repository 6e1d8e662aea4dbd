/*
 * Numbers every kind of configuration request in one flat list valued 1 to 165. It covers tickets,
 * company and site setup, device and area events, billing, contacts, incidents, buses, events and
 * tagging. Values are assigned explicitly and mostly in sequence, so a new kind takes the next
 * free number after 165 rather than a slot in the middle. Changing an existing number changes what
 * any stored or sent integer maps to. The #region blocks only group members for reading and change
 * no value.
 */
namespace VelbeMex.Enums
{ 
    public enum ConfigurationRequestType
    {
        SupportTicketCreation = 1,
        CompanyCreation = 2,
        CompanyDeletion = 3,
        SiteCreation = 4,
        SiteDeletion = 5,
        AreaCreation = 6,
        AreaDeletion = 7,
        SiteRefurbishment = 8,
        DeviceActivation = 9,
        DeviceDeactivation = 10,
        /// <summary>
        /// SiteEventType numbers the same site events separately. TillPredictionValueIncreased is 1
        /// there but 11 here, so the two enums cannot be cast to each other.
        /// </summary>
        TillPredictionValueIncreasedEvent = 11,
        TillPredictionValueIDecreasedEvent = 12,
        SiteHighDiscrepancyEvent = 13,
        UntagSiteRequest = 14,
        /// <summary>
        /// Values 15 to 22 and 29 to 36 are device event requests. DeviceEventType numbers those
        /// events on its own scale, so DeviceOfflineEvent is 20 here while Offline is 8 there.
        /// </summary>
        DeviceReadinessEvent = 15,
        UntagDeviceRequest = 16,
        TagAutoDeviceApplyFail = 17,
        DeviceRebootEvent = 18,
        DeviceHighTemperatureEvent = 19,
        DeviceOfflineEvent = 20,
        DeviceRaspicamNotRunningEvent = 21,
        DeviceLowStorageTag = 22,
        /// <summary>
        /// AreaEventType has AreaOverCrowded at 4 and AreaRequiredAttention at 5, against 23 and 24
        /// here.
        /// </summary>
        AreaOverCrowded = 23,
        AreaRequiredAttention = 24,
        ImportJob = 25,
        BulkImportSalesTransaction = 26,
        SalesTransactionAggregation = 27,
        InstallationSupportWorkspaceCreation = 28,
        DeviceAbnormalNoiseEvent = 29,
        DeviceAbnormalSpikeEvent = 30,
        DeviceAbnormalMissingDataEvent = 31,
        DeviceAbnormalStepChangeEvent = 32,
        /// <summary>
        /// These two underscore members match DeviceEventType's AbnormalEnvironment members, which
        /// are valued 5 and 6 there.
        /// </summary>
        DeviceAbnormalEnvironmentEvent_SuddenLightChange = 33,
        DeviceAbnormalEnvironmentEvent_SignificantLiveViewChanged = 34,
        DeviceFullStorageEvent = 35,
        DeviceNoPowerEvent = 36,
        DataAvailableBeforeSiteFirstTuneEvent = 37,
        Alert = 38,
        DataPatching = 39,
        ResetWashroomAreaMetricCurrentValue = 40,
        SetSiteWifiDwellTime = 41,
        SendMessage = 42,
        LeadTrackerUpdate = 43,
        PatchSiteAreaDataBeforeSiteFirstTune = 44,
        DataAvailableDuringPublicHolidayEvent = 45,
        SetSiteOperatingHours = 46,
        SetProjectHealthCheckDetailRequest = 47,
        AssignAccountManagerRequest = 48,
        SetSuggestedScheduleRequest = 49,
        SetCustomerMeetingLoadRequest = 50,
        UpdateWarehouseRequest = 51,
        ResetToSuggestedScheduleRequest = 52,
        SetActualScheduleRequest = 53,
        SetModifyScheduleRequest = 54,
        EnvironmentLearningObjectDetectionEvent = 55,

        CallCentreCreationRequest = 56,
        TriggerOptaplannerRequest = 57,

        #region Billing
        /// <summary>
        /// These names match members of PaymentActionEnum, CreditActionEnum and
        /// SubscriptionActionEnum. Those enums number their members from 1, so 58 to 63 here cannot
        /// be cast to them.
        /// </summary>
        AddPaymentRequest = 58,
        AddCreditRequest = 59,
        ConsumeCreditRequest = 60,
        AddSubscriptionPlanRequest = 61,
        SubscribePlanRequest = 62,
        UnsubscribePlanRequest = 63,
        #endregion Billing

        SetStaffRequest = 64,
        DeleteStaffRequest = 65,
        SetVerificationStatusRequest = 66,
        SetVerificationStageStatusLinkRequest = 67,
        DeleteVerificationStageStatusLinkRequest = 68,
        AssignCallRequest = 69,
        CallCentreUpdateRequest = 70,
        CallCompletionRequest = 71,
        SuspectedOfflineDeviceEventRequest = 72,
        SnoozeSuspectedOfflineDeviceEventRequest = 73,
        /// <summary>
        /// Values jump from 73 to 80. Casting 74 to 79 gives an unnamed value, and Enum.IsDefined
        /// returns false for it.
        /// </summary>
        ExportReportRequest = 80,
        ContactCreationRequest = 81,
        ContactDeletionRequest = 82,
        ContactUpdateRequest = 83,
        ContactGroupCreationRequest = 84,
        ContactGroupDeletionRequest = 85,
        ContactGroupUpdateRequest = 86,
        LinkContactRequest = 87,
        UnlinkContactRequest = 88,
        CreateRuleRequest = 89,
        UpdateRuleRequest = 90,
        DeleteRuleRequest = 91,
        /// <summary>
        /// AreaEventType has WashroomThresholdBreached at 6 against 92 here, and
        /// AreaSmartOccupancyDiscrepancy at 7 against 102.
        /// </summary>
        WashroomThresholdBreachedEventRequest = 92,
        CreateReportScheduleRequest = 93,
        UpdateReportScheduleRequest = 94,
        RegisterUserDeviceRequest = 95,
        UnregisterUserDeviceRequest = 96,
        CreateIncidentTaskRequest = 97,
        UpdateIncidentTaskRequest = 98,
        CreateRegistryRequest = 99,
        UpdateRegistryRequest = 100,
        LogServiceHeartBeatRequest = 101,
        AreaSmartOccupancyEventRequest = 102,
        SaveInstance = 103,
        SaveAsInstance = 104,
        DeviceRefurbishServiceRequest = 105,
        LogServerHealthCheckRequest = 106,
        LogAggregatedServiceHeartBeatRequest = 107,
        LogAggregatedServerHealthCheckRequest = 108,
        StartAppRequest = 109,

        #region Data Insert
        InsertDataRequest = 110,
        FileRecordCreationRequest = 111,
        #endregion Data Insert

        RocketChatNotedRequest = 112,
        RocketChatNoResponseRequest = 113,
        RocketChatUntagRequest = 114,

        #region Dataset Preparation
        CreateDataPreparationIncidentRequest = 115,
        ResolveDataPreparationIncidentRequest = 116,
        #endregion Dataset Preparation

        #region X Helpdesk
        CreateHelpdeskIncidentRequest = 117,
        UpdateHelpdeskIncidentRequest = 118,
        CompleteHelpdeskIncidentRequest = 119,
        #endregion X Helpdesk

        #region Event
        /// <summary>
        /// Event types and events each take creation, update and deletion at three consecutive
        /// values. The bus module below repeats that layout for buses and stations, from 126 to
        /// 131.
        /// </summary>
        EventTypeCreationRequest = 120,
        EventTypeUpdateRequest = 121,
        EventTypeDeletionRequest = 122,

        EventCreationRequest = 123,
        EventUpdateRequest = 124,
        EventDeletionRequest = 125,
        #endregion Event

        #region Bus Module
        BusCreationRequest = 126,
        BusUpdateRequest = 127,
        BusDeletionRequest = 128,

        BusStationCreationRequest = 129,
        BusStationUpdateRequest = 130,
        BusStationDeletionRequest = 131,
        #endregion Bus Module

        DeactivateCompanyRequest = 132,
        SetCentralCompanyActivationStatusRequest = 133,
        SetCompanyActivationStatusRequest = 134,

        PathmapUpdateRequest = 135,

        /// <summary>
        /// These requests and the one at 142 match DeviceEventType's PhysicalRebootRequired,
        /// FlickerDetected and CM4StereoImageAnalyzerBlocked, which are 19, 20 and 21 there.
        /// </summary>
        DevicePhysicalRebootRequiredTagRequest = 136,
        DeviceHorizontalBandFlickeringEventRequest = 137,

        AddUserCommentRequest = 138,
        RemoveUserCommentRequest = 139,
        PrepareDataRequest = 140,

        CreateDashboardReport = 141,

        DeviceCM4StereoImageAnalyzerBlockedRequest = 142,
        UpdateProjectManagementDetailsRequest = 143,

        SaveAsWidget = 144,

        BillingSummaryGenerationRequest = 145,
        StatementGenerationRequest = 146,
        PaymentCreationRequest = 147,
        RevertPaymentRequest = 148,

        SagePaymentRequest = 149,
        QuotationCreationRequest = 150,
        MsGraphRequest = 151,

        #region Opportunity and Odoo

        /// <summary>
        /// Tag and untag requests come in pairs, each at two consecutive values.
        /// </summary>
        TagOdooRequest = 152,
        UntagOdooRequest = 153,
        TagOpportunityRequest = 154,
        UntagOpportunityRequest = 155,
        TagRequest = 156,
        UntagRequest = 157,
        CreateTagRequest = 158,
        #endregion Opportunity and Odoo

        RecipientGroupCreationRequest = 159,
        RecipientGroupDeletionRequest = 160,
        RecipientGroupUpdateRequest = 161,
        EditUserCommentRequest = 162,
        RegisterAndAllocateDeviceRequest = 163,
        UpdateUserPageAccessRequest = 164,
        /// <summary>
        /// This is the highest value, 165, so a new kind starts at 166.
        /// </summary>
        CRMWorkspaceLastCatchUpDateRequest = 165,
    }
}
