using System;
using System.Collections.Generic;

namespace SyveTia.Common
{
    /// <summary>
    /// Maps a URI string (a scheme of the application's, a public id) to the URI that stands for it.
    /// </summary>
    public interface IUriMapper
    {
        /// <summary>
        /// Every URI that the string may stand for, the first one preferred.
        /// </summary>
        List<Uri> PossibleMappedUris(string uriToMapAsString);

        /// <summary>
        /// The URI that the string stands for, or null where it can't be mapped.
        /// </summary>
        Uri MapUri(string uriToMapAsString);
    }
}
