using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// The Turnilo configuration (its YAML as JSON): the data cubes with their dimensions and measure groups.
    /// </summary>
    public class TurniloConfigurationVM
    {
        public List<TurniloDataCubeVM> dataCubes { get; set; }
    }

    /// <summary>
    /// A data cube of the Turnilo configuration.
    /// </summary>
    public class TurniloDataCubeVM
    {
        public string name { get; set; }
        public List<TurniloDimensionVM> dimensions { get; set; }
        public List<TurniloMeasureGroupVM> measures { get; set; }
    }

    /// <summary>
    /// A dimension of a data cube: its title, kind ("time" or other), Druid column and optional lookup.
    /// </summary>
    public class TurniloDimensionVM
    {
        public string name { get; set; }
        public string title { get; set; }
        public string kind { get; set; }
        public string druidColumn { get; set; }
        public string lookUpKey { get; set; }
    }

    /// <summary>
    /// A group of measures of a data cube.
    /// </summary>
    public class TurniloMeasureGroupVM
    {
        public List<TurniloMeasureVM> measures { get; set; }
    }

    /// <summary>
    /// A measure: its name, the metric code (Druid column) it aggregates and the aggregate (formulaKey, e.g. "sum").
    /// </summary>
    public class TurniloMeasureVM
    {
        public string name { get; set; }
        public string metricCode { get; set; }
        public string formulaKey { get; set; }
    }

    /// <summary>
    /// The answer of the Plywood endpoint: the resulting dataset.
    /// </summary>
    public class PlywoodResultVM
    {
        public PlywoodResultObj result { get; set; }
    }

    /// <summary>
    /// A Plywood dataset: its attributes, its rows (attribute name to value; a nested dataset is a value of type
    /// DATASET) and, for a split, the key attributes.
    /// </summary>
    public class PlywoodResultObj
    {
        public List<PlywoodAttributeObj> attributes { get; set; }
        public List<Dictionary<string, object>> data { get; set; }
        public List<string> keys { get; set; }
    }

    /// <summary>
    /// An attribute of a Plywood dataset: its name and type (STRING, NUMBER, TIME_RANGE, DATASET, ...).
    /// </summary>
    public class PlywoodAttributeObj
    {
        public string name { get; set; }
        public string type { get; set; }
    }
}
