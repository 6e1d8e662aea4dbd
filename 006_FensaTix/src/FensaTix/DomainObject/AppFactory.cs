/*
 * Turns an AppVM into the App subclass for its AppType number; SalesTracker is the only type
 * handled, and any other value throws InvalidTypeException carrying that number as text.
 */
using DomainObject.ViewModel;
using FensaTix.TORTELIOException;
using VelbeMex.Enums;

namespace FensaTix.DomainObject
{
    /// <summary>
    /// Builds the app of an AppVM by its AppType.
    /// </summary>
    public static class AppFactory
    {
        public static App CreateInstance(AppVM appVM)
        {
            switch ((AppType)appVM.AppType)
            {
                case AppType.SalesTracker:
                    return new App_SalesTracker(appVM);
                default:
                    throw new InvalidTypeException("Unknown app type", appVM.AppType.ToString());
            }
        }
    }
}
