/*
 * Declares a single settable source identifier used when updating a source.
 */
using System;

namespace Service.ViewModel
{
    public interface IAirbyteUpdateSourceVM
    {
        String sourceId { get; set; }
    }
}
