/*
 * Declares a single settable destination identifier used when updating a destination.
 */
using System;

namespace Service.ViewModel
{
    public interface IAirbyteUpdateDestinationVM
    {
        String destinationId { get; set; }
    }
}
