/*
 * The input lists serials and feature names to check. Each output holds one serial and a list of
 * feature names, each with an IsCompatible flag.
 */
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    public class ModuleFeature
    {
        public string FeatureName { get; set; }
        public bool IsCompatible { get; set; }
    }

    public class DeviceModuleFeatureViewModelOutput
    {
        public string serial { get; set; }
        public List<ModuleFeature> ModuleFeatureList { get; set; }
    }

    public class DeviceModuleFeatureViewModelInput
    {
        public List<string> serial { get; set; }
        public List<string> featureNameToCheckList { get; set; }
    }
}
