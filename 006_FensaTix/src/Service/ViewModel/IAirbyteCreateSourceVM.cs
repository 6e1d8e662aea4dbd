/*
 * Declares settable workspace and source definition identifiers for creating a source.
 */
using System;

namespace Service.ViewModel
{
    public interface IAirbyteCreateSourceVM
    {
        String workspaceId { get; set; }        
        String sourceDefinitionId { get; set; }
    }
}
