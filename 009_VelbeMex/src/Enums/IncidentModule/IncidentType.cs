/*
 * Names incident categories with Description labels, with implicit values running 1 to 4 from Call
 * to AccuracyConcern.
 */
using System.ComponentModel;

namespace VelbeMex.Enums.IncidentModule
{
    public enum IncidentType
    {
        [Description("Call")] Call = 1,
        [Description("Helpdesk")] Helpdesk,
        [Description("Data Preparation")] DataPreparation,
        [Description("Accuracy Concern")] AccuracyConcern
    }
}
