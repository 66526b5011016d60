/*
 * Checks RibbonToggleButton on a split button whose menu holds "Other" and then "Split_Content".
 * Setting Pressed on the wrapper should press both the split button and its content button. A
 * click should reach the wrapper's subscribers with the wrapper as sender, and two wrappers of one
 * control should compare equal.
 */
using System;
using System.ComponentModel;
using AddinExpress.MSO;
using caltevia.Common.AddInExpress.Model;
using Xunit;

namespace caltevia.Common.AddInExpress.Tests
{
    public class RibbonToggleButtonTests
    {
        private readonly Container _container = new Container();
        private readonly RecordingLog _log = new RecordingLog();
        private readonly ADXRibbonSplitButton _splitButton;
        private readonly ADXRibbonButton _contentButton;

        public RibbonToggleButtonTests()
        {
            _splitButton = new ADXRibbonSplitButton(_container) { Id = "Split" };
            var menu = new ADXRibbonMenu(_container) { Id = "Menu" };
            _contentButton = new ADXRibbonButton(_container) { Id = "Split_Content" };
            // "Other" comes first, so the content button is not found simply by taking the menu's
            // first item.
            menu.Controls.Add(new ADXRibbonButton(_container) { Id = "Other" });
            menu.Controls.Add(_contentButton);
            _splitButton.Controls.Add(menu);
        }

        [Fact]
        public void SettingPressedPressesTheSplitButtonAndItsContentButton()
        {
            var wrapper = new RibbonToggleButton(_splitButton, _log) { Pressed = true };

            Assert.True(_splitButton.Pressed);
            Assert.True(_contentButton.Pressed);
            Assert.True(wrapper.Pressed);
            Assert.Equal("Split", wrapper.Id);
        }

        [Fact]
        public void OnClickReachesSubscribersWithTheWrapperAsSenderAndLogsWhatTheyThrow()
        {
            var wrapper = new RibbonToggleButton(_splitButton, _log);
            object seenSender = null;
            wrapper.OnClick += (sender, control, pressed) => seenSender = sender;
            // This handler throws, yet Click returns normally and the exception is expected as the
            // only entry in Errors.
            wrapper.OnClick += (sender, control, pressed) => throw new InvalidOperationException();

            _splitButton.Click("window", true);

            Assert.Same(wrapper, seenSender);
            Assert.IsType<InvalidOperationException>(Assert.Single(_log.Errors));

            // After Dispose the wrapper no longer hears the split button, so the next click leaves
            // seenSender null.
            wrapper.Dispose();
            seenSender = null;
            _splitButton.Click("window", true);

            Assert.Null(seenSender);
        }

        [Fact]
        public void TwoWrappersOfOneButtonAreEqual()
        {
            var button = new ADXRibbonButton(_container) { Id = "Plain" };

            // Equality follows the wrapped control: two wrappers of the same button are equal,
            // while wrappers of different controls are not.
            Assert.Equal(new RibbonToggleButton(button, _log), new RibbonToggleButton(button, _log));
            Assert.NotEqual(new RibbonToggleButton(button, _log), new RibbonToggleButton(_splitButton, _log));
        }
    }
}
