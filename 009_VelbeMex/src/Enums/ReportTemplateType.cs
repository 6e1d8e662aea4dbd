/*
 * Report template kinds. MetaTemplate is 0, so it is the default.
 */
namespace VelbeMex.Enums
{
    public enum ReportTemplateType
    {
        MetaTemplate = 0,
        CustomBinded = 1,
        Custom = 2,
    }
}
