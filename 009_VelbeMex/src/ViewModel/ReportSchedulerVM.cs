/*
 * Report scheduler log record with ReportSchedulerId, CreateId and a message.
 */
namespace VelbeMex.ViewModel
{
    public class ReportSchedulerVM : LogBaseVM
    {
        public long ReportSchedulerId { get; set; }
        public long CreateId { get; set; }
        public string Message { get; set; }
    }
}
