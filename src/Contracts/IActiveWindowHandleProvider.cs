/*
 * Declares one contract for obtaining the active window's native handle.
 */
using System;

namespace caltevia.Common.AddInExpress.Contracts
{
    public interface IActiveWindowHandleProvider
    {
        IntPtr GetActiveWindowHandle();
    }
}
