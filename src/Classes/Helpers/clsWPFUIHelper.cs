using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;

namespace PWDO_FDT.Classes.Helpers
{
    /// <summary>
    /// Sizing helpers for hosting WPF device screens: they measure a control's wanted size and
    /// convert it to device pixels.
    /// </summary>
    static class clsWPFUIHelper
    {
        /// <summary>
        /// Returns the larger of the measured size and any explicit Width or Height. A dimension
        /// that cannot be determined is 0.
        /// </summary>
        public static Size GetDesiredDipSize(UIElement control)
        {
            var fe = control as FrameworkElement;
            var originSize = Size.Empty;

            if (fe != null)
            {
                // FDT2 might uses WPF FormsHost to display their WindowsForms content. As soon as this is the case, the Width and Height property are filled
                // from parent instead from the implementing WPF control. This violates againsts the FDT2 design guidelines which tells:
                //
                // Use the property Width, Height, MinWidth, MinHeight, MaxWidth and MaxHeight of the class FrameworkElement and its corresponding attached properties
                // Do not explicitly overwrite the properties HorizontalAlignment and VerticalAlignment of the class FrameworkElement
                //
                // We have no control over this thus, we need to temporary reset the size to to be able to perform layout recalculation. Afterwards we re-apply
                // the values.
                originSize = new Size(fe.Width, fe.Height);
                // The explicit size is set to NaN so Measure reports the content's own size, and
                // written back to fe right after; it also takes part in the Max below.
                fe.Width = double.NaN;
                fe.Height = double.NaN;
            }
            Size desiredSize = new Size(0, 0);
            // Infinite available space lets the control report its unconstrained size, for example
            // 640x480 for content laid out at that size.
            control.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            if (fe != null)
            {
                fe.Width = originSize.Width;
                fe.Height = originSize.Height;
            }

            // Firstly, get the size value from this Element's Desired size, we need to use measure function
            // to calculate the actual desired size
            // In WPF, there is a NULL doesn't mean 0;
            // NULL means - the xxx is not yet set, but it will be defined at runtime
            // If DesiredSize.Height and Desired.Width both equal to zero
            // It means this Element has not been initialized correctly
            // In addition, it should be noted that if an Element has no explicit height and width 
            // is set, but it contains other child Elements
            // The code below can calculate its right desired size automatically 
            if (control.DesiredSize.Height > 0 && control.DesiredSize.Width > 0)
            {
                desiredSize = control.DesiredSize;
            }
            else if (control is System.Windows.Controls.UserControl)
            {
                var userControl = (System.Windows.Controls.UserControl)control;
                // Used only when measuring gives zero; an explicit positive Width and Height then
                // count as the wanted size.
                if (!double.IsNaN(userControl.Width) && !double.IsNaN(userControl.Height) && userControl.Width > 0 && userControl.Height > 0)
                {
                    desiredSize = new Size(userControl.Width, userControl.Height);
                }
            }
            // If nothing was measured, the size is 0, so Max takes the explicit value. For
            // example, an explicit 300 gives 300.
            if (!double.IsNaN(originSize.Width)) desiredSize.Width = Math.Max(desiredSize.Width, originSize.Width);
            if (!double.IsNaN(originSize.Height)) desiredSize.Height = Math.Max(desiredSize.Height, originSize.Height);
            
            return desiredSize;
        }

        /// <summary>
        /// Uses the visual's own presentation source so that its DPI applies. A visual that is not
        /// yet shown falls back to a temporary HwndSource.
        /// </summary>
        public static System.Drawing.Size DipToDevice(Size size, Visual visual)
        {
            CompositionTarget target = null;
            var presentationSource = PresentationSource.FromVisual(visual);
            if (presentationSource != null)
            {
                target = presentationSource.CompositionTarget;
                if (target != null)
                {
                    return DipToDevice(size, target);
                }
            }

            // The temporary window only supplies the display's transform and is disposed right
            // after.
            using (var hwnd = new HwndSource(new HwndSourceParameters()))
            {
                target = hwnd.CompositionTarget;
                return DipToDevice(size, target);
            }
        }

        public static System.Drawing.Size DipToDevice(Size size, CompositionTarget target)
        {
            if (target != null)
            {
                // TransformToDevice scales by DPI. At 144 DPI the factor is 1.5, so 200x100 DIP
                // becomes 300x150 pixels.
                var dipVector = new Vector(size.Width, size.Height);
                var deviceVector = target.TransformToDevice.Transform(dipVector);
                size = new Size(deviceVector.X, deviceVector.Y);
            }

            // Without a target the size passes through unscaled.
            return Convert(size);
        }

        static System.Drawing.Size Convert(Size size)
        {
            // Convert.ToInt32 rounds half to even, so 150.5 becomes 150. An infinite or NaN size
            // throws an OverflowException.
            return new System.Drawing.Size(System.Convert.ToInt32(size.Width), System.Convert.ToInt32(size.Height));
        }

    }
}
