/*
 * For each large custom split button of a given ribbon type, puts a generated button that copies
 * the split button's appearance at the top of each of its submenus. A separator and the original
 * menu items follow it. Each generated button is paired with its split button in a static list.
 * Later calls copy caption and tips from split button to generated button, and copy the split
 * button's event handlers onto it by reflection, matching events by name. The pairs are also
 * exposed through GetButtonsWithoutIdMappings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using AddinExpress.MSO;
using caltevia.Common.AddInExpress.Contracts;
using caltevia.Common.Core.Logging;

namespace caltevia.Common.AddInExpress.Services
{
    /// <summary>
    /// Class to replicate the main action of ribbon split buttons into their submenus.
    /// </summary>
    public class RibbonSplitButtonMainActionReplicator : IRibbonSplitButtonMainActionReplicator, IProceduralButtonMappingsProvider
    {
        /// <summary>
        /// Static, so pairs from every instance and every DuplicateSplitButtonMainToSubmenu call
        /// accumulate here. The lock object is per instance, so it only orders access within one
        /// instance.
        /// </summary>
        private static readonly List<(ADXRibbonButton button, ADXRibbonSplitButton splitButton)> ReplicatedAdxRibbonButtons =
            new List<(ADXRibbonButton button, ADXRibbonSplitButton splitButton)>();

        /// <summary>
        /// Event metadata is read once per type and reused for every pair.
        /// </summary>
        private static readonly EventInfo[] RibbonSplitButtonEvents = typeof(ADXRibbonSplitButton).GetEvents();
        private static readonly EventInfo[] ButtonControlEvents = typeof(ADXRibbonButton).GetEvents();

        private static readonly ILogWrapper LogWrapper =
            CommonLibraryLogProvider.Current;

        private readonly object _proceduralListLockObj;

        private readonly GetButtonsWithoutIdMappings _getButtonsWithoutIdMappings;

        public RibbonSplitButtonMainActionReplicator()
        {
            _proceduralListLockObj = new object();
            // Each call builds a fresh snapshot list of the pairs, cast to IADXRibbonComponent,
            // without taking the lock.
            _getButtonsWithoutIdMappings = () =>
                ReplicatedAdxRibbonButtons.Select(tuple => ((IADXRibbonComponent)tuple.button, (IADXRibbonComponent)tuple.splitButton)).ToList();
        }

        public GetButtonsWithoutIdMappings GetButtonsWithoutIdMappings => _getButtonsWithoutIdMappings;

        public void DuplicateSplitButtonMainToSubmenu(IContainer addinModuleContainer, ADXRibbons ribbonType)
        {
            // Ribbons is compared by exact equality, and an empty IdMso selects custom split
            // buttons rather than built-in ones.
            var splitButtons = addinModuleContainer.Components.OfType<ADXRibbonSplitButton>().Where(splitButton =>
                splitButton.Ribbons == ribbonType && splitButton.Size == ADXRibbonXControlSize.Large && string.IsNullOrEmpty(splitButton.IdMso));

            lock (_proceduralListLockObj)
                foreach (var splitButton in splitButtons)
                    foreach (var splitButtonMenu in splitButton.Controls.OfType<ADXRibbonMenu>())
                    {
                        var splitButtonMenuRibbonControls = new List<ADXRibbonCustomControl>();

                        // The existing items are copied aside first so they can be re-added after
                        // the generated button and separator.
                        foreach (ADXRibbonCustomControl menuRibbonControl in splitButtonMenu.Controls)
                            splitButtonMenuRibbonControls.Add(menuRibbonControl);

                        // Removing from the end keeps the remaining indices valid while the
                        // collection shrinks.
                        for (var i = splitButtonMenu.Controls.Count - 1; i >= 0; i--)
                            splitButtonMenu.Controls.Remove(splitButtonMenu.Controls[i]);

                        // The Guid makes each Id unique, so repeated calls produce new buttons.
                        // IdMso is copied from a split button that the filter guarantees has an
                        // empty one.
                        var button =
                            new ADXRibbonButton(addinModuleContainer)
                            {
                                Id = $"Procedural_{splitButton.Id}_{Guid.NewGuid()}",
                                Caption = splitButton.Caption,
                                Description = splitButton.Description,
                                Glyph = splitButton.Glyph,
                                IdMso = splitButton.IdMso,
                                ImageMso = splitButton.ImageMso,
                                Ribbons = splitButton.Ribbons,
                                ImageTransparentColor = splitButton.ImageTransparentColor,
                                ToggleButton = splitButton.ToggleButton
                            };

                        ReplicatedAdxRibbonButtons.Add((button, splitButton));

                        var separator =
                            new ADXRibbonMenuSeparator(addinModuleContainer)
                            {
                                Id = $"Procedural_{Guid.NewGuid()}",
                                Ribbons = splitButton.Ribbons
                            };

                        // The order of the adds puts the generated button first, then the
                        // separator, then the original items.
                        splitButtonMenu.Controls.Add(button);
                        splitButtonMenu.Controls.Add(separator);

                        foreach (var control in splitButtonMenuRibbonControls)
                            splitButtonMenu.Controls.Add(control);
                    }
        }

        /// <summary>
        /// Copies the current text from each split button, so it should run after the split buttons
        /// themselves have been localized.
        /// </summary>
        public void LocalizeProceduralButtons()
        {
            lock (_proceduralListLockObj)
                foreach (var (button, splitButton) in ReplicatedAdxRibbonButtons)
                {
                    button.Caption = splitButton.Caption;
                    button.ScreenTip = splitButton.ScreenTip;
                    button.SuperTip = splitButton.SuperTip;
                }
        }

        #region Procedural button events

        public void SubscribeProceduralButtonEvents()
        {
            ProcedureActionEvents(false);
        }

        public void UnsubscribeProceduralButtonEvents()
        {
            ProcedureActionEvents(true);
        }

        /// <summary>
        /// Each delegate in the invocation list is added or removed on its own. If ADXRibbonButton
        /// has no event of the same name, the null-conditional skips it. Subscribing twice attaches
        /// each handler twice.
        /// </summary>
        private void ProcedureActionEvents(bool unsubscribe)
        {
            foreach (var tuple in GetProceduralButtonActions())
                foreach (var invocation in tuple.eventHandler.GetInvocationList())
                    if (unsubscribe)
                        tuple.buttonEventInfo?.RemoveEventHandler(tuple.button, invocation);
                    else
                        tuple.buttonEventInfo?.AddEventHandler(tuple.button, invocation);
        }

        private (ADXRibbonButton button, Delegate eventHandler, EventInfo buttonEventInfo)[] GetProceduralButtonActions()
        {
            lock (_proceduralListLockObj)
            {
                try
                {
                    var list = new List<(ADXRibbonButton button, Delegate eventHandler, EventInfo buttonEventInfo)>();

                    foreach (var tuple in ReplicatedAdxRibbonButtons)
                    {
                        foreach (var eventInfo in RibbonSplitButtonEvents)
                        {
                            // Reads the field named like the event to obtain the attached
                            // delegate. Events with no such field, or with no handlers, are
                            // skipped.
                            var eventField = typeof(ADXRibbonSplitButton)
                                .GetField(eventInfo.Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);

                            var eventHandler = (Delegate)eventField?.GetValue(tuple.splitButton);

                            if (eventHandler != null)
                            {
                                var matchingButtonEvent = ButtonControlEvents.FirstOrDefault(e => e.Name == eventInfo.Name);
                                list.Add((tuple.button, eventHandler, matchingButtonEvent));
                            }
                        }
                    }

                    return list.ToArray();
                }
                catch (Exception e)
                {
                    // On any failure the error is logged and an empty array is returned, so no
                    // handlers are added or removed.
                    LogWrapper.Error(e, "");
                    return new (ADXRibbonButton button, Delegate eventHandler, EventInfo buttonEventInfo)[0];
                }
            }
        }

        #endregion
    }
}
