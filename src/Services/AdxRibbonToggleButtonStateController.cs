/*
 * Keeps a separate pressed/unpressed record of each toggle button for each app window handle,
 * because one set of ribbon toggle button objects is shared by all windows. The constructor hooks
 * OnClick and PropertyChanging on every button passed in. Clicks store the new value for the
 * window found from the control context. When the Pressed property changes, the value stored for
 * that window replaces the outgoing value. The public methods write both the per-window record and
 * the shared Pressed property, then invalidate all buttons. A window must first go through
 * InitializeWindowToggleButtonStates; until then the set, apply and click paths log and return.
 */
using System;
using System.Collections.Generic;
using AddinExpress.MSO;
using caltevia.Common.AddInExpress.Contracts;
using caltevia.Common.AddInExpress.Model;
using caltevia.Common.Core.Logging;

namespace caltevia.Common.AddInExpress.Services
{
    /// <summary>
    /// Class to control the ToggleButton states within ADX buttons.
    /// Manages separate toggle button states for different app window instances to avoid toggle button cross impact.
    /// </summary>
    public class AdxRibbonToggleButtonStateController : IAdxRibbonToggleButtonStateController
    {
        private readonly ILogWrapper _logWrapper;
        private readonly IEnumerable<RibbonToggleButton> _ribbonToggleButtons;
        private readonly IAdxRibbonButtonMappingProvider _ribbonButtonMappingProvider;
        private readonly IButtonContextWindowHandleResolver _buttonContextWindowHandleResolver;
        /// <summary>
        /// The outer key is the window handle and the inner map holds each button's stored pressed
        /// value. Inner entries come from InitializeWindowToggleButtonStates, which adds every
        /// constructor button, or from the SetButtonState overloads.
        /// </summary>
        private readonly IDictionary<IntPtr, IDictionary<RibbonToggleButton, bool>> _windowToggleButtonStates;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdxRibbonToggleButtonStateController"/> class.
        /// </summary>
        /// <param name="logWrapper">A wrapper class for logging  backends.</param>
        /// <param name="ribbonToggleButtons">Ribbon toggle buttons.</param>
        /// <param name="ribbonButtonMappingProvider">A provider for the mapping between button IDs and <see cref="RibbonToggleButton"/>.</param>
        /// <param name="buttonContextWindowHandleResolver">A class that resolves the window handle from a button's context.</param>
        public AdxRibbonToggleButtonStateController(ILogWrapper logWrapper, IEnumerable<RibbonToggleButton> ribbonToggleButtons, IAdxRibbonButtonMappingProvider ribbonButtonMappingProvider, IButtonContextWindowHandleResolver buttonContextWindowHandleResolver)
        {
            _logWrapper = logWrapper;
            _ribbonToggleButtons = ribbonToggleButtons;
            _ribbonButtonMappingProvider = ribbonButtonMappingProvider;
            _buttonContextWindowHandleResolver = buttonContextWindowHandleResolver;
            _windowToggleButtonStates = new Dictionary<IntPtr, IDictionary<RibbonToggleButton, bool>>();

            // Handlers stay attached for the object's lifetime until Dispose runs
            // UnsubscribeEvents.
            SubscribeEvents();
        }

        /// <summary>
        /// Applies the saved toggle button states for the app instance with the provided window handle.
        /// </summary>
        /// <param name="windowHandle">The window handle of the app window.</param>
        public void ApplyToggleButtonStates(IntPtr windowHandle)
        {
            if (!_windowToggleButtonStates.TryGetValue(windowHandle, out var toggleButtonStates))
            {
                _logWrapper.Debug("Toggle button states do not exist for window instance {window}. Skipping button state application.", windowHandle);
                return;
            }

            foreach (var toggleButtonState in toggleButtonStates)
            {
                // Pressed is shared across windows, so this overwrites whatever another window
                // last left on the button.
                toggleButtonState.Key.Pressed = toggleButtonState.Value;
            }

            // Invalidating makes the ribbon refresh the buttons, so the new Pressed values are
            // shown.
            InvalidateRibbonToggleButtons();
        }

        /// <summary>
        /// Initializes the toggle button state for the app instance with the provided window handle.
        /// </summary>
        /// <param name="windowHandle">The window handle of the app window.</param>
        public void InitializeWindowToggleButtonStates(IntPtr windowHandle)
        {
            // Every constructor button starts unpressed, both on the shared object and in the new
            // record.
            var initialToggleButtonStates = new Dictionary<RibbonToggleButton, bool>();

            foreach (var ribbonToggleButton in _ribbonToggleButtons)
            {
                ribbonToggleButton.Pressed = false;

                initialToggleButtonStates.Add(ribbonToggleButton, false);
            }

            // Re-initializing a known handle replaces its record, discarding any states stored for
            // that window.
            if (_windowToggleButtonStates.ContainsKey(windowHandle))
                _windowToggleButtonStates[windowHandle] = initialToggleButtonStates;
            else
                _windowToggleButtonStates.Add(windowHandle, initialToggleButtonStates);

            InvalidateRibbonToggleButtons();
        }

