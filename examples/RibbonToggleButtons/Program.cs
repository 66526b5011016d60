/*
 * Builds a small Word ribbon in one component container: a large toggle split button, a plain
 * toggle button and a regular split button. It then takes that ribbon through the library's
 * replicator and its toggle-state controller, printing what each step leaves behind. The
 * replicator runs first, adding, localizing, listing and wiring copies of split-button main
 * actions. The toggle wrappers and the controller are created only after that. ButtonMappings
 * gives the controller its Guid-to-wrapper pairs, and WindowResolver turns a control's context
 * string into a window handle. As a result, every click or Pressed query belongs to one of two
 * windows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AddinExpress.MSO;
using caltevia.Common.AddInExpress.Contracts;
using caltevia.Common.AddInExpress.Model;
using caltevia.Common.AddInExpress.Services;
using caltevia.Common.Core.Logging;

namespace RibbonToggleButtons
{
    /// <summary>
    /// Plays the add-in's part on the AddinExpress.MSO stand-in: the ribbon controls, the Guid
    /// mapping and the windows. Everything else is the library's own work.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Keys under which ButtonMappings hands the two wrappers to the controller; SetButtonState
        /// finds Bold by PlainGuid.
        /// </summary>
        private static readonly Guid SplitGuid = Guid.NewGuid();
        private static readonly Guid PlainGuid = Guid.NewGuid();

        private static void Main()
        {
            // Each control's constructor adds itself to this container, and
            // DuplicateSplitButtonMainToSubmenu later searches the container for split buttons.
            var container = new Container();
            // Large, toggling and on the Word ribbon, the kind of split button whose main action
            // the replicator tests expect to be copied into its menu.
            var split = new ADXRibbonSplitButton(container) { Id = "Highlight", Caption = "Highlight", Ribbons = ADXRibbons.Word, Size = ADXRibbonXControlSize.Large, ToggleButton = true };
            var menu = new ADXRibbonMenu(container) { Id = "HighlightMenu" };
            menu.Controls.Add(new ADXRibbonButton(container) { Id = "Highlight_Content", ToggleButton = true });
            menu.Controls.Add(new ADXRibbonButton(container) { Id = "HighlightColors" });
            split.Controls.Add(menu);
            var plain = new ADXRibbonButton(container) { Id = "Bold", ToggleButton = true };
            // Regular size, so the replicator tests expect its menu to stay unchanged and the
            // printout to list only StylesItem.
            var regular = new ADXRibbonSplitButton(container) { Id = "Styles", Ribbons = ADXRibbons.Word, Size = ADXRibbonXControlSize.Regular };
            regular.Controls.Add(new ADXRibbonMenu(container) { Id = "StylesMenu" });
            ((ADXRibbonMenu)regular.Controls[0]).Controls.Add(new ADXRibbonButton(container) { Id = "StylesItem" });

            var replicator = new RibbonSplitButtonMainActionReplicator();
            // Only split buttons of the Word ribbon are considered, so the Ribbons values set
            // above decide which ones qualify.
            replicator.DuplicateSplitButtonMainToSubmenu(container, ADXRibbons.Word);
            foreach (var splitButton in new[] { split, regular })
                Console.WriteLine($"DuplicateSplitButtonMainToSubmenu: {splitButton.Id} menu = {string.Join(", ", ((ADXRibbonMenu)splitButton.Controls[0]).Controls.Select(c => c.Id))}");

            // After duplication the copy is expected first in Highlight's menu, ahead of a
            // separator and the old items, so index 0 now holds the copy and not
            // Highlight_Content.
            var copy = (ADXRibbonButton)menu.Controls[0];
            split.Caption = "Hervorheben";
            // The caption is changed before localizing so the output shows the copy taking it
            // anew: copy's Caption prints "Hervorheben", not "Highlight".
            replicator.LocalizeProceduralButtons();
            Console.WriteLine($"LocalizeProceduralButtons: copy's Caption = {copy.Caption}");
            foreach (var (button, source) in replicator.GetButtonsWithoutIdMappings())
                Console.WriteLine($"GetButtonsWithoutIdMappings: {button.Id} -> {source.Id}");

            var log = CommonLibraryLogProvider.Current;
            // The wrappers are created after the copies exist; the Highlight wrapper hears clicks
            // on the split button.
            var splitToggle = new RibbonToggleButton(split, log);
            var plainToggle = new RibbonToggleButton(plain, log);
            // From here a click on the copy reaches the split button's OnClick handlers, the
            // wrapper's included.
            replicator.SubscribeProceduralButtonEvents();
            Console.WriteLine("SubscribeProceduralButtonEvents: the copy now runs the split button's handlers");

            var windows = new WindowResolver();
            var mappings = new ButtonMappings(new Dictionary<Guid, RibbonToggleButton> { { SplitGuid, splitToggle }, { PlainGuid, plainToggle } });
            // The controller gets the wrappers directly and also through the Guid mapping, plus
            // the resolver that ties a clicked control's context to a window.
            var controller = new AdxRibbonToggleButtonStateController(log, new[] { splitToggle, plainToggle }, mappings, windows);

            // Each window must be initialised first; the controller tests expect calls for a
            // window never initialised to be skipped with a debug message.
            controller.InitializeWindowToggleButtonStates(WindowResolver.First);
            controller.InitializeWindowToggleButtonStates(WindowResolver.Second);
            Console.WriteLine("InitializeWindowToggleButtonStates: both windows");

            // "Document1" resolves to First, so the press is stored for the first window only. The
            // printout expects Highlight to be true there and false in Document2.
            copy.Click(WindowResolver.FirstContext, true);
            Console.WriteLine("Click on the copy in the first window");
            PrintRibbons(split, copy, plain);

            // Pressing Bold by Guid in the second window is expected to unpress every other mapped
            // button in that window, leaving the first window as it was.
            controller.SetButtonState(WindowResolver.Second, PlainGuid, true);
            Console.WriteLine("SetButtonState(second window, Bold's Guid, true)");
            PrintRibbons(split, copy, plain);

            // Copies the first window's stored states onto the controls' own Pressed. Highlight
            // was pressed there and Bold only in the second window, so this prints true and false.
            controller.ApplyToggleButtonStates(WindowResolver.First);
            Console.WriteLine($"ApplyToggleButtonStates(first window): Highlight.Pressed = {split.Pressed}, Bold.Pressed = {plain.Pressed}");

            // Empties the second window's states, but the window stays known to the controller.
            controller.Reset(WindowResolver.Second);
            Console.WriteLine("Reset(second window)");
            PrintRibbons(split, copy, plain);

            // Dispose is expected to unpress every window's buttons and detach the controller's
            // handlers.
            controller.Dispose();
            Console.WriteLine($"Dispose: Highlight.Pressed = {split.Pressed}, Bold.Pressed = {plain.Pressed}");

            // The FIPS test expects false when FIPS-only mode is off.
            Console.WriteLine($"FrameworkFipsPolicyCheckOverride.Disable() = {FrameworkFipsPolicyCheckOverride.Disable()}");
        }

        /// <summary>
        /// Asks for Pressed in each window's context, as the ribbon does.
        /// </summary>
        private static void PrintRibbons(ADXRibbonSplitButton split, ADXRibbonButton copy, ADXRibbonButton plain)
        {
            // Pressed is asked once per window context, because one control shows a different
            // state in each window.
            foreach (var context in new[] { WindowResolver.FirstContext, WindowResolver.SecondContext })
                Console.WriteLine($"  {context} shows: Highlight = {split.QueryPressed(context)}, its copy = {copy.QueryPressed(context)}, Bold = {plain.QueryPressed(context)}");
        }
    }

    /// <summary>
    /// The add-in's Guids of its toggle buttons.
    /// </summary>
    internal sealed class ButtonMappings : IAdxRibbonButtonMappingProvider
    {
        private readonly IDictionary<Guid, RibbonToggleButton> _mapping;

        public ButtonMappings(IDictionary<Guid, RibbonToggleButton> mapping)
        {
            _mapping = mapping;
        }

        /// <summary>
        /// Returns the same dictionary given to the constructor on every call.
        /// </summary>
        public IDictionary<Guid, RibbonToggleButton> GetAdxRibbonButtonMapping() => _mapping;
    }

    /// <summary>
    /// The add-in's document windows: a control's context names the window it is shown in.
    /// </summary>
    internal sealed class WindowResolver : IButtonContextWindowHandleResolver
    {
        /// <summary>
        /// The context strings that Click and QueryPressed pass along, and that
        /// GetWindowHandleByButtonContext turns into window handles.
        /// </summary>
        public const string FirstContext = "Document1";
        public const string SecondContext = "Document2";
        public static readonly IntPtr First = new IntPtr(101);
        public static readonly IntPtr Second = new IntPtr(102);

        public IntPtr? GetWindowHandleByButtonContext(object buttonContext)
        {
            switch (buttonContext)
            {
                case FirstContext: return First;
                case SecondContext: return Second;
                // Any other context, null included, resolves to no window.
                default: return null;
            }
        }
    }
}
