/*
 * What started a data preparation job. DataPreparationRule is 0, so an unset value reads as
 * rule-triggered.
 */
using System.ComponentModel;

namespace VelbeMex.Enums.IncidentModule
{
    public enum DataPreparationJobTriggerBy
    {
        [Description("Data Preparation Rule")]
        DataPreparationRule = 0,

        [Description("Manual Creation")]
        ManualCreation = 1,
    }
}
