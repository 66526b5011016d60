/*
 * Wraps either an Add-in Express ribbon button or a split button behind one set of members for Id,
 * pressed state, invalidation and the click and property-changing events. The constructor used
 * decides which control is wrapped, and each member tries the plain button first, then the split
 * button. Control events are re-raised through the wrapper's own events with the wrapper as
 * sender, and exceptions thrown by subscribers are logged instead of propagated. Setting Pressed
 * on a split button also updates a matching button inside one of its menus. Dispose only detaches
 * the event relays.
 */
using System;
using AddinExpress.MSO;
using caltevia.Common.Core.Logging;

namespace caltevia.Common.AddInExpress.Model
{
    /// <summary>
    /// Ribbon toggle buttons can be represented as a single button or as a button
    /// with dropdown (split button).
    /// 
    /// This wrapper class normalizes the access, so that the buttons behave identical
    /// regardless of their implementation.
    /// </summary>
    public class RibbonToggleButton : IDisposable
    {
        /// <summary>
        /// Only one of _ribbonButton and _ribbonSplitButton is assigned by a constructor; the other
        /// stays null, and members use that null check to choose a branch.
        /// </summary>
        private readonly ADXRibbonButton _ribbonButton;
        private readonly ILogWrapper _logWrapper;
        private readonly ADXRibbonSplitButton _ribbonSplitButton;

        #region Constructors

        public RibbonToggleButton(ADXRibbonButton ribbonButton, ILogWrapper logWrapper)
        {
            _ribbonButton = ribbonButton;
            _logWrapper = logWrapper;

            // Once subscribed, the control holds a reference to this wrapper until Dispose removes
            // the handlers.
            _ribbonButton.OnClick += OnClick_EventHandler;
            _ribbonButton.PropertyChanging += PropertyChanging_EventHandler;
        }

        public RibbonToggleButton(ADXRibbonSplitButton splitButton, ILogWrapper logWrapper)
        {
            _ribbonSplitButton = splitButton;
            _logWrapper = logWrapper;

            _ribbonSplitButton.OnClick += OnClick_EventHandler;
            _ribbonSplitButton.PropertyChanging += PropertyChanging_EventHandler;
        }

        #endregion

        /// <summary>
        /// Not supported.
        /// </summary>
        public RibbonToggleButton() { throw new NotSupportedException(); }

        /// <summary>
        /// Subscribers receive this wrapper as sender, not the underlying ribbon control.
        /// </summary>
        public event ADXRibbonPropertyChanging_EventHandler PropertyChanging;
        public event ADXRibbonOnAction_EventHandler OnClick;

        /// <summary>
        /// Id of the contained button or split button.
        /// </summary>
        public string Id
        {
            get
            {
                if (_ribbonButton != null) return _ribbonButton.Id;
                if (_ribbonSplitButton != null) return _ribbonSplitButton.Id;

                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The "Pressed" boolean value of the button or "Content" button.
        /// </summary>
        public bool Pressed
        {
            get
            {
                // For a split button only the split's own Pressed is read; the content button's
                // state is not consulted.
                if (_ribbonButton != null) return _ribbonButton.Pressed;
                if (_ribbonSplitButton != null) return _ribbonSplitButton.Pressed;

                throw new NotSupportedException();
            }
            set
            {
                if (_ribbonButton != null)
                {
                    _ribbonButton.Pressed = value;
                    return;
                }

                if (_ribbonSplitButton != null)
                {
                    // The split button is updated first, then the content button; if no content
                    // button is found, only the split button changes.
                    _ribbonSplitButton.Pressed = value;

                    // Also set the pressed state of the "content" button.
                    var contentButton = GetContentButton();

                    if (contentButton != null)
                    {
                        contentButton.Pressed = value;
                    }

                    return;
                }

                throw new NotSupportedException();
            }
        }

        private void PropertyChanging_EventHandler(object sender, ADXRibbonPropertyChangingEventArgs eventArgs)
        {
            try
            {
                // Exceptions from subscribers are logged and swallowed so they do not escape into
                // the ribbon event dispatch; the original event args are passed through unchanged.
                PropertyChanging?.Invoke(this, eventArgs);
            }
            catch (Exception ex)
            {
                _logWrapper.Error(ex);
            }
        }

        private void OnClick_EventHandler(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                // The pressed flag from the control is forwarded as is, with the same logging of
                // subscriber exceptions.
                OnClick?.Invoke(this, control, pressed);
            }
            catch (Exception ex)
            {
                _logWrapper.Error(ex);
            }
        }

        public void Invalidate()
        {
            // Exactly one field is set, so only one of these calls does anything; the
            // null-conditional skips the other.
            _ribbonButton?.Invalidate();
            _ribbonSplitButton?.Invalidate();
        }

        #region Equals and GetHashCode

        public override bool Equals(object obj)
        {
            // Two wrappers compare equal when their wrapped controls compare equal under the
            // control's own Equals.
            if (!(obj is RibbonToggleButton wrapper)) return false;

            if (_ribbonButton != null) return _ribbonButton.Equals(wrapper._ribbonButton);
            if (_ribbonSplitButton != null) return _ribbonSplitButton.Equals(wrapper._ribbonSplitButton);

            return false;
        }

        public override int GetHashCode()
        {
            // The hash comes from the same wrapped control that Equals compares, keeping both
            // consistent for use as a dictionary key.
            if (_ribbonButton != null) return _ribbonButton.GetHashCode();
            if (_ribbonSplitButton != null) return _ribbonSplitButton.GetHashCode();

            return GetHashCode();
        }

        #endregion

        /// <summary>
        /// Dereferences _ribbonSplitButton without a check, so it relies on the Pressed setter
        /// having confirmed a split button is wrapped. It looks one level deep: menus directly in
        /// the split button, then buttons directly in each menu; the first match is returned, else
        /// null.
        /// </summary>
        private ADXRibbonButton GetContentButton()
        {
            foreach (var control in _ribbonSplitButton.Controls)
            {
                if (control is ADXRibbonMenu ribbonMenu)
                {
                    foreach (var menuControl in ribbonMenu.Controls)
                    {
                        if (menuControl is ADXRibbonButton ribbonButton)
                        {
                            // The content button has the same id as the split plus a suffix. 
                            if (ribbonButton.Id.StartsWith(_ribbonSplitButton.Id, StringComparison.Ordinal))
                            {
                                return ribbonButton;
                            }
                        }
                    }
                }
            }

            return null;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Removing handlers that are not attached has no effect, so calling Dispose twice is
            // harmless; Id and Pressed still work afterwards, but no events are relayed.
            if (_ribbonButton != null)
            {
                _ribbonButton.OnClick -= OnClick_EventHandler;
                _ribbonButton.PropertyChanging -= PropertyChanging_EventHandler;
            }

            if (_ribbonSplitButton != null)
            {
                _ribbonSplitButton.OnClick -= OnClick_EventHandler;
                _ribbonSplitButton.PropertyChanging -= PropertyChanging_EventHandler;
            }
        }

        #endregion
    }
}
