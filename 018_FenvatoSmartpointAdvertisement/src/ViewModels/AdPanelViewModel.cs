/*
 * Builds the teaser panel's list of ad view models from the provider's ads. Each kept ad gets the
 * shared provider and its bitmap, loaded when the list is built. It also exposes the expand state,
 * a timer value read from settings, and a close command assigned from outside.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Advertisement.Helper;
using Fenvato.TravelData.Advertisement;
using System.Windows.Input;


namespace Fenvato.Smartpoint.Advertisement.ViewModels
{
    public class AdPanelViewModel : ViewModelBase
    {
        private bool _isExpanded;
        private int _elapsedTimer;
        private ICommand _closeCommand;
        private ObservableCollection<AdViewModel> _adView= new ObservableCollection<AdViewModel>();

        //Default constructor added for design
        public AdPanelViewModel()
        {
        }

        /// <summary>
        /// Skips ads with an empty name or a name containing "house-nfd" in any letter case.
        /// </summary>
        public AdPanelViewModel(IEnumerable<AdInfo> ads, IAdProvider iAdProvider)
        {
            if(ads!=null)
            {

            foreach (var ad in ads)
            {
                if (!string.IsNullOrEmpty(ad.Name) && !ad.Name.ToLower().Contains("house-nfd"))
                {
                    AdViewModel view = new AdViewModel(iAdProvider){ Ad = ad, AdImage = ad.GetBitmap()};
                    _adView.Add(view);
                }

                // Unparsable setting text gives 0. Because the parse sits inside the loop,
                // ElapsedTimer stays 0 when ads is null or empty.
                int.TryParse(Smartpoint.Advertisement.Properties.Settings.Default.TeaserAdsTimeLapsed, out _elapsedTimer);
            }
        }

        }

        public ObservableCollection<AdViewModel> AdView
        {
            get
            {
                return _adView;
            }

            set
            {
                _adView = value;
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public int ElapsedTimer
        {
            get
            {
                return _elapsedTimer;
            }
            set
            {

                _elapsedTimer = value;
                OnPropertyChanged("ElapsedTimer");
            }
        }

        /// <summary>
        /// No command is created here; it stays null until the owner assigns one.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand;
            }
            set
            {
                _closeCommand = value;
                OnPropertyChanged("CloseCommand");
            }
        }

    }
}
