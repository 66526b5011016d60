// Stand-in for the Add-in Express framework (AddinExpress.MSO), the host of the add-in, which no
// registry serves. It holds only what caltevia.Common.AddInExpress and its callers use; Click and
// QueryPressed play the part that Office plays for a control in a window.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace AddinExpress.MSO
{
    /// <summary>
    /// A ribbon control that is a component of the add-in module's container.
    /// </summary>
    public abstract class ADXRibbonCustomControl : Component, IADXRibbonComponent
    {
        protected ADXRibbonCustomControl(IContainer container)
        {
            container.Add(this);
        }

        public string Id { get; set; }

        public ADXRibbons Ribbons { get; set; }

        public string IdMso { get; set; }

        public string ImageMso { get; set; }

        public Image Glyph { get; set; }

        public Color ImageTransparentColor { get; set; }

        public string Caption { get; set; }

        public string Description { get; set; }

        public string ScreenTip { get; set; }

        public string SuperTip { get; set; }

        public ADXRibbonXControlSize Size { get; set; }

        public bool ToggleButton { get; set; }

        public bool Pressed { get; set; }

        public List<ADXRibbonCustomControl> Controls { get; } = new List<ADXRibbonCustomControl>();

        /// <summary>
        /// Makes the ribbon ask for the control's properties again; with no ribbon here, nothing
        /// happens.
        /// </summary>
        public void Invalidate()
        {
        }

        /// <summary>
        /// Asks for Pressed in a window context, as the ribbon does, and returns the value the
        /// handlers leave.
        /// </summary>
        protected bool QueryPressed(ADXRibbonPropertyChanging_EventHandler handlers, object context)
        {
            var e = new ADXRibbonPropertyChangingEventArgs(ADXRibbonControlPropertyType.Pressed, context, Pressed);
            handlers?.Invoke(this, e);
            return (bool)e.Value;
        }
    }

    public class ADXRibbonButton : ADXRibbonCustomControl
    {
        public ADXRibbonButton(IContainer container) : base(container)
        {
        }

        public event ADXRibbonOnAction_EventHandler OnClick;

        public event ADXRibbonPropertyChanging_EventHandler PropertyChanging;

        /// <summary>
        /// Clicks the control in the window with the given context.
        /// </summary>
        public void Click(object context, bool pressed) => OnClick?.Invoke(this, new RibbonControl(Id, context), pressed);

        public bool QueryPressed(object context) => QueryPressed(PropertyChanging, context);
    }

    public class ADXRibbonSplitButton : ADXRibbonCustomControl
    {
        public ADXRibbonSplitButton(IContainer container) : base(container)
        {
        }

        public event ADXRibbonOnAction_EventHandler OnClick;

        public event ADXRibbonPropertyChanging_EventHandler PropertyChanging;

        /// <summary>
        /// Clicks the main part of the split button in the window with the given context.
        /// </summary>
        public void Click(object context, bool pressed) => OnClick?.Invoke(this, new RibbonControl(Id, context), pressed);

        public bool QueryPressed(object context) => QueryPressed(PropertyChanging, context);
    }

    public class ADXRibbonMenu : ADXRibbonCustomControl
    {
        public ADXRibbonMenu(IContainer container) : base(container)
        {
        }
    }

    public class ADXRibbonMenuSeparator : ADXRibbonCustomControl
    {
        public ADXRibbonMenuSeparator(IContainer container) : base(container)
        {
        }
    }
}
