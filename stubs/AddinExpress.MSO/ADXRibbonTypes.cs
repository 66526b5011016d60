// Stand-in for the Add-in Express framework (AddinExpress.MSO), the host of the add-in, which no
// registry serves. It holds only what caltevia.Common.AddInExpress and its callers use.

namespace AddinExpress.MSO
{
    /// <summary>
    /// The Office ribbons a control is shown in.
    /// </summary>
    public enum ADXRibbons
    {
        Word,
        Excel
    }

    public enum ADXRibbonXControlSize
    {
        Regular,
        Large
    }

    /// <summary>
    /// The property the ribbon asks a control for.
    /// </summary>
    public enum ADXRibbonControlPropertyType
    {
        Pressed
    }

    public interface IADXRibbonComponent
    {
        string Id { get; }
    }

    /// <summary>
    /// The control Office hands to a callback, with the window context it was used in.
    /// </summary>
    public interface IRibbonControl
    {
        string Id { get; }

        object Context { get; }
    }

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    public delegate void ADXRibbonPropertyChanging_EventHandler(object sender, ADXRibbonPropertyChangingEventArgs e);

    /// <summary>
    /// A query of the ribbon for a property; handlers may replace Value.
    /// </summary>
    public class ADXRibbonPropertyChangingEventArgs : System.EventArgs
    {
        public ADXRibbonPropertyChangingEventArgs(ADXRibbonControlPropertyType propertyType, object context, object value)
        {
            PropertyType = propertyType;
            Context = context;
            Value = value;
        }

        public ADXRibbonControlPropertyType PropertyType { get; }

        public object Context { get; }

        public object Value { get; set; }
    }

    internal sealed class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id, object context)
        {
            Id = id;
            Context = context;
        }

        public string Id { get; }

        public object Context { get; }
    }
}
