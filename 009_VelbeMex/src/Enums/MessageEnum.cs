/*
 * Messaging channels. The first member is 0, so it is the default value.
 */
namespace VelbeMex.Enums
{
    public enum MessageEnum
    {
        Novu = 0,
        RocketChat = 1,
    }
}
