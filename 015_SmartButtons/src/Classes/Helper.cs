using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;
using SmartButtons.Controls;
using SmartButtons.Models;
using SmartButtons.View;
using SmartButtons.ViewModels;

namespace SmartButtons.Classes
{
    /// <summary>
    /// The plug-in's shared helpers: script XML, variables, settings, terminal commands and window set-up.
    /// </summary>
    public static class Helper
    {
        private static readonly Regex ScriptVariableRegex = new Regex(@"\[([^\[\]\r\n]+)\]");
        private static readonly Regex GdsVariableRegex = new Regex(@"%[A-Za-z][A-Za-z0-9]*(\([^%]*\))?%");

        /// <summary>An Excel cell address such as "A1" or "AB12".</summary>
        internal static readonly Regex CellValidationRegex = new Regex(@"^[A-Za-z]{1,3}[0-9]{1,7}$");

        /// <summary>What a collection item gives back: the whole "value**key" element, its value or its key.</summary>
        internal static List<string> ValueKeyList => new List<string> { "ValueKey", "Value", "Key" };

        /// <summary>The designer views whose controls take part in the tab order.</summary>
        internal static readonly string[] ListOfTypesSupportingTabIndex =
            { "TextBoxUC", "ComboBoxUC", "CheckBoxUC", "DatePickerUC", "CheckListBUC", "ButtonUC" };

        #region script XML and settings

        /// <summary>Indents the XML; text that is no XML comes back as it is.</summary>
        internal static string MakeXmlPretty(string xml, bool omitDeclaration = false)
        {
            try
            {
                var doc = XDocument.Parse(xml, LoadOptions.PreserveWhitespace);
                var settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = omitDeclaration || doc.Declaration == null, NewLineOnAttributes = false };
                var builder = new StringBuilder();
                using (var writer = XmlWriter.Create(builder, settings))
                {
                    XDocument.Parse(xml).Save(writer);
                }

                return builder.ToString();
            }
            catch (XmlException)
            {
                return xml;
            }
        }

        internal static string MakeXmlPretty(XElement xml) => MakeXmlPretty(xml.ToString());

        /// <summary>' Name="value"' for the XML a dialog writes; nothing when the value is empty.</summary>
        internal static string AddAttribute(string name, string value) =>
            string.IsNullOrEmpty(value) ? string.Empty : $" {name}=\"{SecurityElementEscape(value)}\"";

        private static string SecurityElementEscape(string value) => System.Security.SecurityElement.Escape(value);

