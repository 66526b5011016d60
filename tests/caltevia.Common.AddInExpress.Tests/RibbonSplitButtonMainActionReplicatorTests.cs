/*
 * Checks RibbonSplitButtonMainActionReplicator on split buttons built by AddSplitButton, each
 * holding a menu of two items. Only large, custom split buttons on the requested ribbon should get
 * a copy of their main action, then a separator ahead of the old items. Further tests take a copy
 * through LocalizeProceduralButtons and through SubscribeProceduralButtonEvents and
 * UnsubscribeProceduralButtonEvents.
 */
using System.ComponentModel;
using System.Linq;
using AddinExpress.MSO;
using caltevia.Common.AddInExpress.Services;
using Xunit;

namespace caltevia.Common.AddInExpress.Tests
{
    /// <summary>
    /// The replicator's list of copies is shared by every instance, so its tests stay in this one
    /// class, which xunit runs one test at a time.
    /// </summary>
    public class RibbonSplitButtonMainActionReplicatorTests
    {
        private readonly Container _container = new Container();
        private readonly RibbonSplitButtonMainActionReplicator _replicator = new RibbonSplitButtonMainActionReplicator();

        private ADXRibbonSplitButton AddSplitButton(string id, ADXRibbons ribbons, ADXRibbonXControlSize size, string idMso = null)
        {
            // Caption equals id so the copy's caption can be checked, and a non-null IdMso makes
            // the split button a built-in one.
            var splitButton = new ADXRibbonSplitButton(_container) { Id = id, Ribbons = ribbons, Size = size, IdMso = idMso, Caption = id };
            var menu = new ADXRibbonMenu(_container) { Id = id + "_Menu" };
            menu.Controls.Add(new ADXRibbonButton(_container) { Id = id + "_Item1" });
            menu.Controls.Add(new ADXRibbonButton(_container) { Id = id + "_Item2" });
            splitButton.Controls.Add(menu);
            return splitButton;
        }

        /// <summary>
        /// The menu is always the split button's first child here.
        /// </summary>
        private static ADXRibbonCustomControl[] MenuItems(ADXRibbonSplitButton splitButton) =>
            ((ADXRibbonMenu)splitButton.Controls[0]).Controls.ToArray();

        /// <summary>
        /// Duplication runs over the whole container; the copy is expected first in the menu and to
        /// be an ADXRibbonButton.
        /// </summary>
        private ADXRibbonButton DuplicateOne(ADXRibbonSplitButton splitButton)
        {
            _replicator.DuplicateSplitButtonMainToSubmenu(_container, ADXRibbons.Word);
            return (ADXRibbonButton)MenuItems(splitButton)[0];
        }

        [Fact]
        public void LargeCustomSplitButtonsOfTheRibbonTypeGetTheCopyThenASeparatorThenTheOldItems()
        {
            var splitButton = AddSplitButton("Large", ADXRibbons.Word, ADXRibbonXControlSize.Large);
            var regular = AddSplitButton("Regular", ADXRibbons.Word, ADXRibbonXControlSize.Regular);
            // Large and on Word, but its IdMso marks it built-in, so it is expected to keep its
            // two items.
            var builtIn = AddSplitButton("BuiltIn", ADXRibbons.Word, ADXRibbonXControlSize.Large, "FileSave");
            var otherRibbon = AddSplitButton("Excel", ADXRibbons.Excel, ADXRibbonXControlSize.Large);

            // Only Word is asked for, so the Excel split button is left alone.
            _replicator.DuplicateSplitButtonMainToSubmenu(_container, ADXRibbons.Word);

            var items = MenuItems(splitButton);
            // 4 items: the copy, a separator and the two original items.
            Assert.Equal(4, items.Length);
            // Only the prefix is fixed; what follows "Procedural_Large_" is not checked.
            Assert.StartsWith("Procedural_Large_", items[0].Id);
            Assert.Equal("Large", items[0].Caption);
            Assert.IsType<ADXRibbonMenuSeparator>(items[1]);
            Assert.Equal(new[] { "Large_Item1", "Large_Item2" }, items.Skip(2).Select(item => item.Id));
            // The copy must also be added to the container, not only to the menu.
            Assert.Contains(_container.Components.Cast<IComponent>(), component => component == items[0]);
            foreach (var untouched in new[] { regular, builtIn, otherRibbon })
                Assert.Equal(2, MenuItems(untouched).Length);

            // The pairs are cast to the control type so that they compare with the tuple of copy
            // and split button.
            Assert.Contains((items[0], splitButton), _replicator.GetButtonsWithoutIdMappings()
                .Select(pair => ((ADXRibbonCustomControl)pair.button, (ADXRibbonCustomControl)pair.source)));
        }

        [Fact]
        public void LocalizeTakesCaptionAndTipsAnewFromTheSplitButton()
        {
            var splitButton = AddSplitButton("Localized", ADXRibbons.Word, ADXRibbonXControlSize.Large);
            var copy = DuplicateOne(splitButton);
            // Caption and tips change after duplication, so only LocalizeProceduralButtons can
            // bring them to the copy.
            splitButton.Caption = "Neu";
            splitButton.ScreenTip = "Tipp";
            splitButton.SuperTip = "Supertipp";

            _replicator.LocalizeProceduralButtons();

            Assert.Equal(new[] { "Neu", "Tipp", "Supertipp" }, new[] { copy.Caption, copy.ScreenTip, copy.SuperTip });
        }

        [Fact]
        public void TheCopyRunsTheSplitButtonsHandlersUntilUnsubscribed()
        {
            var splitButton = AddSplitButton("Subscribed", ADXRibbons.Word, ADXRibbonXControlSize.Large);
            var clicks = 0;
            // Counts calls to the split button's own handler, which is added before the copy
            // exists.
            splitButton.OnClick += (sender, control, pressed) => clicks++;
            var copy = DuplicateOne(splitButton);

            _replicator.SubscribeProceduralButtonEvents();
            copy.Click("window", true);
            _replicator.UnsubscribeProceduralButtonEvents();
            copy.Click("window", true);

            // Only the click between Subscribe and Unsubscribe reaches the handler, giving 1.
            Assert.Equal(1, clicks);
        }
    }
}
