/*
 * Log record tying a free-text message to one user's id.
 */
using VelbeMex.ViewModel;

namespace VelbeMex.LogViewModel
{
    public class UserActivityVM : LogBaseVM
    {
        public long UserId { get; set; }
        public string Message { get; set; }

    }
}
