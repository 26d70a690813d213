namespace Fenvato.Smartpoint.Advertisement.Views
{
    using System.Windows;
    using System.Windows.Controls;

    using Telerik.Windows.Controls;

    using Fenvato.Smartpoint.Advertisement.Helper;
    using Fenvato.Smartpoint.Advertisement.ViewModels;
    using Fenvato.Smartpoint.Helpers;
    using Fenvato.Smartpoint.Helpers.Cache;
    using Fenvato.Smartpoint.Helpers.Core;
    using Fenvato.Smartpoint.Helpers.UI;
    using Fenvato.TravelData.Advertisement;

    /// <summary>
    /// Interaction logic for AdLandingPageView.xaml
    /// </summary>
    public partial class AdLandingPageView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdLandingPageView"/> class.
        /// </summary>
        public AdLandingPageView()
        {
            // The view holds no content or logic beyond its generated initialization.
            this.InitializeComponent();
        }
    }
}
