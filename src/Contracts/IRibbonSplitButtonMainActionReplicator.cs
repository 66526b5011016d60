/*
 * Contract, itself a procedural mapping provider, that copies a split button's main action into
 * its submenu for one ribbon type, and wires events and localization.
 */
using AddinExpress.MSO;
using System.ComponentModel;

namespace caltevia.Common.AddInExpress.Contracts
{
    public interface IRibbonSplitButtonMainActionReplicator : IProceduralButtonMappingsProvider
    {
        void DuplicateSplitButtonMainToSubmenu(IContainer addinModuleContainer, ADXRibbons ribbonType);

        void SubscribeProceduralButtonEvents();

        void UnsubscribeProceduralButtonEvents();

        void LocalizeProceduralButtons();
    }
}
