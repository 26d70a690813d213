/*
 * A toolbar button that flips a boolean on/off state on each click and shows a matching set of
 * three icons: normal, hover and clicked. The constructor reads
 * SmartpointPropertiesHelper.IsFlexWindows once and picks either the Flex or the Classic image
 * set, building six URIs. SetStateImages then loads the three bitmaps for the current state into
 * dependency properties, which XAML bindings can read because the button is its own DataContext.
 * AddToSmartpoint creates a button and inserts it into the current terminal window's toolbar, and
 * SetButtonState lets callers set the state without a click.
 */
namespace Fenvato.Smartpoint.Plugin.SmartpointControls
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Fenvato.Smartpoint.Common;
    using Fenvato.Smartpoint.Controls;
    using Fenvato.Smartpoint.Helpers.UI;
    using Fenvato.Smartpoint.Plugin.Helpers;

    /// <summary>
    /// Interaction logic for HriOnOffSmartpointButton.xaml
    /// </summary>
    public partial class HriOnOffSmartpointButton : SmartCommandToolbarButton
    {
        /// <summary>
        /// The three image properties have a null default; the constructor fills them through
        /// SetStateImages before the button can be shown.
        /// </summary>
        public static readonly DependencyProperty StateIconProperty = DependencyProperty.Register("StateIcon", typeof(ImageSource), typeof(HriOnOffSmartpointButton), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty StateIconHoverProperty = DependencyProperty.Register("StateIconHover", typeof(ImageSource), typeof(HriOnOffSmartpointButton), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty StateIconClickedProperty = DependencyProperty.Register("StateIconClicked", typeof(ImageSource), typeof(HriOnOffSmartpointButton), new FrameworkPropertyMetadata(null));

        private const string ImageBaseUrl = "pack://application:,,,/HotelRetail.Plugin;component/SmartpointControls/Resources/";
        /// <summary>
        /// Classic image set, in on/off pairs for each visual state; SetStateImages picks one
        /// member of each pair by enabledState.
        /// </summary>
        private const string EnabledImageClassicUrl = "pack://application:,,,/HotelRetail.Plugin;component/SmartpointControls/Resources/HRi_classic_on.png";
        private const string DisabledImageClassicUrl = "pack://application:,,,/HotelRetail.Plugin;component/SmartpointControls/Resources/HRi_classic_off.png";
        private const string EnabledImageHoverClassicUrl = "pack://application:,,,/HotelRetail.Plugin;component/SmartpointControls/Resources/HRi_classic_on_hover.png";
        private const string DisabledImageHoverClassicUrl = "pack://application:,,,/HotelRetail.Plugin;component/SmartpointControls/Resources/HRi_classic_off_hover.png";
        private const string EnabledImageClickedClassicUrl = "pack://application:,,,/HotelRetail.Plugin;component/SmartpointControls/Resources/HRi_classic_on_clicked.png";
        private const string DisabledImageClickedClassicUrl = "pack://application:,,,/HotelRetail.Plugin;component/SmartpointControls/Resources/HRi_classic_off_clicked.png";

        /// <summary>
        /// Flex image set, used in place of the Classic set when IsFlexWindows is true at
        /// construction.
        /// </summary>
        private const string EnabledImageFlexUrl = "pack://application:,,,/HotelRetail.Plugin;component/SmartpointControls/Resources/HRi_flex_on.png";
        private const string DisabledImageFlexUrl = "pack://application:,,,/HotelRetail.Plugin;component/SmartpointControls/Resources/HRi_flex_off.png";
        private const string EnabledImageHoverFlexUrl = "pack://application:,,,/HotelRetail.Plugin;component/SmartpointControls/Resources/HRi_flex_on_hover.png";
        private const string DisabledImageHoverFlexUrl = "pack://application:,,,/HotelRetail.Plugin;component/SmartpointControls/Resources/HRi_flex_off_hover.png";
        private const string EnabledImageClickedFlexUrl = "pack://application:,,,/HotelRetail.Plugin;component/SmartpointControls/Resources/HRi_flex_on_clicked.png";
        private const string DisabledImageClickedFlexUrl = "pack://application:,,,/HotelRetail.Plugin;component/SmartpointControls/Resources/HRi_flex_off_clicked.png";

        /// <summary>
        /// These URIs are resolved once in the constructor and are readonly, so a later change to
        /// the Flex setting does not change this button's images.
        /// </summary>
        private readonly Uri disabledImagePath;
        private readonly Uri enabledImagePath;
        private readonly Uri disabledHoverImagePath;
        private readonly Uri enabledHoverImagePath;
        private readonly Uri disabledClickedImagePath;
        private readonly Uri enabledClickedImagePath;
        /// <summary>
        /// The current on/off state, changed only by a click or by SetButtonState.
        /// </summary>
        private bool enabledState;

        /// <summary>
        /// InitializeComponent runs first so that the XAML elements exist. The URIs are assigned
        /// before SetStateImages, because a BitmapImage built from a null Uri throws.
        /// </summary>
        public HriOnOffSmartpointButton(bool enabledState)
        {
            this.InitializeComponent();
            this.Click += this.HriOnOffSmartpointButtonClick;
            this.DataContext = this;
            this.enabledState = enabledState;
            var isFlex = SmartpointPropertiesHelper.IsFlexWindows;
            this.disabledImagePath = new Uri(isFlex ? DisabledImageFlexUrl : DisabledImageClassicUrl);
            this.enabledImagePath = new Uri(isFlex ? EnabledImageFlexUrl : EnabledImageClassicUrl);
            this.disabledHoverImagePath = new Uri(isFlex ? DisabledImageHoverFlexUrl : DisabledImageHoverClassicUrl);
            this.enabledHoverImagePath = new Uri(isFlex ? EnabledImageHoverFlexUrl : EnabledImageHoverClassicUrl);
            this.disabledClickedImagePath = new Uri(isFlex ? DisabledImageClickedFlexUrl : DisabledImageClickedClassicUrl);
            this.enabledClickedImagePath = new Uri(isFlex ? EnabledImageClickedFlexUrl : EnabledImageClickedClassicUrl);
            this.SetStateImages();
        }

        /// <summary>
        /// Each wrapper goes through GetValue and SetValue so that bindings see changes; the `as`
        /// cast returns null for a value that is not an ImageSource.
        /// </summary>
        public ImageSource StateIcon
        {
            get
            {
                return this.GetValue(StateIconProperty) as ImageSource;
            }

            set
            {
                this.SetValue(StateIconProperty, value);
            }
        }

        public ImageSource StateIconHover
        {
            get
            {
                return this.GetValue(StateIconHoverProperty) as ImageSource;
            }

            set
            {
                this.SetValue(StateIconHoverProperty, value);
            }
        }

        public ImageSource StateIconClicked
        {
            get
            {
                return this.GetValue(StateIconClickedProperty) as ImageSource;
            }

            set
            {
                this.SetValue(StateIconClickedProperty, value);
            }
        }

        public bool EnabledState => this.enabledState;

        /// <summary>
        /// Reads a public instance property named CommandToolbar by reflection and casts it to
        /// ObservableCollection&lt;SmartCommandToolbarButton&gt;. If the property is missing or has
        /// another type, the cast yields null and the button is not added anywhere. The LeftToolbar
        /// fallback runs only when an exception is thrown, for example when sw is null. The new
        /// button is returned in every case, whether or not it was added.
        /// </summary>
        public static HriOnOffSmartpointButton AddToSmartpoint(bool initialEnabledState)
        {
            var newButton = new HriOnOffSmartpointButton(initialEnabledState);
            var sw = UIHelper.Instance.CurrentSmartTerminalWindow;
            try
            {
                var toolbar = sw.GetType().GetProperty("CommandToolbar", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)?.GetValue(sw) as System.Collections.ObjectModel.ObservableCollection<SmartCommandToolbarButton>;
                toolbar?.Add(newButton);
            }
            catch
            {
                SmartpointPropertiesHelper.LeftToolbar?.Add(newButton);
            }

            return newButton;
        }

        /// <summary>
        /// Sets the state directly instead of toggling it, and reloads the images even if the state
        /// is unchanged.
        /// </summary>
        public void SetButtonState(bool state)
        {
            this.enabledState = state;
            this.SetStateImages();
        }

        private void HriOnOffSmartpointButtonClick(object sender, RoutedEventArgs e)
        {
            // Each click inverts the state; for example, true becomes false and the three "off"
            // images are loaded.
            this.enabledState = !this.enabledState;
            this.SetStateImages();
        }

        /// <summary>
        /// Builds three new BitmapImage instances on every call, choosing the enabled or disabled
        /// URI for each visual state.
        /// </summary>
        private void SetStateImages()
        {
            this.StateIcon = new BitmapImage(this.enabledState ? this.enabledImagePath : this.disabledImagePath);
            this.StateIconHover = new BitmapImage(this.enabledState ? this.enabledHoverImagePath : this.disabledHoverImagePath);
            this.StateIconClicked = new BitmapImage(this.enabledState ? this.enabledClickedImagePath : this.disabledClickedImagePath);
        }
    }
}
