/*
 * Exposes one read-only property, both typed and named GetButtonsWithoutIdMappings.
 */
namespace caltevia.Common.AddInExpress.Contracts
{
    public interface IProceduralButtonMappingsProvider
    {
        GetButtonsWithoutIdMappings GetButtonsWithoutIdMappings { get; }
    }
}
