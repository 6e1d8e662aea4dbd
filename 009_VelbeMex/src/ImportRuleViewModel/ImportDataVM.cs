/*
 * Carries only the numeric identifier of an import job.
 */
namespace VelbeMex.ImportRuleViewModel
{
    public class ImportDataVM
    {
        public long ImportJobId { get; set; }
    }
}
