/*
 * Declares settable source and destination identifiers needed to create a connection.
 */
using System;

namespace Service.ViewModel
{
    public interface IAirbyteCreateConnectionVM
    {
        String sourceId { get; set; }
        String destinationId { get; set; }
    }
}
