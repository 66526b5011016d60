/*
 * Declares a contract that returns a dictionary keyed by Guid, with RibbonToggleButton values.
 */
using System;
using System.Collections.Generic;

using caltevia.Common.AddInExpress.Model;

namespace caltevia.Common.AddInExpress.Contracts
{
    public interface IAdxRibbonButtonMappingProvider
    {
        IDictionary<Guid, RibbonToggleButton> GetAdxRibbonButtonMapping();
    }
}