        /// <summary>
        /// Sets one button only, with no effect on the others, unlike the Guid overload below.
        /// </summary>
        public void SetButtonState(IntPtr windowHandle, RibbonToggleButton ribbonToggleButton, bool state)
        {
            if (!_windowToggleButtonStates.TryGetValue(windowHandle, out var toggleButtonStates))
            {
                _logWrapper.Debug("Toggle button states do not exist for window instance {window}. Skipping toggle button set state.", windowHandle);
                return;
            }

            // A button that was not passed to the constructor can be recorded here, but the event
            // handlers and InvalidateRibbonToggleButtons only cover the constructor's buttons.
            if (toggleButtonStates.ContainsKey(ribbonToggleButton))
                toggleButtonStates[ribbonToggleButton] = state;
            else
                toggleButtonStates.Add(ribbonToggleButton, state);

            ribbonToggleButton.Pressed = state;

            InvalidateRibbonToggleButtons();
        }

        /// <summary>
        /// Unpresses every recorded button in every window and then drops all windows. Any later
        /// call for a handle logs and returns until that window is initialized again.
        /// </summary>
        public void Reset()
        {
            foreach (var windowToggleButtonStates in _windowToggleButtonStates)
            {
                foreach (var controlledRibbonToggleButtonStates in windowToggleButtonStates.Value)
                    controlledRibbonToggleButtonStates.Key.Pressed = false;
            }

            _windowToggleButtonStates.Clear();

            InvalidateRibbonToggleButtons();
        }

        /// <summary>
        /// Clears this window's record but keeps its key. SetButtonState still works afterwards,
        /// ApplyToggleButtonStates sets nothing, and clicks are not stored because OnActionOverride
        /// only updates existing entries.
        /// </summary>
        public void Reset(IntPtr windowHandle)
        {
            if (!_windowToggleButtonStates.TryGetValue(windowHandle, out var toggleButtonStates))
            {
                _logWrapper.Debug("Toggle button states do not exist for window instance {window}. Skipping toggle button reset state.", windowHandle);
                return;
            }
            
            foreach (var buttonState in toggleButtonStates)
                buttonState.Key.Pressed = false;

            toggleButtonStates.Clear();

            InvalidateRibbonToggleButtons();
        }

        /// <summary>
        /// Treats the mapped buttons as a group in which at most one is pressed when state is true.
        /// </summary>
        public void SetButtonState(IntPtr windowHandle, Guid id, bool state)
        {
            if (!_windowToggleButtonStates.TryGetValue(windowHandle, out var toggleButtonStates))
            {
                _logWrapper.Debug("Toggle button states do not exist for window instance {window}. Skipping toggle button set state.", windowHandle);
                return;
            }

            var windowToggleButtonIdMappings = _ribbonButtonMappingProvider.GetAdxRibbonButtonMapping();

            // if set the state to true, make sure all other states are false
            if (state)
            {
                // Example: with mapping {A→b1, B→b2, C→b3}, calling SetButtonState(h, B, true)
                // stores false for b1 and b3 and unpresses them, then stores true for b2 and
                // presses it. With state false, only the target changes.
                foreach (var mapping in windowToggleButtonIdMappings)
                {
                    if (mapping.Key == id)
                        continue;

                    if (toggleButtonStates.ContainsKey(mapping.Value))
                        toggleButtonStates[mapping.Value] = false;
                    else
                        toggleButtonStates.Add(mapping.Value, false);

                    mapping.Value.Pressed = false;
                }
            }

            // If the id has no mapping, the other buttons may already have been unpressed above,
            // but the method returns before invalidating.
            if (!windowToggleButtonIdMappings.TryGetValue(id, out var foundRibbonToggleButton))
            {
                _logWrapper.Debug("No ribbon toggle button found for ID {id}. This is okay, when the button ID mapping is external.", id);
                return;
            }

            if (toggleButtonStates.ContainsKey(foundRibbonToggleButton))
                toggleButtonStates[foundRibbonToggleButton] = state;
            else
                toggleButtonStates.Add(foundRibbonToggleButton, state);

            foundRibbonToggleButton.Pressed = state;

            InvalidateRibbonToggleButtons();
        }

