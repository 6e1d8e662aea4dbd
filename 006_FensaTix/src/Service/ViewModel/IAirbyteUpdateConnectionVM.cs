/*
 * Declares a settable connection identifier plus a list of operation identifiers for updates.
 */
using System;
using System.Collections.Generic;

namespace Service.ViewModel
{
    public interface IAirbyteUpdateConnectionVM
    {
        String connectionId { get; set; }
        List<String> operationIds { get; set; }
    }
}
