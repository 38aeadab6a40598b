using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Shared, i.e linked between the various projects.
/// </summary>
class HashCodeLookup
{
    /// <summary>
    /// Cached translation from num codes to UC ids.
    /// </summary>
    static internal Dictionary<string, int> NumCodeToId;
}
