/*
 * Contract that resolves a button context object to a window handle, or to null.
 */
using System;

namespace caltevia.Common.AddInExpress.Contracts
{
    public interface IButtonContextWindowHandleResolver
    {
        IntPtr? GetWindowHandleByButtonContext(object buttonContext);
    }
}
