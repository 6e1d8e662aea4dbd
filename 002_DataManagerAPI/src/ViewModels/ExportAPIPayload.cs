namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// A Plywood query: the kind of entity it is about and the query as JSON text.
    /// </summary>
    public class ExportAPIPayload
    {
        public string Type { get; set; }
        public string QueryPayload { get; set; }
    }
}
