/*
 * Declares settable workspace and destination definition identifiers for creating a destination.
 */
using System;

namespace Service.ViewModel
{
    public interface IAirbyteCreateDestinationVM
    {
        String workspaceId { get; set; }
        String destinationDefinitionId { get; set; }
    }    
}
