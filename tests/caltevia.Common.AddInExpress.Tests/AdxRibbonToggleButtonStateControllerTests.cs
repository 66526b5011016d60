/*
 * Checks that the toggle-state controller keeps Pressed separately for each window. The test class
 * itself maps two Guids to a plain and a split wrapper and resolves the contexts "A" and "B" to
 * two handles. Because xunit builds a new instance per test, each test starts with a fresh
 * controller, windows A and B initialised, and a third handle never known. Several tests count
 * RecordingLog's debug messages to tell which calls were skipped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using AddinExpress.MSO;
using caltevia.Common.AddInExpress.Contracts;
using caltevia.Common.AddInExpress.Model;
using caltevia.Common.AddInExpress.Services;
using Xunit;

namespace caltevia.Common.AddInExpress.Tests
{
    /// <summary>
    /// The test plays the add-in: it maps Guids to the buttons and a control's context ("A", "B")
    /// to its window.
    /// </summary>
    public class AdxRibbonToggleButtonStateControllerTests : IAdxRibbonButtonMappingProvider, IButtonContextWindowHandleResolver
    {
        private static readonly Guid PlainId = Guid.NewGuid();
        private static readonly Guid SplitId = Guid.NewGuid();
        private static readonly IntPtr WindowA = new IntPtr(1);
        private static readonly IntPtr WindowB = new IntPtr(2);
        /// <summary>
        /// Never passed to InitializeWindowToggleButtonStates, so calls with it take the skip path.
        /// </summary>
        private static readonly IntPtr UnknownWindow = new IntPtr(3);

        /// <summary>
        /// Shared by both wrappers and the controller, so Debugs and Errors collect messages from
        /// all three.
        /// </summary>
        private readonly RecordingLog _log = new RecordingLog();
        private readonly ADXRibbonButton _plain;
        private readonly ADXRibbonSplitButton _split;
        private readonly RibbonToggleButton _plainToggle;
        private readonly RibbonToggleButton _splitToggle;
        private readonly AdxRibbonToggleButtonStateController _controller;

        public AdxRibbonToggleButtonStateControllerTests()
        {
            var container = new Container();
            _plain = new ADXRibbonButton(container) { Id = "Plain", ToggleButton = true };
            _split = new ADXRibbonSplitButton(container) { Id = "Split", ToggleButton = true };
            _plainToggle = new RibbonToggleButton(_plain, _log);
            _splitToggle = new RibbonToggleButton(_split, _log);
            _controller = new AdxRibbonToggleButtonStateController(_log, new[] { _plainToggle, _splitToggle }, this, this);
            _controller.InitializeWindowToggleButtonStates(WindowA);
            _controller.InitializeWindowToggleButtonStates(WindowB);
        }

        /// <summary>
        /// Builds a new dictionary on each call.
        /// </summary>
        public IDictionary<Guid, RibbonToggleButton> GetAdxRibbonButtonMapping() =>
            new Dictionary<Guid, RibbonToggleButton> { { PlainId, _plainToggle }, { SplitId, _splitToggle } };

        public IntPtr? GetWindowHandleByButtonContext(object buttonContext)
        {
            switch (buttonContext)
            {
                case "A": return WindowA;
                case "B": return WindowB;
                // Returns null for any other context, such as the one the Dispose test clicks in.
                default: return null;
            }
        }

        [Fact]
        public void AClickIsStoredForItsWindowAndEachWindowShowsItsOwnState()
        {
            // The click arrives with context "A", so the press is stored for WindowA alone, as the
            // next two queries show.
            _split.Click("A", true);

            Assert.True(_split.QueryPressed("A"));
            Assert.False(_split.QueryPressed("B"));

            // Apply writes the stored state onto the one shared Pressed property: true for A, then
            // false for B.
            _controller.ApplyToggleButtonStates(WindowA);
            Assert.True(_split.Pressed);
            _controller.ApplyToggleButtonStates(WindowB);
            Assert.False(_split.Pressed);
        }

        [Fact]
        public void PressingByGuidUnpressesEveryOtherMappedButton()
        {
            _controller.SetButtonState(WindowA, SplitId, true);
            // Pressing Plain by Guid in A is expected to unpress Split, which was pressed there
            // just before.
            _controller.SetButtonState(WindowA, PlainId, true);

            Assert.True(_plain.QueryPressed("A"));
            Assert.False(_split.QueryPressed("A"));
            Assert.False(_split.Pressed);

            // A Guid with no mapping presses nothing, unpresses Plain as well, and logs "No ribbon
            // toggle button found".
            _controller.SetButtonState(WindowA, Guid.NewGuid(), true);

            Assert.False(_plain.QueryPressed("A"));
            Assert.False(_plain.Pressed);
            Assert.Contains(_log.Debugs, message => message.StartsWith("No ribbon toggle button found"));
        }

        [Fact]
        public void AWindowNeverInitialisedIsSkipped()
        {
            // The only call on a known window; it logs nothing and must survive the four calls
            // that follow.
            _controller.SetButtonState(WindowA, _plainToggle, true);

            _controller.SetButtonState(UnknownWindow, _splitToggle, true);
            _controller.SetButtonState(UnknownWindow, SplitId, true);
            _controller.ApplyToggleButtonStates(UnknownWindow);
            _controller.Reset(UnknownWindow);

            Assert.True(_plain.Pressed);
            Assert.False(_split.Pressed);
            // One debug message is expected for each of the four calls on UnknownWindow, and none
            // of them changes Pressed.
            Assert.Equal(4, _log.Debugs.Count);
        }

        [Fact]
        public void ResetEmptiesOneWindowAndKeepsItWhileResetAllForgetsEveryWindow()
        {
            _controller.SetButtonState(WindowA, _plainToggle, true);
            _controller.SetButtonState(WindowB, _plainToggle, true);

            // Resetting A clears Plain's Pressed, but A stays initialised, so the later
            // SetButtonState on A logs nothing.
            _controller.Reset(WindowA);

            Assert.False(_plain.Pressed);
            _plain.Pressed = true;
            // With A emptied, the query returns the control's own Pressed, which QueryPressed
            // starts from.
            Assert.True(_plain.QueryPressed("A"));
            _controller.SetButtonState(WindowA, _splitToggle, true);
            Assert.True(_split.Pressed);
            Assert.Empty(_log.Debugs);

            // Without a window, Reset forgets every window, so the following SetButtonState on B
            // is skipped with the single debug message.
            _controller.Reset();

            Assert.False(_plain.Pressed);
            Assert.False(_split.Pressed);
            _controller.SetButtonState(WindowB, _plainToggle, true);
            Assert.False(_plain.Pressed);
            Assert.Single(_log.Debugs);
        }

        [Fact]
        public void DisposeUnpressesEveryWindowsButtonsAndDetachesTheHandlers()
        {
            _controller.SetButtonState(WindowA, _plainToggle, true);
            _controller.SetButtonState(WindowB, _splitToggle, true);

            // Both windows' buttons are expected to be unpressed, not only those of the last
            // window applied.
            _controller.Dispose();

            Assert.False(_plain.Pressed);
            Assert.False(_split.Pressed);
            _split.Click("B", true);
            Assert.False(_split.QueryPressed("B"));
            // After Dispose, even an unresolved context logs nothing, which shows the click
            // handler is detached.
            _split.Click("a window nothing resolves", true);
            Assert.Empty(_log.Debugs);
        }
    }
}
