using FensaTix.DomainObject.ViewModel;
using FensaTix.TORTELIOEnum;
using System;

namespace DataManagerAPI.ViewModels
{
    public class ReverificationRequest
    {
        public int ReverificationTriggerSource { get; set; }
        public int ReverificationReason { get; set; }

        /// <summary>
        /// Each int goes through ToString and then Enum.Parse, so 2 becomes the member whose value
        /// is 2, and a number with no named member still parses. The request must not be null.
        /// </summary>
        public static FensaTix.DomainObject.ViewModel.ReverificationRequest ToDomainVM(ReverificationRequest request)
        {
            return new FensaTix.DomainObject.ViewModel.ReverificationRequest
            {
                ReverificationTriggerSource = Enum.Parse<ReverificationTriggerSource>(request.ReverificationTriggerSource.ToString()),
                ReverificationReason = Enum.Parse<ReverificationReason>(request.ReverificationReason.ToString())
            };
        }
    }
}
