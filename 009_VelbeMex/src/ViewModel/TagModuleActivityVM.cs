/*
 * Tag module log record adding only a message to the base fields.
 */
namespace VelbeMex.ViewModel
{
    public class TagModuleActivityVM : LogBaseVM
    {
        public string Message { get; set; }
    }
}