        /// <summary>
        /// Resets each window's buttons. An exception stops the remaining resets, but the finally
        /// block still detaches the handlers.
        /// </summary>
        public void Dispose()
        {
            try
            {
                foreach (var windowHandle in _windowToggleButtonStates.Keys)
                    ResetImpl(windowHandle);
            }
            catch (Exception e)
            {
                _logWrapper.Error(e, "Could not unsubscribe from events.");
            }
            finally
            {
                UnsubscribeEvents();
            }
        }

        /// <summary>
        /// OnClick handler: records the new pressed value under the window that owns the clicked
        /// control.
        /// </summary>
        private void OnActionOverride(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                if (!(sender is RibbonToggleButton ribbonToggleButton))
                    return;

                var windowHandle = _buttonContextWindowHandleResolver.GetWindowHandleByButtonContext(control.Context);

                if (!windowHandle.HasValue)
                {
                    _logWrapper.Debug("Could not find window handle by button context for toggle button {id}, skipping toggle button state storing.", control.Id);

                    return;
                }

                if (!_windowToggleButtonStates.TryGetValue(windowHandle.Value, out var toggleButtonStates))
                {
                    // If we find the window handle but not the button states, the button was probably clicked *before* we were able to assign toggle button states for the window instance.
                    _logWrapper.Debug("Could not get toggle button states for window instance {window}, skipping toggle button state storing.", windowHandle.Value);
                    return;
                }

                // Only buttons already tracked for the window are updated; a button that is not
                // tracked is ignored rather than added.
                if (toggleButtonStates.ContainsKey(ribbonToggleButton))
                    toggleButtonStates[ribbonToggleButton] = pressed;
            }
            catch (Exception e)
            {
                _logWrapper.Error(e, "Error in OnActionOverride.");
            }
        }

        /// <summary>
        /// When the Pressed property of a button changes for some window, the outgoing value
        /// (e.Value) is replaced with that window's stored value. This lets each window show its
        /// own state even though the button object is shared.
        /// </summary>
        private void RibbonToggleButton_PropertyChanging(object sender, ADXRibbonPropertyChangingEventArgs e)
        {
            try
            {
                // Changes to any property other than Pressed, and senders that are not toggle
                // buttons, pass through unchanged.
                if (!(e.PropertyType == ADXRibbonControlPropertyType.Pressed && sender is RibbonToggleButton ribbonToggleButton))
                    return;

                var windowHandle = _buttonContextWindowHandleResolver.GetWindowHandleByButtonContext(e.Context);

                if (!windowHandle.HasValue)
                {
                    _logWrapper.Debug("Could not find window handle by button context for toggle button {id}, skipping toggle button state setting.", ribbonToggleButton.Id);

                    return;
                }

                if (!_windowToggleButtonStates.TryGetValue(windowHandle.Value, out var toggleButtonStates))
                {
                    _logWrapper.Debug("Could not get toggle button states for window instance {window}, skipping toggle button state restoring.", windowHandle.Value);
                    return;
                }

                // A button with no stored entry for this window keeps the original value.
                if (toggleButtonStates.ContainsKey(ribbonToggleButton))
                    e.Value = toggleButtonStates[ribbonToggleButton];
            }
            catch (Exception exception)
            {
                _logWrapper.Error(exception, "Error in ButtonControl_OnActionOverride.");
            }
        }

        private void ResetImpl(IntPtr windowHandle)
        {
            Reset(windowHandle);
        }

        /// <summary>
        /// One failing Invalidate stops the rest of the loop; the error is logged and not rethrown.
        /// </summary>
        private void InvalidateRibbonToggleButtons()
        {
            try
            {
                foreach (var ribbonToggleButton in _ribbonToggleButtons)
                    ribbonToggleButton.Invalidate();
            }
            catch (Exception e)
            {
                _logWrapper.Error(e, "Error in invalidating toggle buttons.");
            }
        }

        /// <summary>
        /// Must be kept symmetric with UnsubscribeEvents, which detaches the same two handlers from
        /// the same enumerable.
        /// </summary>
        private void SubscribeEvents()
        {
            foreach (var rtButton in _ribbonToggleButtons)
            {
                rtButton.PropertyChanging += RibbonToggleButton_PropertyChanging;
                rtButton.OnClick += OnActionOverride;
            }
        }

        private void UnsubscribeEvents()
        {
            foreach (var rtButton in _ribbonToggleButtons)
            {
                rtButton.PropertyChanging -= RibbonToggleButton_PropertyChanging;
                rtButton.OnClick -= OnActionOverride;
            }
        }
    }
}
