/*
 * Contract for resetting toggle button states, globally or per window, and setting one by Guid.
 */
using System;

namespace caltevia.Common.AddInExpress.Contracts
{
    public interface IToggleButtonStateController
    {
        void Reset();

        void Reset(IntPtr windowHandle);

        void SetButtonState(IntPtr windowHandle, Guid id, bool state);
    }
}
