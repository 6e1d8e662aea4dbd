using System.Collections.Generic;

namespace VelbeMex.ViewModel
{
    /// <summary>
    /// Pages to grant and to take away.
    /// </summary>
    public class SetAccessiblePagesVM
    {
        public IEnumerable<string> PageIdsToAdd { get; set; }
        public IEnumerable<string> PageIdsToRemove { get; set; }
    }
}
