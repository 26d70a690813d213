/*
 * Backs a designer dialog for an image control. The user picks one of three source types, loads a
 * picture, and sets its width and height, which can be locked to the picture's aspect ratio. The
 * ComboSelectedValue setter updates the mode flags and may call FetchImage. FetchImage fills
 * ControlImageSource, and SetImageAndHeight then copies the picture's size into the width and
 * height setters, which keep each other in ratio. Window_Loaded seeds values from the live element
 * when no XML config exists, and LoadData restores them from XML when it does.
 * UpdateDesignerControl sends the result to the designer, and GenerateXml writes it as an Image
 * element.
 */
namespace SmartButtons.Controls.MagicButtonsDialogs
{
    using Microsoft.Win32;
    using SmartButtons.Classes;
    using SmartButtons.Models;
    using SmartButtons.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using MessageBox = System.Windows.MessageBox;


    /// <summary>
    /// Logic for designing a ImageUC control. Inherits from model class
    /// </summary>
    public partial class ImageUC : DesignerPropertiesControlBase
    {
        /// <summary>
        /// Raw selection; it can be null or empty, in which case the ComboSelectedValue getter
        /// falls back to the first entry of ComboItemSource.
        /// </summary>
        private string _comboSelectedValue;
        private bool _isSmartpointSelected;
        private double _imageWidth;
        private double _imageHeight;
        private string _imageFilePath;
        private ICommand _fetchImageCommand;
        private ICommand _browseImageCommand;
        private SmartpointImage _comboSmartpointResourcesSelectedValue;
        /// <summary>
        /// Starts true because an unset selection reads as "This Device", which is a path mode.
        /// </summary>
        private bool _isPathSelected = true;
        private bool _isThisDevicePathSelected = true;
        /// <summary>
        /// Zero means no ratio has been computed yet; the AspectRatio getter turns that into 1.
        /// </summary>
        private double _aspectRatio;
        private string _varName;
        /// <summary>
        /// Starts true, so at first a width change also drives the height.
        /// </summary>
        private bool _useAspectRatio = true;

        // <summary>
        // Initializes a new instance of the ImageUC class
        // </summary>
        public ImageUC(GuiDesignerModel guiDesignerModel) : base(guiDesignerModel)
        {
            InitializeComponent();
            // If loading the resources throws, the assignment never runs and SmartpointImages
            // keeps its empty initial list, so the combo shows no items instead of failing the
            // dialog.
            try
            {
                this.SmartpointImages = Helper.LoadSmartpointResources();
            }
            catch
            {
                // Intentionally empty
            }
            
            // Set after InitializeComponent, because the named combo only exists once the XAML has
            // been loaded.
            this.comboSmartpointResources.ItemsSource = this.SmartpointImages;
        }

        private double AspectRatio
        {
            get
            {
                // Keeps the width/height arithmetic from dividing by zero before a ratio is known.
                // With no ratio set, a width of 80 yields a height of 80.
                if (_aspectRatio != 0)
                {
                    return this._aspectRatio;
                }

                return 1;
            }

            set
            {
                this._aspectRatio = value;
            }
        }

        public List<SmartpointImage> SmartpointImages { get; set; } = new List<SmartpointImage>();

        /// <summary>
        /// Gets or sets GetComboSmartpointResourcesSelectedValue: selected Rect Image
        /// </summary>
        public SmartpointImage ComboSmartpointResourcesSelectedValue
        {
            get
            {
                return this._comboSmartpointResourcesSelectedValue;
            }

            set
            {
                this._comboSmartpointResourcesSelectedValue = value;
                // A resource image is only loaded while resource mode is active. Picking one in
                // another mode just stores it.
                if ((string.Equals(this._comboSelectedValue, "Smartpoint's resource image", StringComparison.OrdinalIgnoreCase)) && (value != null))
                {
                    this.FetchImage();
                }

                this.OnPropertyChanged("ComboSmartpointResourcesSelectedValue");
            }
        }

