using caltevia.Common.AddInExpress.Model;

namespace caltevia.Common.AddInExpress.Contracts
{
    /// <summary>
    /// Maps each button's Guid identifier to the ribbon toggle button it stands for.
    /// </summary>
    public interface IAdxRibbonButtonMappingProvider
    {
        System.Collections.Generic.IDictionary<System.Guid, RibbonToggleButton> GetAdxRibbonButtonMapping();
    }
}
