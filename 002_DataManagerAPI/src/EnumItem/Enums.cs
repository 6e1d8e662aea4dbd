/*
 * Declares two empty classes that have only parameterless constructors.
 */
namespace DataManagerAPI.EnumItem
{
    public class Enums
    {
        public Enums()
        { }
    }

    public class WorkspaceEnum
    {
        public WorkspaceEnum()
        { }
    }
}
