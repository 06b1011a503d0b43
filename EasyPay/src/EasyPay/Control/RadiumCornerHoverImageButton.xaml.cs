/*
 * A Button subclass that exposes two images and a corner radius as dependency properties for its
 * style to bind. Nothing in this class switches the images itself; the look comes from the style
 * selected through the default style key set in the static constructor.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace EasyPay.Control
{
    public partial class RadiumCornerHoverImageButton : System.Windows.Controls.Button
    {
        public static readonly DependencyProperty UnhoverImageProperty = DependencyProperty.Register(
nameof(UnhoverImage), typeof(ImageSource), typeof(RadiumCornerHoverImageButton));

        public static readonly DependencyProperty HoverImageProperty = DependencyProperty.Register(
            nameof(HoverImage), typeof(ImageSource), typeof(RadiumCornerHoverImageButton));

        /// <summary>
        /// Defaults to zero corners, and AffectsRender makes WPF redraw the control whenever the
        /// radius changes.
        /// </summary>
        public static readonly DependencyProperty RadiumCornerProperty = DependencyProperty.Register(
nameof(RadiumCorner), typeof(CornerRadius), typeof(RadiumCornerHoverImageButton), new FrameworkPropertyMetadata(new CornerRadius(0), FrameworkPropertyMetadataOptions.AffectsRender));



        public RadiumCornerHoverImageButton()
        {
            InitializeComponent();
        }

        public ImageSource UnhoverImage
        {
            get => (ImageSource)GetValue(UnhoverImageProperty);
            set => SetValue(UnhoverImageProperty, value);
        }

        public ImageSource HoverImage
        {
            get { return (ImageSource)GetValue(HoverImageProperty); }
            set { SetValue(HoverImageProperty, value); }
        }


        public CornerRadius RadiumCorner
        {
            get { return (CornerRadius)GetValue(RadiumCornerProperty); }
            set { SetValue(RadiumCornerProperty, value); }
        }

        /// <summary>
        /// Overriding the default style key makes WPF look up a style keyed by this type rather
        /// than the Button style, so the look must come from such a style.
        /// </summary>
        static RadiumCornerHoverImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadiumCornerHoverImageButton), new FrameworkPropertyMetadata(typeof(RadiumCornerHoverImageButton)));
        }
    }
}
