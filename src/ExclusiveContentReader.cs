using System;

namespace Escape
{
    /// <summary>
    /// Content helper that FlexibleContentManager creates for its assets.
    /// </summary>
    public class ExclusiveContentReader
    {
        public ExclusiveContentReader(FlexibleContentManager pManager, IServiceProvider pServiceProvider)
        {
        }
    }
}
