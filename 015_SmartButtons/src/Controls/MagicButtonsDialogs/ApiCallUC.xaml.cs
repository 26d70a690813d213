namespace SmartButtons.Controls.MagicButtonsDialogs
{
    using System.Diagnostics.CodeAnalysis;
    using System.Net;
    using System.Security;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Fenvato.MvvmHelper;
    using Fenvato.Smartpoint.Enterprise.Extensions;


    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1309:FieldNamesMustNotBeginWithUnderscore", Justification = "Reviewed.")]

    /// <summary>
    /// Interaction logic for ApiCallUC.xaml
    /// </summary>
    public partial class ApiCallUC : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApiCallUC"/> class.
        /// </summary>
        public ApiCallUC()
        {
            this.SubmitCommand = new RelayCommand(this.SubmitCommandExecuted);

            // Set the DataContext of the entire page
            this.DataContext = this;

            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets EndpointUrl
        /// </summary>
        public string EndpointUrl { get; set; }

        /// <summary>
        /// Gets or sets Parameters
        /// </summary>
        public string Parameters { get; set; }

        /// <summary>
        /// Gets or sets OutputVariableName
        /// </summary>
        public string OutputVariableName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsPostRequest
        /// </summary>
        public bool IsPostRequest { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsBasicAuth.
        /// </summary>
        public bool IsBasicAuth { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsAnonymousAuth.
        /// </summary>
        public bool IsAnonymousAuth { get; set; }

        /// <summary>
        /// Gets a value indicating whether header token authentication is selected.
        /// </summary>
        public bool IsHeaderTokenAuthRadio
        {
            get
            {
                return !this.IsBasicAuth && !this.IsAnonymousAuth;
            }
        }

        /// <summary>
        /// Gets or sets the Login.
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Gets or sets the Password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the Secured Password.
        /// </summary>
        public SecureString SecuredPassword { get; set; }

        /// <summary>
        /// Gets or sets the Header Name.
        /// </summary>
        public string HeaderName { get; set; }

        /// <summary>
        /// Gets or sets the Header value.
        /// </summary>
        public string HeaderValue { get; set; }

        /// <summary>
        /// Gets or sets the submit command.
        /// </summary>
        public ICommand SubmitCommand { get; set; }

        private void SubmitCommandExecuted(object obj)
        {
            string method = this.IsPostRequest ? "POST" : "GET";
            // Header-key authentication is the fallback whenever neither basic nor anonymous is
            // chosen, which matches IsHeaderTokenAuthRadio.
            string AuthType = this.IsBasicAuth ? "Basic" : (this.IsAnonymousAuth ? "Anonymous" : "HeaderKey");
            // The password is read from the password box on each submit rather than through
            // binding.
            this.SecuredPassword = this.AuthPassword.Password.ConvertToSecureString();
            string authorizationHeaderValue = this.IsBasicAuth
                ? "Basic " + this.EncodeToBase64String(this.Login + ":" + this.SecuredPassword.ConvertToUnSecureString()) : null;
            // The URL is URL-encoded. The variable name, parameters and header name are
            // XML-escaped so that quotes in them stay within the attribute text.
            string captureXML = "<ApiCall VarName =\"" + SecurityElement.Escape(this.OutputVariableName) + "\" Url =\"" + WebUtility.UrlEncode(this.EndpointUrl) + "\" Parameters=\"" + SecurityElement.Escape(this.Parameters) + "\" Method=\"" + method + "\" AuthType=\"" + AuthType + "\"" +
                this.AddAttribute("AuthorizationHeaderValue", authorizationHeaderValue, this.IsBasicAuth).ConvertToUnSecureString() + this.AddAttribute("KeyAuthHeaderName", this.IsHeaderTokenAuthRadio ? SecurityElement.Escape(this.HeaderName) : null, this.IsHeaderTokenAuthRadio).ConvertToUnSecureString() + 
                 this.AddAttribute("KeyAuthHeaderValue", this.IsHeaderTokenAuthRadio && !string.IsNullOrEmpty(this.HeaderValue) ? "{" + this.EncodeToBase64String(this.HeaderValue) + "}" : null, this.IsHeaderTokenAuthRadio).ConvertToUnSecureString() +
                "/>";


            SpeedListEditor.UpdateTextAction.Invoke(captureXML);
            Window.GetWindow(this)?.Close();
        }

        private SecureString AddAttribute(string attribute, string value, bool addEvenIfEmptyOrNull = false)
        {
            // When forced, a null value still produces an empty attribute, e.g.
            // AuthorizationHeaderValue="".
            return
                (!string.IsNullOrWhiteSpace(value) || addEvenIfEmptyOrNull ? " " + attribute + "=\"" + value?.Trim() + "\"" : string.Empty).ConvertToSecureString();
        }

        private string EncodeToBase64String(string text)
        {
            // ASCII encoding turns every non-ASCII character into "?" before the Base64 step.
            return System.Convert.ToBase64String(Encoding.ASCII.GetBytes(text));
        }
    }
}