        /// <summary>
        /// Other members compare against these exact strings, case-insensitively, so renaming an
        /// entry means updating every comparison.
        /// </summary>
        public List<string> ComboItemSource { get; } = new List<string> { "This Device", "Online Pictures", "Smartpoint's resource image" };

        /// <summary>
        /// Gets or sets IsThisDevicePathSelected: Check if "This Device" is Selected
        /// </summary>
        public bool IsThisDevicePathSelected
        {
            get
            {
                return _isThisDevicePathSelected;
            }

            set
            {
                this._isThisDevicePathSelected = value;
                this.OnPropertyChanged("IsThisDevicePathSelected");
            }
        }

        /// <summary>
        /// Gets or sets IsPathSelected: Check if a path is Selected
        /// </summary>
        public bool IsPathSelected
        {
            get
            {
                return _isPathSelected;
            }

            set
            {
                this._isPathSelected = value;
                this.OnPropertyChanged("IsPathSelected");
            }
        }

        /// <summary>
        /// Gets or sets IsSmartpointSelected: Check if "Smartpoint Resource" is Selected
        /// </summary>
        public bool IsSmartpointSelected
        {
            get
            {
                return _isSmartpointSelected;
            }

            set
            {
                this._isSmartpointSelected = value;
                this.OnPropertyChanged("IsSmartpointSelected");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether "Maintain Aspect Ratio" is selected/unselected
        /// </summary>
        public bool UseAspectRatio
        {
            get
            {
                return this._useAspectRatio;
            }

            set
            {
                this._useAspectRatio = value;
                this.OnPropertyChanged("UseAspectRatio");
                // Re-running the width setter applies the new lock state right away. With the lock
                // on, a width of 120 and a ratio of 1.5 recompute the height to 80.
                this.ImageWidth = this._imageWidth;
            }
        }

        /// <summary>
        /// Gets a value indicating whthe the Image Height/Width can use maintain aspect ratio when updated
        /// </summary>
        public bool CanUseAspectRatio
        {
            get
            {
                return UseAspectRatio;
            }
        }

        /// <summary>
        /// Gets or sets imageComboListSource for SmartButton Image Options
        /// </summary>
        public ImageSource ControlImageSource { get; set; }

        /// <summary>
        /// Gets or sets imageComboListSelectedValue for Image Path
        /// </summary>
        public string ComboSelectedValue
        {
            get
            {
                if (!string.IsNullOrEmpty(this._comboSelectedValue))
                {
                    return this._comboSelectedValue;
                }

                // With nothing selected, this resolves to "This Device".
                return this.ComboItemSource.FirstOrDefault();
            }

            set
            {
                this._comboSelectedValue = value;

                // For example, "Online Pictures" leaves IsSmartpointSelected false, IsPathSelected
                // true and IsThisDevicePathSelected false.
                this.IsSmartpointSelected = string.Equals(value, "Smartpoint's resource image", StringComparison.OrdinalIgnoreCase);
                this.IsPathSelected = !IsSmartpointSelected;
                this.IsThisDevicePathSelected = string.Equals(value, "This Device", StringComparison.OrdinalIgnoreCase);

                this.OnPropertyChanged("ComboSelectedValue");

                if (string.Equals(value, "Smartpoint's resource image", StringComparison.OrdinalIgnoreCase))
                {
                    // Resource mode loads the selected resource at once. The path modes wait for
                    // the browse or fetch command.
                    this.FetchImage();
                }

                // The watermark and label are computed from the selection, so they are
                // re-announced whenever it changes.
                this.OnPropertyChanged("PathTextBoxWatermarkText");
                this.OnPropertyChanged("ImagePathLabel");
            }
        }

        /// <summary>
        /// Gets or sets MaxWidth: Max Width value selected by user
        /// </summary>
        public double ImageWidth
        {
            get
            {
                return this._imageWidth;
            }

            set
            {
                // The value is rounded to a whole number before the ratio is applied. For example,
                // 100.4 with a ratio of 2 gives a width of 100 and a height of 50.
                this._imageWidth = Math.Round(value, 0);
                if (CanUseAspectRatio)
                {
                    // The other dimension is written through its backing field instead of its
                    // setter, which stops the two setters from calling each other without end.
                    this._imageHeight = Math.Round(this._imageWidth / AspectRatio, 0);
                    this.OnPropertyChanged("ImageHeight");
                }

                this.OnPropertyChanged("ImageWidth");
            }
        }

        /// <summary>
        /// Gets or sets maxHeight: Max height value selected by user
        /// </summary>
        public double ImageHeight
        {
            get
            {
                return this._imageHeight;
            }

            set
            {
                this._imageHeight = Math.Round(value, 0);
                if (CanUseAspectRatio)
                {
                    // Mirror of the width setter: a height of 50 and a ratio of 2 give a width of
                    // 100.
                    this._imageWidth = Math.Round(this._imageHeight * AspectRatio, 0);
                    this.OnPropertyChanged("ImageWidth");
                }

                this.OnPropertyChanged("ImageHeight");
            }
        }

        /// <summary>
        /// Gets or sets imageFilePath: File path value selected by user
        /// </summary>
        public string ImageFilePath
        {
            get
            {
                return this._imageFilePath;
            }

            set
            {
                this._imageFilePath = value;
                this.OnPropertyChanged("ImageFilePath");
            }
        }

        /// <summary>
        /// Gets or sets VarName: Writes the variable name to xml
        /// </summary>
        public string VarName
        {
            get
            {
                if (string.IsNullOrEmpty(_varName))
                {
                    // The name is generated lazily on the first read and kept, so later reads
                    // return the same name. Setting it to empty makes the next read generate a new
                    // one.
                    this._varName = "SBAuto_Image_" + Guid.NewGuid().ToString();
                }

                return _varName;
            }

            set
            {
                this._varName = value;
                this.OnPropertyChanged("VarName");
            }
        }

        public string PathTextBoxWatermarkText
        {
            get
            {
                if (string.Equals(this.ComboSelectedValue, "This Device", StringComparison.OrdinalIgnoreCase))
                {
                    return "Local or Network file path";
                }
                else if (string.Equals(this.ComboSelectedValue, "Online Pictures", StringComparison.OrdinalIgnoreCase))
                {
                    return "URL";
                }

                // Resource mode has no path box, so it gets no watermark.
                return string.Empty;
            }
        }

        public string ImagePathLabel
        {
            get
            {
                if (!IsSmartpointSelected)
                {
                    return "Image path:";
                }
                else
                {
                    return "Image:";
                }
            }
        }

        /// <summary>
        /// Gets the FetchImage Command
        /// </summary>
        public ICommand FetchImageCommand
        {
            get
            {
                if (this._fetchImageCommand == null)
                {
                    // Both commands are created on first access and then cached, so bindings
                    // always receive the same instance.
                    this._fetchImageCommand = new RelayCommand(param => this.FetchImage());
                }

                return _fetchImageCommand;
            }
        }

        /// <summary>
        /// Gets the BrowseImage Command
        /// </summary>
        public ICommand BrowseImageCommand
        {
            get
            {
                if (this._browseImageCommand == null)
                {
                    this._browseImageCommand = new RelayCommand(param => this.BrowseImage());
                }

                return _browseImageCommand;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.BehaviorControl.DesignerModel = this.DesignerModel;

            // Live designing
            if (ImageWidth == 0 && this.DesignerXmlConfig == null)
            {
                // Only on a first open with no XML config: the live element's size is taken, and a
                // NaN (auto) size or a non-double value becomes 40.
                this._imageWidth = DesignerModel.UiElement.GetValue(WidthProperty) is double width && !double.IsNaN(width) ? width : 40;
                this._imageHeight = DesignerModel.UiElement.GetValue(HeightProperty) is double height && !double.IsNaN(height) ? height : 40;
                this.ControlImageSource = DesignerModel.UiElement.GetValue(Image.SourceProperty) as ImageSource;
                // The ratio is taken from the seeded size only if none was set before. For
                // example, 80 by 40 gives a ratio of 2.
                if (_aspectRatio == 0)
                {
                    this.CalculateAspectRatio(_imageWidth, _imageHeight);
                }

                Stretch stretch = (Stretch)(DesignerModel.UiElement.GetValue(Image.StretchProperty));
                // Uniform stretch means the ratio lock is on, and any other stretch mode turns it
                // off. Because this setter re-runs the width setter, the height is recomputed from
                // the ratio just derived.
                this.UseAspectRatio = stretch == Stretch.Uniform ? true : false;

                // Load from UI, Suppress property change on image sizes
                this.EnableUpdateEvents = false;
                this.OnPropertyChanged("ImageHeight");
                this.OnPropertyChanged("ImageWidth");
                this.OnPropertyChanged("ComboSelectedValue");
                this.OnPropertyChanged("IsSmartpointSelected");

                // File path and resource notifications are raised only when there is a value to
                // show.
                if (!string.IsNullOrEmpty(_imageFilePath))
                {
                    this.OnPropertyChanged("ImageFilePath");
                }

                if (_comboSmartpointResourcesSelectedValue != null)
                {
                    this.OnPropertyChanged("ComboSmartpointResourcesSelectedValue");
                }

                this.EnableUpdateEvents = true;
                this.OnPropertyChanged("IsFilePathSelected");
            }

            // This runs on every load, seeded or not, so the designer always receives the dialog's
            // current width and height.
            Dictionary<string, object> updateDic = new Dictionary<string, object>() { { "Width", ImageWidth }, { "Height", ImageHeight } };
            this.UpdateDesigner(updateDic);

            // Hide submit button, use default footer
            this.FooterPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Open file dialog and check for the file Name
        /// </summary>
        private void BrowseImage()
        {
            // Configure open file dialog box
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = "Image files (*.png;*.jpeg;*.jpg;*.gif)|*.png;*.jpeg;*.jpg;*.gif|All files (*.*)|*.*"; // Filter files by extension
            // ShowDialog returns a nullable bool, and only true means a file was chosen.
            // Cancelling leaves the path and image unchanged.
            if (dlg.ShowDialog() == true)
            {
                this.ImageFilePath = dlg.FileName;
                this.FetchImage();
            }
        }

        private void FetchImage()
        {
            try
            {
                // Clearing the source first means a failed load leaves no image rather than the
                // previous one.
                ControlImageSource = null;
                if (string.Equals(this.ComboSelectedValue, "Smartpoint's resource image", StringComparison.OrdinalIgnoreCase))
                {
                    this.ControlImageSource = this._comboSmartpointResourcesSelectedValue?.ImageSource;
                }
                else
                {
                    // Both path modes go through the helper, with the source type, the stored path
                    // and a completion callback. The callback re-runs sizing once a download
                    // finishes.
                    this.ControlImageSource = Helper.LoadImage(this.ComboSelectedValue, _imageFilePath, BitmapImage_DownloadCompleted);
                }

                this.SetImageAndHeight();
            }
            catch (Exception ex)
            {
                // Any load error, including a missing file or a bad URL, is shown to the user
                // instead of propagating. The source stays null.
                MessageBox.Show(ex.Message + Environment.NewLine + "Unable to load Image", "Check the file name and try again.", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void BitmapImage_DownloadCompleted(object sender, EventArgs e)
        {
            // After a download, the ratio is recalculated from the picture's actual dimensions.
            this.CalculateAspectRatio(ControlImageSource.Width, ControlImageSource.Height);
            // A full resize happens only when the width is exactly 1. Otherwise the user's width
            // is kept and only the ratio is refreshed.
            if (ImageWidth == 1)
            {
                this.SetImageAndHeight();
            }
        }

        // Set Image and Height accordingly for UI purposes
        private void SetImageAndHeight()
        {
            // With no image loaded, the size and ratio are left as they are.
            if (this.ControlImageSource == null)
            {
                return;
            }

            // The ratio must be set before the two sizes are assigned, or the setters would derive
            // the other dimension from the old ratio. For a 300 by 150 picture the ratio is 2:
            // width 300 gives height 150, and height 150 gives width 300 again.
            this.CalculateAspectRatio(ControlImageSource.Width, ControlImageSource.Height);
            this.ImageWidth = Math.Round(ControlImageSource.Width);
            this.ImageHeight = Math.Round(ControlImageSource.Height);
        }

        private void CalculateAspectRatio(double width, double height)
        {
            this.AspectRatio = width / height;
        }

        private void CalculateAspectRatio()
        {
            this.AspectRatio = DesignerModel.UiElement.Width / DesignerModel.UiElement.Height;
        }

        private string AddAttribute(string attribute, string txt)
        {
            // Returns null for a blank name or value. String concatenation treats null as empty,
            // so that attribute is simply left out of the XML. Values are trimmed.
            if (string.IsNullOrWhiteSpace(txt) || string.IsNullOrWhiteSpace(attribute))
            {
                return null;
            }

            return " " + attribute + "=\"" + txt.Trim() + "\"";
        }

        /// <summary>
        /// On Done button click
        /// </summary>
        public override void UpdateDesignerControl()
        {
            // The Tag stores the numeric ratio, the source type, and the source, which is the
            // resource name in resource mode and the file path or URL otherwise.
            Dictionary<string, object> updateDic = new Dictionary<string, object>()
                                                {
                                                { "Width", ImageWidth },
                                                { "Height", ImageHeight },
                                                { "Stretch", this.UseAspectRatio ? Stretch.Uniform : Stretch.Fill},
                                                { "Tag", new Dictionary<string, object>() { { "AspectRatio", this.AspectRatio }, { "SourceType", ComboSelectedValue }, { "Source", string.Equals(this.ComboSelectedValue, "Smartpoint's resource image", StringComparison.OrdinalIgnoreCase) ? this.ComboSmartpointResourcesSelectedValue?.ImageName : this._imageFilePath } } },
                                                { "VarName", this.VarName }
                                                };

            // The Source entry is added only when an image was actually loaded.
            if (this.ControlImageSource != null)
            {
                updateDic.Add("Source", ControlImageSource);
            }

            this.UpdateDesigner(updateDic);
        }

        /// <summary>
        /// Loads Controls with relavant properties provided by user in xml
        /// </summary>
        public override void LoadData()
        {
            // With no config, no parsable image element, or no Source attribute, the dialog keeps
            // its defaults.
            if (this.DesignerXmlConfig == null)
            {
                return;
            }

            var configContainer = ReadXmlUIElements.ReadImageXml(this.DesignerXmlConfig);

            if (configContainer == null)
            {
                return;
            }

            var imageSource = configContainer.CustomAttributes["Source"];
            if (!(configContainer.UIControl is Image uiImage) || imageSource == null)
            {
                return;
            }

            // Assigning through the setter updates the mode flags. In resource mode it also calls
            // FetchImage, but no resource is selected yet at this point.
            this.ComboSelectedValue = configContainer.CustomAttributes["SourceType"];
            if (configContainer.CustomAttributes.ContainsKey("VarName"))
            {
                this.VarName = configContainer.CustomAttributes["VarName"];
            }

            if (configContainer.CustomAttributes.ContainsKey("AspectRatio"))
            {
                // In the XML, the AspectRatio attribute holds the lock flag, not the ratio. A
                // value that fails to parse sets the field to false. The property is then assigned
                // so the lock state is announced and the height is recomputed.
                Boolean.TryParse(configContainer.CustomAttributes["AspectRatio"], out this._useAspectRatio);
                this.UseAspectRatio = this._useAspectRatio;
            }

            if (string.Equals(this.ComboSelectedValue, "Smartpoint's resource image", StringComparison.OrdinalIgnoreCase))
            {
                // The resource is matched by name, ignoring case. If nothing matches, the result
                // is null and the setter does not fetch an image.
                this.ComboSmartpointResourcesSelectedValue = this.SmartpointImages.FirstOrDefault(s => string.Equals(s.ImageName,imageSource,StringComparison.OrdinalIgnoreCase));
            }
            else
            {

                // The path is decoded because GenerateXml stores online URLs in URL-encoded form.
                this.ImageFilePath = WebUtility.UrlDecode(imageSource);
                this.FetchImage();
            }

            // Load size from Xml
            if (this.ControlImageSource != null)
            {
                // The ratio comes from the loaded picture's natural size, not from the saved width
                // and height.
                this.CalculateAspectRatio(ControlImageSource.Width, ControlImageSource.Height);
            }

            // The saved size is placed in the backing fields first, then the width setter
            // re-derives the height when the lock is on. For example, a saved size of 200 by 90
            // with a 400 by 200 picture yields a height of 100.
            this._imageWidth = uiImage.Width;
            this._imageHeight = uiImage.Height;
            this.ImageWidth = uiImage.Width;

            if (!this.UseAspectRatio)
            {
                // With the lock off, the saved height is restored exactly.
                this.ImageHeight = uiImage.Height;
            }

            try
            {
                // FindResource throws when the style cannot be found. The exception is swallowed,
                // so the button keeps its current style.
                Style submitButtonStyle = (Style)this.FindResource("PrimaryButtonStyle");
                this.SubmitButton.Style = submitButtonStyle;
            }
            catch (Exception)
            {
                // Nothing
            }
        }

        /// <summary>
        /// On Done button click
        /// </summary>
        /// <returns>xml for image</returns>
        public override string GenerateXml()
        {
            // This comparison is ordinal and case-sensitive, unlike most other comparisons in this
            // class. A blank URL or the literal "default" is rejected, and an empty string is
            // returned.
            if(String.Equals(ComboSelectedValue, "Online Pictures"))
            {
                if (string.IsNullOrWhiteSpace(this._imageFilePath) || string.Equals(this._imageFilePath, "default"))
                {
                    MessageBox.Show("Check the URL of the image", "Wrong URL", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return string.Empty;
                }
            }

            string attr = "<Image " + this.AddAttribute("SourceType", this.ComboSelectedValue);
            if (string.Equals(this.ComboSelectedValue, "Smartpoint's resource image", StringComparison.OrdinalIgnoreCase))
            {
                attr += this.AddAttribute("Source", this.ComboSmartpointResourcesSelectedValue?.ImageName);
            }
            else
            {
                // A blank path is written as "default". Online URLs are decoded and then
                // re-encoded, so text that is already encoded is not encoded twice. Both "a b" and
                // "a+b" come out as "a+b".
                attr += this.AddAttribute("Source", string.IsNullOrWhiteSpace(this._imageFilePath) ? "default" : String.Equals(ComboSelectedValue, "Online Pictures") ? WebUtility.UrlEncode(WebUtility.UrlDecode(this._imageFilePath)) : _imageFilePath);
            }

            // The "n0" format drops decimals and adds group separators for the current culture.
            // For example, 1200 becomes "1,200" under en-US.
            attr += this.AddAttribute("AspectRatio", UseAspectRatio.ToString()) +
            this.AddAttribute("Width", this._imageWidth.ToString("n0")) +
            this.AddAttribute("Height", this._imageHeight.ToString("n0"));

            // The VarName getter generates a name whenever it is empty, so this check always
            // passes and VarName is always written.
            if (!string.IsNullOrEmpty(this.VarName))
            {
                attr += this.AddAttribute("VarName", this.VarName);
            }

            attr += "/>";

            return attr;
        }

        public override void UpdatePositionAndSize(Rect rect, bool sizeChanged)
        {
            if(sizeChanged)
            {
                // Updates are paused while both sizes are set. With the lock on, assigning the
                // height re-derives the width from the ratio, so the final width is height times
                // ratio.
                EnableUpdateEvents = false;
                ImageWidth = rect.Width;
                ImageHeight = rect.Height;
            }
            // Updates are re-enabled whether or not the size changed.
            EnableUpdateEvents = true;
        }

        /// <summary>
        /// Reading this can generate and store a new variable name if none exists yet.
        /// </summary>
        public override string VariableName => this.VarName;
    }
}
