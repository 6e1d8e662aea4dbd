namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// One changed setting of an area space or booking: its type, name and the chosen value as text.
    /// </summary>
    public class ConfigurationChange
    {
        public string DataType { get; set; }
        public string ConfigName { get; set; }
        public string SelectedValue { get; set; }
    }
}