        internal static string ReadAttribute(Dictionary<string, string> attributes, string name) =>
            attributes != null && attributes.TryGetValue(name, out string value) ? value : attributes?.FirstOrDefault(a => string.Equals(a.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

        internal static XElement ConvertToXElement(this XmlDocument document) => XElement.Parse(document.OuterXml);

        /// <summary>Loads a buttons file; a missing file is created empty. A failure leaves its message in <paramref name="errorMessage"/>.</summary>
        internal static XDocument GetXmlConfig(string path, ref string errorMessage)
        {
            try
            {
                if (!File.Exists(path))
                {
                    new XDocument(new XElement("SmartButtons")).Save(path);
                }

                using (XmlReader reader = XmlReader.Create(path, new XmlReaderSettings { XmlResolver = null }))
                {
                    return XDocument.Load(reader);
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return null;
            }
        }

        /// <summary>A button from its &lt;ButtonConf&gt; element.</summary>
        internal static ButtonConfig GenerateButtonsConfig(XElement buttonXml) => new ButtonConfig
        {
            ButtonName = buttonXml.AttributeValueIc("ButtonName")?.Trim(),
            Description = buttonXml.AttributeValueIc("Description"),
            QuickCommand = buttonXml.AttributeValueIc("QuickCommand"),
            EasyMode = buttonXml.AttributeToBool("EasyMode"),
            TerminalInteraction = buttonXml.AttributeToBool("TerminalInteraction"),
            Hide = buttonXml.AttributeToBool("Hide"),
            IsEnabled = true,
            Xml = buttonXml,
            VariableVsdValue = new Dictionary<string, string>()
        };

        /// <summary>The buttons of a buttons file (office buttons from the office file).</summary>
        internal static void ReadConfig(XDocument config, ref List<ButtonConfig> buttons)
        {
            buttons.AddRange(config.Root?.Elements().Where(e => string.Equals(e.Name.LocalName, "ButtonConf", StringComparison.OrdinalIgnoreCase))
                .Select(GenerateButtonsConfig).Where(b => !string.IsNullOrEmpty(b.ButtonName)) ?? Enumerable.Empty<ButtonConfig>());
        }

        /// <summary>The agent's own buttons, from the personal buttons file of the settings.</summary>
        internal static void ReadConfig(ref List<ButtonConfig> buttons)
        {
            string error = string.Empty;
            XDocument config = GetXmlConfig(SettingsStaticStorage.AllButtonsConfig.PersonalButtonsConfigFilePath, ref error);
            if (config != null)
            {
                ReadConfig(config, ref buttons);
            }
        }

        /// <summary>The script elements the editor offers, from XmlPossibleElements.xml (each child element names one of the element's attributes).</summary>
        internal static List<PossibleXmlElements> GetPossibleXmlElements()
        {
            if (string.IsNullOrEmpty(Plugin.PossibleXmlElementsFilePath) || !File.Exists(Plugin.PossibleXmlElementsFilePath))
            {
                return new List<PossibleXmlElements>();
            }

            return XDocument.Load(Plugin.PossibleXmlElementsFilePath).Root?.Elements().Select(e => new PossibleXmlElements
            {
                ElementName = e.Name.LocalName,
                DisplayName = e.AttributeValueIc("DisplayName"),
                Description = e.AttributeValueIc("Description"),
                ControlName = e.AttributeValueIc("ControlName"),
                Template = e.AttributeValueIc("Template"),
                ShowButton = e.AttributeToBool("ShowButton"),
                IsSectionElement = e.AttributeToBool("IsSectionElement"),
                IsForEasyMode = e.AttributeToBool("IsForEasyMode"),
                PossibleAttributes = e.Elements().Select(a => new PossibleAttributesData { Atribute = a.Name.LocalName, Value = a.AttributeValueIc("Value") }).ToList()
            }).ToList() ?? new List<PossibleXmlElements>();
        }

        internal static string ConvertObjectToXmlString(this object value)
        {
            var serializer = new XmlSerializer(value.GetType());
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        internal static T ConvertXmlStringToObject<T>(this string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>A script's "{Base64}" header value: the text the Base64 holds (UTF-8).</summary>
        internal static string DecryptBase64String(string base64) => Encoding.UTF8.GetString(Convert.FromBase64String(base64));

        internal static bool IsNetworkPath(string path) =>
            !string.IsNullOrEmpty(path) && (path.StartsWith(@"\\") || path.StartsWith("http", StringComparison.OrdinalIgnoreCase) || (Uri.TryCreate(path, UriKind.Absolute, out Uri uri) && uri.IsUnc));

        /// <summary>This installation's id, made once and kept in the SmartButtons folder.</summary>
        internal static string GetClientId()
        {
            try
            {
                string file = Path.Combine(Plugin.SmartButtonsConfigsFolder ?? Path.GetTempPath(), "ClientId.txt");
                if (!File.Exists(file))
                {
                    File.WriteAllText(file, Guid.NewGuid().ToString());
                }

                return File.ReadAllText(file).Trim();
            }
            catch (Exception e)
            {
                Logger.Write($"Reading client id failed: {e.Message}");
                return string.Empty;
            }
        }

        #endregion

        #region variables

        /// <summary>"[Name]": a script variable.</summary>
        internal static bool IsVariable(this string text) => !string.IsNullOrEmpty(text) && ScriptVariableRegex.Match(text.Trim()) is Match m && m.Success && m.Length == text.Trim().Length;

        internal static bool HasVariableInString(this string text) => !string.IsNullOrEmpty(text) && (ScriptVariableRegex.IsMatch(text) || GdsVariableRegex.IsMatch(text));

        /// <summary>
        /// Puts the values in: "[Name]" takes the button's variable (or the host's general storage value of that
        /// name), "%Name%" the booking file's data. A value in "{Base64}" form is decoded when asked; values are put
        /// in upper case when asked. Unknown names stay as written.
        /// </summary>
        internal static string InsertVariableToString(this string input, bool decrypt, ButtonConfig config, bool changeToUpper)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            var variables = config?.VariableVsdValue ?? new Dictionary<string, string>();
            string result = ScriptVariableRegex.Replace(input, m =>
            {
                string name = m.Groups[1].Value;
                string key = variables.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
                string value = key != null ? variables[key] : CoreHelper.Instance.GetObjectFromGeneralStorage(name)?.ToString();
                return value == null ? m.Value : Prepared(value, decrypt, changeToUpper);
            });

            if (!GdsVariableRegex.IsMatch(result))
            {
                return result;
            }

            BookingFile bookingFile = null;
            return GdsVariableRegex.Replace(result, m => Prepared(GdsVariables.GetGdsData(m.Value, ref bookingFile) ?? string.Empty, decrypt, changeToUpper));
        }

        private static string Prepared(string value, bool decrypt, bool changeToUpper)
        {
            string trimmed = value.Trim();
            if (decrypt && trimmed.Length > 2 && trimmed.StartsWith("{") && trimmed.EndsWith("}"))
            {
                try
                {
                    value = DecryptBase64String(trimmed.Substring(1, trimmed.Length - 2));
                }
                catch (FormatException)
                {
                    // Braces around text that is no Base64: the value as written.
                }
            }

            return changeToUpper ? value.ToUpperInvariant() : value;
        }

        /// <summary>Whether another control of the form (the designer's) already uses the variable name.</summary>
        internal static bool VariableNameExists(string oldName, string newName, GuiDesignerModel designerModel)
        {
            if (designerModel?.UiElement == null || string.IsNullOrWhiteSpace(newName) || string.Equals(oldName, newName, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var canvas = VisualTreeHelper.GetParent(designerModel.UiElement) as Panel;
            bool exists = canvas != null && canvas.Children.OfType<FrameworkElement>().Any(e => e != designerModel.UiElement &&
                string.Equals(e.Tag as string ?? e.Name, newName, StringComparison.OrdinalIgnoreCase));
            if (exists)
            {
                UIHelper.Instance.ShowMessageBox($"Variable name [{newName}] is used by another control already.", MessageBoxImage.Exclamation);
            }

            return exists;
        }

        #endregion

        #region text, dates and collections

        internal static bool ContainsIgnoreCase(string text, string part) => text?.IndexOf(part, StringComparison.OrdinalIgnoreCase) > -1;

        /// <summary>Part of a line; a start or length beyond the line gives what there is.</summary>
        internal static string SubstringSafe(string text, int start, int length)
        {
            if (string.IsNullOrEmpty(text) || start >= text.Length)
            {
                return string.Empty;
            }

            start = Math.Max(0, start);
            return length <= 0 ? text.Substring(start) : text.Substring(start, Math.Min(length, text.Length - start));
        }

        /// <summary>
        /// The match's text: the one group numbered by <paramref name="groupNumber"/>, or the groups listed in
        /// <paramref name="groups"/> ("1,3"), joined; the whole match when neither is given.
        /// </summary>
        internal static string MatchGroup(Match match, string groups, int groupNumber)
        {
            if (groupNumber >= 0)
            {
                return groupNumber < match.Groups.Count ? match.Groups[groupNumber].Value : string.Empty;
            }

            if (string.IsNullOrWhiteSpace(groups))
            {
                return match.Value;
            }

            return string.Concat(groups.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(g => int.TryParse(g, out int n) && n < match.Groups.Count ? match.Groups[n].Value : string.Empty));
        }

        /// <summary>The inner text of the first CDATA section, or null.</summary>
        internal static string MatchFirstX_CData(string text)
        {
            Match match = Regex.Match(text ?? string.Empty, @"<!\[CDATA\[(.*?)\]\]>", RegexOptions.Singleline);
            return match.Success ? match.Groups[1].Value : null;
        }

        /// <summary>A date written in the given format and language; no format tries the language's usual ones.</summary>
        internal static DateTime? ParseCustomDate(string date, string language, string format)
        {
            if (string.IsNullOrWhiteSpace(date))
            {
                return null;
            }

            CultureInfo culture = string.IsNullOrWhiteSpace(language) ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(language);
            bool parsed = string.IsNullOrWhiteSpace(format)
                ? DateTime.TryParse(date.Trim(), culture, DateTimeStyles.AllowWhiteSpaces, out DateTime value)
                : DateTime.TryParseExact(date.Trim(), format, culture, DateTimeStyles.AllowWhiteSpaces, out value);
            return parsed ? value : (DateTime?)null;
        }

        internal static bool IsNullOrEmpty(this IEnumerable items) => items == null || !items.GetEnumerator().MoveNext();

        internal static bool IsEnumerableType(Type type) => type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type);

        internal static string GetDescription(this Enum value)
        {
            FieldInfo field = value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => Equals(f.GetValue(null), value) && f.GetCustomAttribute<DescriptionAttribute>() != null);
            return field?.GetCustomAttribute<DescriptionAttribute>().Description ?? value.ToString();
        }

        /// <summary>Each value of the enumeration (once, whatever its names) with its description.</summary>
        internal static Dictionary<T, string> GetEnumDescriptionsDictionary<T>() where T : Enum =>
            Enum.GetValues(typeof(T)).Cast<T>().Distinct().ToDictionary(v => v, v => v.GetDescription());

        /// <summary>Sorts the collection in place with the comparison (the collection's views follow).</summary>
        internal static void Sort<T>(ObservableCollection<T> collection, Comparison<T> comparison)
        {
            List<T> sorted = collection.ToList();
            sorted.Sort(comparison);
            for (int i = 0; i < sorted.Count; i++)
            {
                collection.Move(collection.IndexOf(sorted[i]), i);
            }
        }

        #endregion

        #region QuestionsBlock (form designer) XML

        /// <summary>The whole &lt;QuestionsBlock&gt; element that starts at the offset, or null.</summary>
        internal static string GetQuestionsBlockString(string text, int offset, out int extractedOffset)
        {
            extractedOffset = -1;
            const string start = "<QuestionsBlock", end = "</QuestionsBlock>";
            if (text == null || offset < 0 || offset >= text.Length || string.Compare(text, offset, start, 0, start.Length, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return null;
            }

            int endIndex = GetEndIndexOfNextQuestionBlock(text.Substring(offset));
            if (endIndex < 0)
            {
                int selfClosed = text.IndexOf("/>", offset, StringComparison.Ordinal);
                int firstClose = text.IndexOf('>', offset);
                if (selfClosed < 0 || selfClosed + 1 != firstClose)
                {
                    return null;
                }

                endIndex = selfClosed + 2 - offset;
            }

            extractedOffset = offset;
            return text.Substring(offset, endIndex);
        }

        /// <summary>The index just after the first complete &lt;/QuestionsBlock&gt; (nested blocks counted), or -1.</summary>
        internal static int GetEndIndexOfNextQuestionBlock(string text)
        {
            int depth = 0;
            foreach (Match tag in Regex.Matches(text ?? string.Empty, @"<(/?)QuestionsBlock\b[^>]*?(/?)>", RegexOptions.IgnoreCase))
            {
                if (tag.Groups[2].Value == "/")
                {
                    if (depth == 0) return tag.Index + tag.Length;
                    continue;
                }

                depth += tag.Groups[1].Value == "/" ? -1 : 1;
                if (depth == 0)
                {
                    return tag.Index + tag.Length;
                }
            }

            return -1;
        }

        /// <summary>The index where the last &lt;QuestionsBlock&gt; of the text starts, or -1.</summary>
        internal static int GetStartIndexOfLastQuestionBlock(string text)
        {
            int depth = 0;
            var tags = Regex.Matches(text ?? string.Empty, @"<(/?)QuestionsBlock\b[^>]*?(/?)>", RegexOptions.IgnoreCase).Cast<Match>().Reverse();
            foreach (Match tag in tags)
            {
                if (tag.Groups[2].Value == "/") continue;
                depth += tag.Groups[1].Value == "/" ? 1 : -1;
                if (depth == 0)
                {
                    return tag.Index;
                }
            }

            return -1;
        }

        /// <summary>A block made in the designer (Designer="True" or CustomView="True").</summary>
        internal static bool IsQuestionsBlockDesigner(XElement questionsBlock) =>
            questionsBlock.AttributeToBool("Designer") || questionsBlock.AttributeToBool("CustomView");

        /// <summary>
        /// Checks a block before it is saved: each question variable must have a unique name. A fault is shown
        /// and makes the result true (do not save).
        /// </summary>
        internal static bool CheckQuestionsBlockElements(XElement questionsBlock)
        {
            var duplicates = questionsBlock.Descendants().Select(e => e.AttributeValueIc("VarName")).Where(n => !string.IsNullOrWhiteSpace(n))
                .GroupBy(n => n, StringComparer.OrdinalIgnoreCase).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
            if (duplicates.Count == 0)
            {
                return false;
            }

            UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons - QuestionsBlock",
                new List<string> { "Each variable name of a QuestionsBlock must be unique:", string.Join(", ", duplicates) }, MessageBoxImage.Exclamation);
            return true;
        }

        /// <summary>The control's XML with its position on the designer canvas (X, Y) set.</summary>
        internal static XElement InsertCoordinates(Point position, string controlXmlText, int yOffset, int heightOffset)
        {
            if (string.IsNullOrWhiteSpace(controlXmlText))
            {
                return null;
            }

            XElement controlXml = XElement.Parse(controlXmlText);

            controlXml.SetAttributeValue("X", (int)position.X);
            controlXml.SetAttributeValue("Y", Math.Max(0, (int)position.Y - yOffset + heightOffset));
            return controlXml;
        }

        #endregion

        #region terminal

        /// <summary>
        /// Sends a host command through the connection (the current terminal's when none is given), shows the
        /// reply in the terminal (cleared first when asked) and returns its lines; refreshes the booking file when asked.
        /// </summary>
        internal static ReadOnlyCollection<string> RunCommand(string command, SessionedCommunicationFactory connection = null, bool clearScreen = true, bool refreshBookingFile = false)
        {
            var te = UIHelper.Instance.CurrentTEControl;
            connection = connection ?? te.Connection.CommunicationFactory;
            ReadOnlyCollection<string> lines = connection.SendTerminalCommand(command);
            lines.ToList().ShowHostResponseLinesInTEControl(te, clearScreen);
            te.AddToCommandHistory(command, true);
            if (refreshBookingFile)
            {
                Fenvato.Smartpoint.Helpers.PNR.PnrHelper.Instance.RetrieveCurrentBookingFile(te.Connection);
            }

            return lines;
        }

        /// <summary>The host shows its terminals as flexible windows (its window has the left toolbar).</summary>
        internal static bool IsSmartPointFlexStyle() =>
            UIHelper.Instance.CurrentSmartTerminalWindow?.GetType().GetProperty("LeftToolbar") != null;

        /// <summary>Opens one more terminal window in the flexible view; false when the view is full.</summary>
        internal static bool AddNewFlexTerminalWindow() => UIHelper.Instance.AddWindowToMultiWindowControl(SmartTileViewItemType.SmartTerminal, -1);

        #endregion

        #region windows and WPF

        /// <summary>A share of the current screen's working area, in device-independent units.</summary>
        internal static Size GetCurrentScreenSizeWithCurrentDpiScale(double ratio)
        {
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);
            double scale = 1.0;
            using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                scale = graphics.DpiX / 96.0;
            }

            return new Size(screen.WorkingArea.Width / scale * ratio, screen.WorkingArea.Height / scale * ratio);
        }

        internal static double PointsToPixels(string points) => double.TryParse(points, NumberStyles.Any, CultureInfo.InvariantCulture, out double value) ? PointsToPixels(value) : 12;

        internal static double PointsToPixels(double points) => points * 96.0 / 72.0;

        internal static double PixelsToPoints(double pixels) => pixels * 72.0 / 96.0;

        internal static Brush ConvertStringToBrush(string color) => new SolidColorBrush(color.ConvertStringToColor());

        internal static Color ConvertStringToColor(this string color)
        {
            try
            {
                return (Color)ColorConverter.ConvertFromString(string.IsNullOrWhiteSpace(color) ? "Black" : color.Trim());
            }
            catch (FormatException)
            {
                return Colors.Black;
            }
        }

        /// <summary>Shows the content in a host dialog window; modal unless told otherwise.</summary>
        internal static bool? ShowSmartPointWindow(object content, string title, bool resizable = true, Size size = default, bool showDialog = true,
            Window owner = null, WindowStartupLocation startupLocation = WindowStartupLocation.CenterOwner)
        {
            var window = UIHelper.Instance.CreateNewSmartDialogWindow("SbWin" + new string((title ?? string.Empty).Where(char.IsLetterOrDigit).ToArray()));
            window.Title = title;
            window.Content = content;
            window.ResizeMode = resizable ? ResizeMode.CanResize : ResizeMode.NoResize;
            window.WindowStartupLocation = owner == null && startupLocation == WindowStartupLocation.CenterOwner ? WindowStartupLocation.CenterScreen : startupLocation;
            if (owner != null)
            {
                window.Owner = owner;
            }

            if (size.Width > 0 && size.Height > 0)
            {
                window.Width = size.Width;
                window.Height = size.Height;
            }
            else
            {
                window.SizeToContent = SizeToContent.WidthAndHeight;
            }

            if (showDialog)
            {
                return window.ShowDialog();
            }

            window.Show();
            return null;
        }

        /// <summary>Opens the form designer, with the QuestionsBlock found at the offset of the editor's text when one is given.</summary>
        internal static void RunGuiDesigner(Window owner, string questionsBlock = null, int offset = -1, int length = 0)
        {
            var designer = new GuiDesignerView { InsertStartIndex = offset, InsertLength = length };
            if (!string.IsNullOrEmpty(questionsBlock))
            {
                designer.LoadConfiguration(XElement.Parse(questionsBlock));
            }

            ShowSmartPointWindow(designer, "Smart Buttons - form designer", true, GetCurrentScreenSizeWithCurrentDpiScale(0.85), true, owner);
        }

        /// <summary>Asks whether to close without saving.</summary>
        internal static bool ShowCancelWindowWarning() =>
            UIHelper.Instance.ShowMessageBox("Do you want to close without saving your changes?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;

        /// <summary>Every logical descendant of the type.</summary>
        internal static List<T> GetLogicalChildCollection<T>(object parent) where T : DependencyObject
        {
            var found = new List<T>();
            if (parent is DependencyObject element)
            {
                foreach (object child in LogicalTreeHelper.GetChildren(element))
                {
                    if (child is T match) found.Add(match);
                    found.AddRange(GetLogicalChildCollection<T>(child));
                }
            }

            return found;
        }

        /// <summary>Puts the element on the canvas at the place of its tab order (TabIndex) among the others.</summary>
        internal static void AddToCanvasWithOrdinal(this Canvas canvas, UIElement element)
        {
            int tabIndex = element is Control control ? control.TabIndex : int.MaxValue;
            int index = canvas.Children.OfType<UIElement>().TakeWhile(c => !(c is Control other) || other.TabIndex <= tabIndex).Count();
            canvas.Children.Insert(Math.Min(index, canvas.Children.Count), element);
        }

        /// <summary>The check list's items from its "key**value" list, marked as the options say.</summary>
        internal static IEnumerable<CheckListBoxVm> ConstructListBoxVm(CheckListB checkListB, string items, bool isRadio, bool isMandatory, bool singleSelect,
            bool selectAll, string preselectedItems, string returnAttribute, string displayAttribute)
        {
            var control = checkListB ?? new CheckListB();
            ReadXmlUIElements.SetItemSourceForCheckLb(items ?? string.Empty, isRadio, isMandatory, singleSelect, returnAttribute, displayAttribute, selectAll, control, preselectedItems);
            return control.ItemsSource as IEnumerable<CheckListBoxVm> ?? Enumerable.Empty<CheckListBoxVm>();
        }

        /// <summary>An image from a file of this device, a web address or the host's pictures.</summary>
        internal static ImageSource LoadImage(string sourceType, string source, EventHandler downloadCompleted)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                return null;
            }

            if (string.Equals(sourceType, "Smartpoint", StringComparison.OrdinalIgnoreCase))
            {
                return LoadSmartpointResources().FirstOrDefault(i => string.Equals(i.ImageName, source, StringComparison.OrdinalIgnoreCase) || i.ImagePath == source)?.ImageSource;
            }

            var image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(source, UriKind.RelativeOrAbsolute);
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            if (downloadCompleted != null && image.IsDownloading)
            {
                image.DownloadCompleted += downloadCompleted;
            }

            return image;
        }

        internal static ImageSource LoadDefaultImage() =>
            new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Images/SpImages/Warning.png"));

        /// <summary>The host's pictures (its skin library's images), when the host has loaded it.</summary>
        internal static List<SmartpointImage> LoadSmartpointResources()
        {
            var images = new List<SmartpointImage>();
            Assembly skin = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Fenvato.Smartpoint.Skin.Default");
            if (skin == null)
            {
                return images;
            }

            foreach (string resource in skin.GetManifestResourceNames().Where(r => r.EndsWith(".g.resources")))
            {
                using (var reader = new System.Resources.ResourceReader(skin.GetManifestResourceStream(resource)))
                {
                    foreach (DictionaryEntry entry in reader)
                    {
                        string path = entry.Key as string;
                        if (path != null && path.EndsWith(".png"))
                        {
                            string uri = "pack://application:,,,/Fenvato.Smartpoint.Skin.Default;component/" + path;
                            images.Add(new SmartpointImage { ImageName = Path.GetFileNameWithoutExtension(path), ImagePath = uri, ImageSource = BitmapFrame.Create(new Uri(uri)) });
                        }
                    }
                }
            }

            return images;
        }

        #endregion

        #region Excel

        /// <summary>One &lt;ExcelInfo&gt; (or a ReadFromExcel element written the short way): what to read and into which variable.</summary>
        internal static ExcelInfo ReadExcelData(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            string Read(string name) => element.AttributeValueIc(name) ?? element.ElementIC(name)?.Value;
            Enum.TryParse(Read("ReadBy"), true, out ReadExcelBy readBy);
            return new ExcelInfo
            {
                VarName = Read("VarName"),
                SheetName = Read("SheetName"),
                ReadBy = readBy,
                FromColumn = Read("FromColumn"),
                FromColumnKey = Read("FromColumnKey"),
                ToColumn = Read("ToColumn"),
                FromRow = Read("FromRow"),
                FromRowKey = Read("FromRowKey"),
                ToRow = Read("ToRow"),
                Cell = Read("Cell"),
                CellKey = Read("CellKey"),
                SkipEmptyCells = element.AttributeToBool("SkipEmptyCells")
            };
        }

        #endregion
    }
}
