/*
 * Holds the text, size, layout flags and click behaviour for a banner. Its text is split into
 * before-link, link and after-link parts. The constructors form a chain: each one calls the next
 * simpler one first and then overrides only what it adds. Clicking the banner checks that the user
 * is logged in and then asks the cloud facade to launch with the stored parameters.
 */
using System;
using Fenvato.MvvmHelper.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.ViewModels
{
    public class NdcBannerViewModel : ViewModelBase
    {
        private string _beforeClickableText;
        private string _clickableText;
        private string _afterClickableText;
        /// <summary>
        /// Default size is 479 by 30. A constructor replaces it only with a positive value.
        /// </summary>
        private double _bannerWidth = 479;
        private double _bannerHeight = 30;
        private bool _lineBreakBeforeLink = false;
        private bool _noLineBreaks = false;

        /// <summary>
        /// Both this field and _spc stay null when the parameterless constructor is used alone. A
        /// click then only runs the login check.
        /// </summary>
        Dictionary<string, object> _parameters;
        ISmartpointCloudFacade _spc;

        public ICommand NdcBannerClickCommand { get; }

        /// <summary>
        /// Sets the three text parts from localized resources. Every other constructor reaches this
        /// one first, so these texts are the fallback.
        /// </summary>
        public NdcBannerViewModel()
        {
            BeforeClickableText = Resources.NdcBannerText;
            ClickableText = Resources.NdcBannerHyperlinkText;
            AfterClickableText = Resources.NdcBannerMoreText;

            NdcBannerClickCommand = new Fenvato.MvvmHelper.RelayCommand(OnNdcBannerClick);
        }

        public NdcBannerViewModel(ISmartpointCloudFacade spc, Dictionary<string, object> parameters) : this()
        {
            // A null facade throws at once. Parameters may be null and are stored as given.
            _spc = spc ?? throw new ArgumentNullException(nameof(spc), "Smartpoint Cloud Facade cannot be null.");
            _parameters = parameters;
        }

        public NdcBannerViewModel(ISmartpointCloudFacade spc, Dictionary<string, object> parameters, string beforeText, string clickText, string afterText) : this(spc, parameters)
        {
            // Replaces the resource texts unconditionally, so passing null clears a part rather
            // than keeping the default.
            BeforeClickableText = beforeText;
            ClickableText = clickText;
            AfterClickableText = afterText;
        }

        public NdcBannerViewModel(ISmartpointCloudFacade spc, Dictionary<string, object> parameters, string beforeText, string clickText, string afterText, int? bannerWidth, int? bannerHeight) :
            this(spc, parameters, beforeText, clickText, afterText)
        {
            // Null, zero or negative sizes keep the defaults. For example, a width of 0 stays 479,
            // while a width of 600 becomes 600.
            if (bannerWidth.HasValue && bannerWidth.Value > 0)
                BannerWidth = bannerWidth.Value;
            if (bannerHeight.HasValue && bannerHeight.Value > 0)
                BannerHeight = bannerHeight.Value;
        }

        public NdcBannerViewModel(ISmartpointCloudFacade spc, Dictionary<string, object> parameters, string beforeText, string clickText, string afterText,
            int? bannerWidth, int? bannerHeight, bool lineBreakBeforeLink, bool noLineBreaks) :
            this(spc, parameters, beforeText, clickText, afterText, bannerWidth, bannerHeight)
        {
            // Assigned as given, after the size and text constructors have already run.
            LineBreakBeforeLink = lineBreakBeforeLink;
            NoLineBreaks = noLineBreaks;
        }

        /// <summary>
        /// Each setter in this class raises change notification on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public string BeforeClickableText
        {
            get { return _beforeClickableText; }
            set
            {
                _beforeClickableText = value;
                OnPropertyChanged("BeforeClickableText");
            }
        }

        public string ClickableText
        {
            get { return _clickableText; }
            set
            {
                _clickableText = value;
                OnPropertyChanged("ClickableText");
            }
        }

        public string AfterClickableText
        {
            get { return _afterClickableText; }
            set
            {
                _afterClickableText = value;
                OnPropertyChanged("AfterClickableText");
            }
        }

        public double BannerWidth
        {
            get => _bannerWidth;
            set
            {
                _bannerWidth = value;
                OnPropertyChanged("BannerWidth");
            }
        }

        public double BannerHeight
        {
            get => _bannerHeight;
            set
            {
                _bannerHeight = value;
                OnPropertyChanged("BannerHeight");
            }
        }

        public bool LineBreakBeforeLink
        {
            get => _lineBreakBeforeLink;
            set
            {
                _lineBreakBeforeLink = value;
                OnPropertyChanged("LineBreakBeforeLink");
            }
        }

        public bool NoLineBreaks
        {
            get => _noLineBreaks;
            set
            {
                _noLineBreaks = value;
                OnPropertyChanged("NoLineBreaks");
            }
        }

        private Thickness _bannerMargin = new Thickness(6);
        private double _fontSize = 14;

        public Thickness BannerMargin
        {
            get { return _bannerMargin; }
            set
            {
                _bannerMargin = value;
                OnPropertyChanged("BannerMargin");
            }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                OnPropertyChanged("FontSize");
            }
        }

        public bool ReadFontSizeFromSettings { get; set; } = false;

        /// <summary>
        /// The login check sits outside the try, so its exceptions reach the caller. Launch
        /// exceptions are logged and swallowed, so a failed launch leaves the banner usable.
        /// </summary>
        void OnNdcBannerClick(object obj)
        {
            NdcHelper.EnsureUserLoggedIn(string.Empty, string.Empty);
            try
            {
                // The null-conditional skips the launch when no facade was supplied.
                _spc?.TryLaunch(_parameters);
            }
            catch (Exception e)
            {
                Fenvato.Smartpoint.Helpers.Tracing.LogError(e, "An error occurred while launching SPC");
            }
        }
    }
}
