using System.Collections.Generic;
using AddinExpress.MSO;

namespace caltevia.Common.AddInExpress.Contracts
{
    /// <summary>
    /// Returns each button created in code paired with the ribbon component it stands for.
    /// </summary>
    public delegate IList<(IADXRibbonComponent button, IADXRibbonComponent source)> GetButtonsWithoutIdMappings();
}
