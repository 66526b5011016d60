/*
 * Extends the Guid-based toggle-state contract with per-window initialize and apply operations,
 * and with disposal.
 */
using System;

using caltevia.Common.AddInExpress.Model;

namespace caltevia.Common.AddInExpress.Contracts
{
    public interface IAdxRibbonToggleButtonStateController : IToggleButtonStateController, IDisposable
    {
        void InitializeWindowToggleButtonStates(IntPtr windowHandle);

        void ApplyToggleButtonStates(IntPtr windowHandle);

        /// <summary>
        /// Overloads the inherited Guid-based SetButtonState to take a RibbonToggleButton instead
        /// of an id.
        /// </summary>
        void SetButtonState(IntPtr windowHandle, RibbonToggleButton ribbonToggleButton, bool state);
    }
}
