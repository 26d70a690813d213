/*
 * Drives the Extras panel for chargeable extras on a booking. LoadMask sends the ZFCE1 terminal
 * command and keeps the returned screen lines in Mask. It reads rates, currency and the per-item
 * price from those lines, then hides the controls for extras the screen does not list. A second
 * ZFCE1/HB screen goes into BagsMask when the first screen shows only that marker instead of a bag
 * price. Later, IsValidInputData checks the typed counts and ShowError lists any failures.
 * SendFilledMask then writes the counts into the stored lines and sends both screens back.
 * CommuncationFactory must be set before LoadMask or SendFilledMask runs.
 */
namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using Fenvato.SharedServicesHelper;
    using Fenvato.Smartpoint.Helpers;
    using Fenvato.Smartpoint.Helpers.Core;
    using Fenvato.Smartpoint.Helpers.UI;
    using Fenvato.TravelData.Factory;
    
    /// <summary>
    /// Interaction logic for Extras.xaml
    /// </summary>
    public partial class Extras : UserControl
    {
        /// <summary>
        /// Messages gathered by IsValidInputData and rendered by ShowError; the list is reset on
        /// each validation, so it only ever holds the failures from the latest check.
        /// </summary>
        private List<string> errorMessages;

        public Extras()
        {
            // The named XAML controls used throughout (check boxes, text boxes, labels, panels)
            // exist only after InitializeComponent, so it must run before anything touches them.
            this.InitializeComponent();
            this.errorMessages = new List<string>();
            // Bindings in the XAML resolve against this control's own public properties because
            // the control is its own data context.
            this.DataContext = this;
        }

        /// <summary>
        /// Gets or sets the Bags mask.
        /// </summary>
        /// <value>
        /// The bags mask.
        /// </value>
        public List<string> BagsMask { get; set; } = null;

        /// <summary>
        /// Gets or sets the comuncation factory.
        /// </summary>
        /// <value>
        /// The comuncation factory.
        /// </value>
        public CommunicationFactory CommuncationFactory { get; set; } = null;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is into smartpoint.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is into smartpoint; otherwise, <c>false</c>.
        /// </value>
        public bool IsIntoSmartpoint { get; set; } = false;

        /// <summary>
        /// Gets or sets the mask.
        /// </summary>
        /// <value>
        /// The mask.
        /// </value>
        public List<string> Mask { get; set; } = null;

        /// <summary>
        /// Determines whether [is valid input data].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is valid input data]; otherwise, <c>false</c>.
        /// </returns>
        internal bool IsValidInputData()
        {
            // Starts each validation from a clean state: old messages are dropped and the error
            // panel is emptied and hidden, so a successful pass leaves no stale errors on screen.
            this.errorMessages.Clear();
            this.ErrorPanel.Children.Clear();
            this.ErrorPanel.Visibility = Visibility.Collapsed;

            // The template takes the field label as its only argument, so each failing field
            // yields one message such as the template filled with the skis label.
            string errMsgTemplate = Properties.Resources.EXTRAS_NUMBER_ERROR_MSG_TEMPLATE;
            bool result = true;
            // Every field is checked even after a failure, so the user sees all invalid counts at
            // once rather than one per attempt; an empty box counts as valid.
            if (!this.IsNumericInputText(this.BagsNumber))
            {
                string label = Properties.Resources.TOTAL_BAGS_LABEL;
                this.errorMessages.Add(string.Format(errMsgTemplate, label));
                result = false;
            }

            if (!this.IsNumericInputText(this.SkisNumber))
            {
                string label = Properties.Resources.SKIS_CHECKBOX;
                this.errorMessages.Add(string.Format(errMsgTemplate, label));
                result = false;
            }

            if (!this.IsNumericInputText(this.BicycleNumber))
            {
                string label = Properties.Resources.BICYCLE_CHECKBOX;
                this.errorMessages.Add(string.Format(errMsgTemplate, label));
                result = false;
            }

            if (!this.IsNumericInputText(this.GolfClubNumber))
            {
                string label = Properties.Resources.GOLF_CLUB_CHECKBOX;
                this.errorMessages.Add(string.Format(errMsgTemplate, label));
                result = false;
            }

            if (!this.IsNumericInputText(this.SurfBoardNumber))
            {
                string label = Properties.Resources.SURFBOARD_CHECKBOX;
                this.errorMessages.Add(string.Format(errMsgTemplate, label));
                result = false;
            }

            if (!this.IsNumericInputText(this.WindSurfNumber))
            {
                string label = Properties.Resources.WIND_SURF_CHECKBOX;
                this.errorMessages.Add(string.Format(errMsgTemplate, label));
                result = false;
            }

            if (!this.IsNumericInputText(this.HangGliderNumber))
            {
                string label = Properties.Resources.HANG_GLIDER_CHECKBOX;
                this.errorMessages.Add(string.Format(errMsgTemplate, label));
                result = false;
            }

            if (!this.IsNumericInputText(this.ParaglidingNumber))
            {
                string label = Properties.Resources.PARAGLIDING_CHECKBOX;
                this.errorMessages.Add(string.Format(errMsgTemplate, label));
                result = false;
            }

            if (!this.IsNumericInputText(this.SportGunNumber))
            {
                string label = Properties.Resources.SPORT_GUN_CHECKBOX;
                this.errorMessages.Add(string.Format(errMsgTemplate, label));
                result = false;
            }

            if (!this.IsNumericInputText(this.DiveEquipmentNumber))
            {
                string label = Properties.Resources.DIVE_EQUIPMENT_CHECKBOX;
                this.errorMessages.Add(string.Format(errMsgTemplate, label));
                result = false;
            }

            if (!this.IsNumericInputText(this.SportWheelChairNumber))
            {
                string label = Properties.Resources.SPORT_WHEELCHAIR_CHECKBOX;
                this.errorMessages.Add(string.Format(errMsgTemplate, label));
                result = false;
            }

            if (!this.IsNumericInputText(this.WheelChairNumber))
            {
                string label = Properties.Resources.WHEELCHAIR_CHECKBOX;
                this.errorMessages.Add(string.Format(errMsgTemplate, label));
                result = false;
            }

            // Only reports the outcome; the caller must call ShowError to display the collected
            // messages.
            return result;
        }

        /// <summary>
        /// Loads the mask.
        /// </summary>
        /// <returns></returns>
        internal ExtrasFoundEnum LoadMask()
        {
            // Stays Extras unless IsNoExtraPressent finds one of the two recognised LCCERR lines.
            ExtrasFoundEnum extrasFound = ExtrasFoundEnum.Extras;
            int remainingCheckboxCount = 0;
            string command = "ZFCE1";
            // The response lines are kept in Mask for the life of the control; FillMasks later
            // edits these same lines in place and CommonSend sends them back.
            this.Mask = this.CommuncationFactory.SendTerminalCommand(command).ToList();

            // On a "chargeable extras not available" or "names missing" error the method returns
            // before any control is configured, so the panel keeps its XAML defaults and the
            // caller decides what to show from the returned value.
            if (this.IsNoExtraPressent(this.Mask, out extrasFound))
            {
                return extrasFound;
            }

            // speedboarding
            string perSpeedRate = this.GetSpeedBoardingRate(this.Mask);
            // A null or empty rate means no line starting with SPEED yielded a price, so every
            // speed-boarding control is hidden and the check box disabled.
            if (!string.IsNullOrEmpty(perSpeedRate))
            {
                this.SpeedBoardingRate.Content = perSpeedRate;
            }
            else
            {
                this.AddSpeedBoarding.IsEnabled = false;
                this.SpeedBoardingRate.Visibility = Visibility.Collapsed;
                this.SpeedBoardingRateLabel.Visibility = Visibility.Collapsed;
                this.AddSpeedBoarding.Visibility = Visibility.Collapsed;
            }

            // May send a second terminal command and fill BagsMask, which changes which bag
            // controls FillMasks reads from later.
            this.LoadBagsAndExtraWeight();

            // Both values come from scanning Mask; if either is missing it becomes an empty string
            // and the disclaimer is still formatted with the blank.
            string currency = this.GetCurrencyCode();
            string amount = this.GetExtrasAmount();

            string priceText = string.Format(Properties.Resources.PRICE_PER_ITEM_WARNING_LABEL_TEMPLATE, currency, amount);
            this.ExtrasDisclaimerLabel.Text = priceText;

            // Each call hides the controls of an extra whose code (for example "SKIS" or "GOLF
            // EQ") appears on no line of the mask, and returns true when the extra is present; the
            // count of present extras decides whether the price disclaimer stays visible.
            if (this.PerformLoadExtra(this.Mask, "SKIS", this.AddSkis, this.SkisNumber, this.SkisNumberLabel)) { remainingCheckboxCount++; }
            if (this.PerformLoadExtra(this.Mask, "BICYCLE", this.AddBicycle, this.BicycleNumber, this.BicycleNumberLabel)) { remainingCheckboxCount++; }
            if (this.PerformLoadExtra(this.Mask, "GOLF EQ", this.AddGolf, this.GolfClubNumber, this.GolfClubNumberLabel)) { remainingCheckboxCount++; }
            if (this.PerformLoadExtra(this.Mask, "SURFBRD", this.AddSurf, this.SurfBoardNumber, this.SurfBoardNumberLabel)) { remainingCheckboxCount++; }
            if (this.PerformLoadExtra(this.Mask, "WINDSRF", this.AddWindSurf, this.WindSurfNumber, this.WindSurfNumberLabel)) { remainingCheckboxCount++; }
            if (this.PerformLoadExtra(this.Mask, "HNGLIDR", this.AddHangGlider, this.HangGliderNumber, this.HangGliderNumberLabel)) { remainingCheckboxCount++; }
            if (this.PerformLoadExtra(this.Mask, "PRGLIDR", this.AddParagliding, this.ParaglidingNumber, this.ParaglidingNumberLabel)) { remainingCheckboxCount++; }
            if (this.PerformLoadExtra(this.Mask, "SPT GUN", this.AddSportGun, this.SportGunNumber, this.SportGunNumberLabel)) { remainingCheckboxCount++; }
            if (this.PerformLoadExtra(this.Mask, "DIVE EQ", this.AddDiveEquipment, this.DiveEquipmentNumber, this.DiveEquipmentNumberLabel)) { remainingCheckboxCount++; }
            if (this.PerformLoadExtra(this.Mask, "SPTWCHR", this.AddSportWheelchair, this.SportWheelChairNumber, this.SportWheelChairNumberLabel)) { remainingCheckboxCount++; }

            // Check If there are no Extra line
            if (remainingCheckboxCount == 0)
            {
                // With none of the ten chargeable extras present, the per-item price disclaimer
                // has nothing to refer to, so it is hidden.
                this.ExtrasDisclaimerLabel.Visibility = Visibility.Collapsed;
            }

            // wheelchair
            if (!this.PerformLoadExtra(this.Mask, "WHEELCHAIR", this.AddWheelchair, this.WheelChairNumber, this.WheelChairNumberLabel))
            {
                // Wheelchair is handled apart from the chargeable count; its absence hides only
                // the free-extras disclaimer.
                this.FreeExtrasDisclaimerLabel.Visibility = Visibility.Collapsed;
            }

            return extrasFound;
        }

        /// <summary>
        /// Sends the filled mask.
        /// </summary>
        /// <returns></returns>
        internal bool SendFilledMask()
        {
            // Must run first: it writes the user's counts into Mask and BagsMask in place, and the
            // two sends below transmit those edited lines.
            this.FillMasks();

            // The bag screen is sent before the main screen; when BagsMask is null CommonSend
            // sends nothing and returns true.
            bool resultBagsMask = this.CommonSend(this.BagsMask);

            bool resultMask = this.CommonSend(this.Mask);
            
            // The non-short-circuit & keeps both sends unconditional, so the main mask is still
            // sent even when the bag screen reported an error; the result is true only if both
            // succeeded.
            return resultBagsMask & resultMask;
        }

        /// <summary>
        /// Shows the error.
        /// </summary>
        internal void ShowError()
        {
            // Rebuilds the panel from errorMessages, so it must follow IsValidInputData; with an
            // empty list the panel becomes visible but holds nothing.
            this.ErrorPanel.Children.Clear();
            this.ErrorPanel.Visibility = Visibility.Visible;

            this.errorMessages.ForEach(
                (string err) =>
                {
                    this.ErrorPanel.Children.Add(
                        new TextBlock()
                        {
                            Text = err + "\n",
                            Foreground = Brushes.Red,
                            Margin = new Thickness(3, 0, 3, 0),
                        });
                });
        }

        /// <summary>
        /// Checks the mask response.
        /// </summary>
        /// <param name="terminalResponse">The terminal response.</param>
        /// <returns></returns>
        private bool CheckMaskResponse(ReadOnlyCollection<string> terminalResponse)
        {
            // A response counts as accepted when no line contains "LCCERR"; any such line anywhere
            // makes the result false.
            return !terminalResponse.Where((string line) => line.Contains("LCCERR")).Any();
        }
        
       // 1234567890123456 123456789012345678901234567890123456789012345678901234567890
       // _____________1234567890·12345     VO 1234    1234567AM23Jan13JFK5R1 AA 61520
       // VO 3694    X. XXXXXDCXXXX JFK BW4O 1614M 23JAN 1108P  23JAN⊡=====.
       // VO 3694  X ·  XXXXXDCXXXX  JFK BW4O 1614M 23JAN 1108P  23JAN ZRH 80KG=====.
       // ABCDEFGHIJ  ·  K L M N O  9876543210123456789012345678901234567890123456789012
       // 9876543210123456789012345678901234567890123456789012345678901234567890
       // VO 3694    X. XXXXXDCXXXX JFK BW4O 1614M 23JAN 1108P  23JAN⊡=====.
        
        /// <summary>
        /// Fills the masks.
        /// </summary>
        private void FillMasks()
        {
            // Speed
            if (this.AddSpeedBoarding.IsChecked.Value)
            {
                // Turns the first "·N" flag on the third line into "·Y"; the code relies on the
                // speed-boarding flag being at that fixed line of the ZFCE1 screen.
                this.Mask[2] = this.Mask[2].Replace("·N", "·Y");
            }

            // Only the success of uint.TryParse matters; the parsed value is discarded and the raw
            // text is what gets written into the mask.
            uint numericValue = 0;
            // A populated BagsMask means the separate ZFCE1/HB screen was loaded, so hold bags and
            // excess weight come from their own check boxes; otherwise the single total-bags field
            // is written into the main mask.
            if (this.BagsMask != null && this.BagsMask.Count > 0)
            {
                // hold bags and extra weight
                
                // hold bags
                if (this.HoldBagsCheckBox.IsChecked.Value &&
                    !string.IsNullOrEmpty(this.HoldBagsNumber.Text) &&
                    uint.TryParse(this.HoldBagsNumber.Text, out numericValue))
                {
                    // Overwrites the one character after the first "·" with the typed text:
                    // "20.00EUR·0" with "2" becomes "20.00EUR·2", while "12" replaces one
                    // character with two, so the line grows by one.
                    int charIndex = this.BagsMask[3].IndexOf("·") + 1;
                    this.BagsMask[3] = this.BagsMask[3].Remove(charIndex, 1).Insert(charIndex, this.HoldBagsNumber.Text);
                }

                // extra weight
                if (this.ExtraWeightCheckBox.IsChecked.Value &&
                    !string.IsNullOrEmpty(this.ExtraWeightNumber.Text) &&
                    uint.TryParse(this.ExtraWeightNumber.Text, out numericValue))
                {
                    // Same single-character overwrite as hold bags, but on the fifth line of the
                    // bag screen, the excess-weight line.
                    int charIndex = this.BagsMask[4].IndexOf("·") + 1;
                    this.BagsMask[4] = this.BagsMask[4].Remove(charIndex, 1).Insert(charIndex, this.ExtraWeightNumber.Text);
                }
            }
            else if (this.AddHoldBags.IsChecked.Value &&
                     !string.IsNullOrEmpty(this.BagsNumber.Text) &&
                     uint.TryParse(this.BagsNumber.Text, out numericValue))
            {
                // Replaces every "·0" on the fourth line with "·" plus the typed count, for
                // example "·0" to "·3"; an already changed field no longer matches and is left as
                // is.
                this.Mask[3] = this.Mask[3].Replace("·0", "·" + this.BagsNumber.Text);
            }

            // Skis
            if (this.AddSkis.IsChecked.Value &&
                !string.IsNullOrEmpty(this.SkisNumber.Text) &&
                uint.TryParse(this.SkisNumber.Text, out numericValue))
            {
                int charIndex = this.Mask[6].IndexOf("·") + 1;
                this.Mask[6] = this.Mask[6].Remove(charIndex, 1).Insert(charIndex, this.SkisNumber.Text);
            }

            // Bycicle
            if (this.AddBicycle.IsChecked.Value &&
                !string.IsNullOrEmpty(this.BicycleNumber.Text) &&
                uint.TryParse(this.BicycleNumber.Text, out numericValue))
            {
                // LastIndexOf picks the second "·" on the same line, the right-hand extra; a line
                // with only one "·" would resolve both extras to the same spot.
                int charIndex = this.Mask[6].LastIndexOf("·") + 1;
                this.Mask[6] = this.Mask[6].Remove(charIndex, 1).Insert(charIndex, this.BicycleNumber.Text);
            }

            // Golf club
            if (this.AddGolf.IsChecked.Value &&
                !string.IsNullOrEmpty(this.GolfClubNumber.Text) &&
                uint.TryParse(this.GolfClubNumber.Text, out numericValue))
            {
                // Golf and surf board share the eighth line, using the first and last "·"
                // respectively.
                int charIndex = this.Mask[7].IndexOf("·") + 1;
                this.Mask[7] = this.Mask[7].Remove(charIndex, 1).Insert(charIndex, this.GolfClubNumber.Text);
            }

            // Surf board
            if (this.AddSurf.IsChecked.Value &&
                !string.IsNullOrEmpty(this.SurfBoardNumber.Text) &&
                uint.TryParse(this.SurfBoardNumber.Text, out numericValue))
            {
                int charIndex = this.Mask[7].LastIndexOf("·") + 1;
                this.Mask[7] = this.Mask[7].Remove(charIndex, 1).Insert(charIndex, this.SurfBoardNumber.Text);
            }

            // WIND SURF
            if (this.AddWindSurf.IsChecked.Value &&
                !string.IsNullOrEmpty(this.WindSurfNumber.Text) &&
                uint.TryParse(this.WindSurfNumber.Text, out numericValue))
            {
                // Wind surf and hang glider share the ninth line in the same first/last pattern.
                int charIndex = this.Mask[8].IndexOf("·") + 1;
                this.Mask[8] = this.Mask[8].Remove(charIndex, 1).Insert(charIndex, this.WindSurfNumber.Text);
            }

            // HANG GLIDER
            if (this.AddHangGlider.IsChecked.Value &&
                !string.IsNullOrEmpty(this.HangGliderNumber.Text) &&
                uint.TryParse(this.HangGliderNumber.Text, out numericValue))
            {
                int charIndex = this.Mask[8].LastIndexOf("·") + 1;
                this.Mask[8] = this.Mask[8].Remove(charIndex, 1).Insert(charIndex, this.HangGliderNumber.Text);
            }

            // PARAGLIDING
            if (this.AddParagliding.IsChecked.Value &&
                !string.IsNullOrEmpty(this.ParaglidingNumber.Text) &&
                uint.TryParse(this.ParaglidingNumber.Text, out numericValue))
            {
                // Paragliding and sport gun share the tenth line in the same first/last pattern.
                int charIndex = this.Mask[9].IndexOf("·") + 1;
                this.Mask[9] = this.Mask[9].Remove(charIndex, 1).Insert(charIndex, this.ParaglidingNumber.Text);
            }

            // SPORT GUN
            if (this.AddSportGun.IsChecked.Value &&
                !string.IsNullOrEmpty(this.SportGunNumber.Text) &&
                uint.TryParse(this.SportGunNumber.Text, out numericValue))
            {
                int charIndex = this.Mask[9].LastIndexOf("·") + 1;
                this.Mask[9] = this.Mask[9].Remove(charIndex, 1).Insert(charIndex, this.SportGunNumber.Text);
            }

            // DIVE EQUIPMENT
            if (this.AddDiveEquipment.IsChecked.Value &&
                !string.IsNullOrEmpty(this.DiveEquipmentNumber.Text) &&
                uint.TryParse(this.DiveEquipmentNumber.Text, out numericValue))
            {
                // Dive equipment and sport wheelchair share the eleventh line in the same
                // first/last pattern.
                int charIndex = this.Mask[10].IndexOf("·") + 1;
                this.Mask[10] = this.Mask[10].Remove(charIndex, 1).Insert(charIndex, this.DiveEquipmentNumber.Text);
            }

            // SPORT WHEELCHAIR
            if (this.AddSportWheelchair.IsChecked.Value &&
                !string.IsNullOrEmpty(this.SportWheelChairNumber.Text) &&
                uint.TryParse(this.SportWheelChairNumber.Text, out numericValue))
            {
                int charIndex = this.Mask[10].LastIndexOf("·") + 1;
                this.Mask[10] = this.Mask[10].Remove(charIndex, 1).Insert(charIndex, this.SportWheelChairNumber.Text);
            }

            // WHEELCHAIR
            if (this.AddWheelchair.IsChecked.Value &&
                !string.IsNullOrEmpty(this.WheelChairNumber.Text) &&
                uint.TryParse(this.WheelChairNumber.Text, out numericValue))
            {
                // Wheelchair is written at the last "·" of the thirteenth line; like every indexed
                // write here, a response with fewer lines throws ArgumentOutOfRangeException.
                int charIndex = this.Mask[12].LastIndexOf("·") + 1;
                this.Mask[12] = this.Mask[12].Remove(charIndex, 1).Insert(charIndex, this.WheelChairNumber.Text);
            }
        }

        /// <summary>
        /// Formats the entry.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <returns></returns>
        private string FormatEntry(string entry)
        {
            // Turns the multi-line text built by CommonSend into the single string sent as one
            // terminal entry.
            string result = string.Empty;
            string[] separator = { Environment.NewLine };
            // Splits on the platform newline and drops empty pieces, so the trailing newline
            // CommonSend appends does not create an extra line.
            string[] list = entry.Split(separator, StringSplitOptions.RemoveEmptyEntries);

            // With two or more lines they are concatenated without separators, the first padded to
            // 63 characters and the rest to 64; "AB" then "CD" becomes "AB" plus 61 spaces
            // followed by "CD" plus 62 spaces. Longer lines are kept whole, unpadded.
            if (list.Length > 1)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    if (i == 0)
                    {
                        if (list[i].Length < 63)
                        {
                            result += list[i].PadRight(63, ' ');
                        }
                        else
                        {
                            result += list[i];
                        }
                    }
                    else
                    {
                        if (list[i].Length < 64)
                        {
                            result += list[i].PadRight(64, ' ');
                        }
                        else
                        {
                            result += list[i];
                        }
                    }
                }
            }
            else
            {
                // A single line, or text with no newline, passes through unpadded and keeps any
                // trailing newline.
                result = entry;
            }

            // Every occurrence of the tab-stop character is turned into ";" in both branches,
            // after padding has been done.
            result = result.Replace(CoreHelper.Instance.TabStopCharacter, ";");

            return result;
        }

        /// <summary>
        /// Gets the currency code.
        /// </summary>
        /// <returns></returns>
        private string GetCurrencyCode()
        {
            // Returns the three letters that follow "CURRENCY" and any spaces, such as "EUR" from
            // "CURRENCY EUR"; every line is scanned, so the last matching line wins, and the
            // result is empty when none matches.
            string result = string.Empty;
            Regex regex = new Regex(@"(.)*(CURRENCY)(\s)*([a-zA-Z]{3})");
            foreach (string line in this.Mask)
            {
                if (line.Contains("CURRENCY"))
                {
                    Match m = regex.Match(line);
                    if (m.Success)
                    {
                        result = m.Groups[4].Value;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the extras amount.
        /// </summary>
        /// <returns></returns>
        private string GetExtrasAmount()
        {
            string result = string.Empty;
            // Needs a price of the form digits, dot, two digits right after "@" and optional
            // spaces, for example "@ 12.50" gives "12.50"; a line like "@ ZFCE1/HB" contains "@"
            // but does not match, and the last matching line wins.
            Regex regex = new Regex(@"(.)*(@)(\s)*([0-9]+\.[0-9]{2})");
            foreach (string line in this.Mask)
            {
                if (line.Contains("@"))
                {
                    Match m = regex.Match(line);
                    if (m.Success)
                    {
                        result = m.Groups[4].Value;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the bags rate.
        /// </summary>
        /// <param name="mask">The mask.</param>
        /// <returns></returns>
        private string GetPerBagRate(List<string> mask)
        {
            // Returns null when no line containing "BAGS" (any case) yields a marker or a price;
            // LoadBagsAndExtraWeight then hides the hold-bags option.
            string result = null;
            Regex regex = new Regex("[0-9]+.[0-9]{2}");

            foreach (string line in mask.Where((string l) => l.IndexOf("BAGS", StringComparison.OrdinalIgnoreCase) != -1))
            {
                // Here When the exchange is too old then there will not be a price. only words
                // after ZFCE1 we need to add
                // VO429M Y           HOLD BAGS(WT LIMIT/BAG: 23KG/20KG)   ZFCE1/HB

                if (line.IndexOf("ZFCE1/HB", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    // The marker string is returned as a sentinel that LoadBagsAndExtraWeight
                    // compares against; on each line it is checked before the price, so a line
                    // holding both yields the marker.
                    result = "ZFCE1/HB";
                    break;
                }

                if (regex.Match(line).Success)
                {
                    // The unescaped dot in the pattern matches any character, so "20,00" would
                    // match as well as "20.00"; the first matching line ends the search.
                    result = regex.Match(line).Captures[0].Value;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the speed boarding rate.
        /// </summary>
        /// <param name="mask">The mask.</param>
        /// <returns></returns>
        private string GetSpeedBoardingRate(List<string> mask)
        {
            // Stays null when there is no usable rate, which LoadMask treats as "hide speed
            // boarding".
            string result = null;

            try
            {
                // First throws when no line starts with "SPEED" (any case); that exception is the
                // normal no-rate path and is caught below.
                string line = mask.First((string l) => l.StartsWith("SPEED", StringComparison.OrdinalIgnoreCase));
                if (!string.IsNullOrEmpty(line))
                {
                    // If the line has no price, Captures is empty and indexing it throws, which is
                    // also handled by the catch and leaves the result null.
                    result = Regex.Match(line, "[0-9]+.[0-9]{2}").Captures[0].Value;
                }
            }
            catch (Exception)
            {
                // Logs the full screen, line by line, so the missing speed-boarding line can be
                // diagnosed; the result stays null.
                Tracing.LogVerbose("No speed boarding line returned. This is the screen");
                mask.ForEach(Tracing.LogVerbose);
            }

            return result;
        }

        /// <summary>
        /// Determines whether [is extra pressent] [the specified mask].
        /// </summary>
        /// <param name="extra">The extra.</param>
        /// <param name="mask">The mask.</param>
        /// <returns>
        ///   <c>true</c> if [is extra pressent] [the specified mask]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsExtraPressent(string extra, List<string> mask)
        {
            // Case-insensitive substring search that stops at the first line containing the code;
            // an empty mask returns false.
            bool result = false;
            foreach (string line in mask)
            {
                result = line.IndexOf(extra, StringComparison.OrdinalIgnoreCase) != -1;
                if (result)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether [is no extra pressent] [the specified mask].
        /// </summary>
        /// <param name="mask">The mask.</param>
        /// <param name="extrasFound">The extras found.</param>
        /// <returns>
        ///   <c>true</c> if [is no extra pressent] [the specified mask]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsNoExtraPressent(List<string> mask, out ExtrasFoundEnum extrasFound)
        {
            // When neither error line is present the method returns false and leaves extrasFound
            // as Extras.
            bool result = false;
            extrasFound = ExtrasFoundEnum.Extras;

            // The loop ends at the first recognised error; both searches are case-sensitive
            // ordinal matches, and the NoExtras text is tested before the names-missing text on
            // each line.
            for (int i = 0; !result && i < mask.Count; i++)
            {
                string line = mask[i];
                if (line.IndexOf("LCCERR100-CHARGEABLE EXTRAS NOT AVAILABLE", StringComparison.Ordinal) != -1)
                {
                    result = true;
                    extrasFound = ExtrasFoundEnum.NoExtras;
                }
                else if (line.IndexOf("LCCERR41-NAMES MISSING", StringComparison.Ordinal) != -1)
                {
                    result = true;
                    extrasFound = ExtrasFoundEnum.ErrorNamesNeeded;
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether [is numeric input text] [the specified text box].
        /// </summary>
        /// <param name="textBox">The text box.</param>
        /// <returns>
        /// <c>true</c> if [is numeric input text] [the specified text box]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsNumericInputText(TextBox textBox)
        {
            // Empty or null text is valid; otherwise the text must parse as an int, which accepts
            // a leading sign, so "-1" counts as numeric here.
            int numericValue;
            return string.IsNullOrEmpty(textBox.Text) ||
                (!string.IsNullOrEmpty(textBox.Text) && int.TryParse(textBox.Text, out numericValue));
        }

        /// <summary>
        /// Loads the bags and extra weight.
        /// </summary>
        private void LoadBagsAndExtraWeight()
        {
            // The result is either a price string, the "ZFCE1/HB" marker, or null/empty, and each
            // leads to a different set of visible controls.
            string perBagRate = this.GetPerBagRate(this.Mask);
            if (!string.IsNullOrEmpty(perBagRate))
            {
                // The marker means the first screen gave no bag price, so the prices must be read
                // from the separate ZFCE1/HB screen.
                if (perBagRate.Equals("ZFCE1/HB"))
                {
                    // This means that the pricess are not displayed here. Only currency, So we need to send another message
                    // and get the prices from that screen
                    string anotherZFCE1Command = perBagRate;
                    // The second screen is kept in BagsMask; its presence later makes FillMasks
                    // and SendFilledMask handle hold bags and excess weight separately.
                    this.BagsMask = this.CommuncationFactory.SendTerminalCommand(anotherZFCE1Command).ToList();

                    // 0123456789012345678901234567890123456789012345678901234567890
                    //  3 KL 641 Q 16APR15 7 AMSBRE HK1  1010 1130   320*          E
                    // @ ZFCE1/HB                //// this needs to be clicked.
                    //  #ZFCE1
                    // XXLCC FARE                0.00EUR

                    // VO429M         Y HOLD BAGS(WT LIMIT/BAG: 23KG/20KG)      20.00EUR·0
                    // VO027M         Y  1ST BAG                                19.00EUR·0
                    // VO431M         Y EXCESS WT-10KG                          20.00EUR·0
                    //1234567890123456789012345678901234567890123456789012345678901234567890
                    //|1       2         3         4         5         6         7
                    //  3 KL 641 Q 16APR15 7 AMSBRE  HK1   1010       1     320*          E
                    // @ ZFCE1/HB                                       //// need to be clicked}{enter}
                    //  #ZFCE1
                    //  KL-GM/ZFA NORMAL             CURRENCY EUR       MULTIPLE FACTORS FOR EXCESS WT
                    // 0-PC ALLOWANCE  20KG/1-PC OR 23KG/1-PC RT EU-LATIN AMERICA  20-KG JT   2-PC OR 23-KG
                    // VO429M         Y HOLD BAGS(WT LIMIT/BAG: 23KG/20KG)      20.00EUR·0
                    // VO027M         Y  1ST BAG                                19.00EUR·0
                    // VO431M         Y EXCESS WT-10KG                          20.00EUR·0
                    // XXLCC FARE                0.00EUR

                    string hbBagsLine = this.BagsMask.Where((string line) => line.Contains("BAG")).FirstOrDefault();
                    // Takes the first line containing "BAG" (case-sensitive); for "HOLD BAGS(WT
                    // LIMIT/BAG: 23KG/20KG)      20.00EUR·0" the pattern captures "20.00" as the
                    // hold-bag price.
                    if (!string.IsNullOrEmpty(hbBagsLine))
                    {
                        string hbBagsPrice = string.Empty;
                        // The price is left blank when the line does not match.
                        Match mHBBags = Regex.Match(hbBagsLine, @"HOLD\sBAGS.*\s([0-9]+\.[0-9]{2})\s*[A-Z]*\s*·[0-9]");
                        if (mHBBags.Success)
                        {
                            hbBagsPrice = mHBBags.Groups[1].Value;
                        }

                        this.HoldBagsNumberPrice.Content = hbBagsPrice;
                    }

                    string excessWeigthLine = this.BagsMask.Where((string line) => line.Contains("EXCESS")).FirstOrDefault();
                    if (!string.IsNullOrEmpty(excessWeigthLine))
                    {
                        string ewPrice = string.Empty;
                        string ewText = string.Empty;
                        // For "EXCESS WT-10KG      20.00EUR·0" group 1 is "10KG", which goes into
                        // the check-box caption, and group 2 is "20.00", the price; on no match
                        // both stay empty and the caption is formatted with a blank.
                        Match mExWeight = Regex.Match(excessWeigthLine, @"EXCESS\sWT-([0-9]+KG)\s+([0-9]+\.[0-9]{2})\s*[A-Z]*\s*·[0-9]");
                        if (mExWeight.Success)
                        {
                            ewText = mExWeight.Groups[1].Value;
                            ewPrice = mExWeight.Groups[2].Value;
                        }

                        this.ExtraWeightCheckBox.Content = string.Format(Properties.Resources.EXCESS_WEIGHT_CHECKBOX, ewText);
                        this.ExtraWeightNumberPrice.Content = ewPrice;
                    }

                    // With the separate screen in use, the single total-bags controls are hidden
                    // so only the hold-bags and excess-weight inputs remain.
                    this.OriginalHoldBagsPanel.Visibility = Visibility.Collapsed;
                    this.OriginalTotalNumberOfBagsPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // The price came from the first screen, so the separate hold-bags and
                    // excess-weight controls are hidden and the rate is shown next to the single
                    // bags option.
                    this.HoldBagsCheckBox.Visibility = Visibility.Collapsed;
                    this.HoldBagsCheckBoxPanel.Visibility = Visibility.Collapsed;
                    this.ExtraWeightCheckBox.Visibility = Visibility.Collapsed;
                    this.ExtraWeightCheckBoxPanel.Visibility = Visibility.Collapsed;
                    this.HoldBagsRate.Content = perBagRate;
                }
            }
            else
            {
                // No bag line gave a price or marker, so the hold-bags option is disabled and
                // hidden.
                this.AddHoldBags.IsEnabled = false;
                this.AddHoldBags.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Performs the load extra.
        /// </summary>
        /// <param name="mask">The mask.</param>
        /// <param name="extraName">Name of the extra.</param>
        /// <param name="extraCheckbox">The extra checkbox.</param>
        /// <param name="extraTexBox">The extra tex box.</param>
        /// <param name="extraNumberLabel">The extra number label.</param>
        private bool PerformLoadExtra(List<string> mask, string extraName, CheckBox extraCheckbox, TextBox extraTexBox, Label extraNumberLabel)
        {
            // Present extras keep their XAML state; only an absent extra has its check box, count
            // box and label disabled and collapsed.
            bool returnValue = true;

            if (!this.IsExtraPressent(extraName, mask))
            {
                extraCheckbox.IsEnabled = false;
                extraTexBox.IsEnabled = false;
                extraCheckbox.Visibility = Visibility.Collapsed;
                extraNumberLabel.Visibility = Visibility.Collapsed;
                extraTexBox.Visibility = Visibility.Collapsed;
                returnValue = false;
            }

            return returnValue;
        }

        private bool CommonSend(IEnumerable<string> commonListMask)
        {
            // Stays true unless a command is sent while inside Smartpoint and its response
            // contains LCCERR; with a null mask or nothing collected no command is sent and true
            // is returned.
            bool result = true;

            string stringBuilderScreenA = string.Empty;
            string stringBuilderScreenB = string.Empty;
            string stringBuilderScreenBCurrentLine = string.Empty;

            if (commonListMask != null)
            {
                // Lines are sorted into the entry text (A), the block collected since the last "·"
                // line (B), and a trimmed copy of that "·" line used for RETURN lines.
                foreach (string line in commonListMask)
                {
                    if (line.StartsWith(">"))
                    {
                        // Lines starting with ">" go straight into the entry with every ">"
                        // removed, each followed by a newline once the entry is non-empty.
                        stringBuilderScreenA += line.Replace(">", string.Empty);
                        if (!string.IsNullOrEmpty(stringBuilderScreenA))
                        {
                            stringBuilderScreenA += Environment.NewLine;
                        }
                    }
                    else if (line.StartsWith("RETURN"))
                    {
                        // A RETURN line repeats the most recent "·" line, cut just past the
                        // character after its last "·".
                        stringBuilderScreenA += stringBuilderScreenBCurrentLine;
                    }
                    else if (line.Contains("·"))
                    {
                        // Each new "·" line moves the previously collected block into the entry
                        // and starts a new block with this line; text collected after the last "·"
                        // line only reaches the entry when a later "·" line flushes it.
                        stringBuilderScreenA += stringBuilderScreenB;
                        stringBuilderScreenB = string.Empty;
                        stringBuilderScreenB += string.Format("{0}{1}", line, Environment.NewLine);
                        // Keeps the line up to and including one character after the last "·",
                        // e.g. "20.00EUR·3 more" becomes "20.00EUR·3".
                        stringBuilderScreenBCurrentLine = string.Format(
                            "{0}{1}",
                            line.Substring(0, line.LastIndexOf("·", StringComparison.Ordinal) + 2),
                            Environment.NewLine);
                    }
                    else
                    {
                        // Lines without ">" or "·" that are not RETURN lines are buffered in the
                        // current block rather than sent directly.
                        stringBuilderScreenB += string.Format(
                            "{0}{1}",
                            line,
                            Environment.NewLine);
                    }
                }
            }

            if (!string.IsNullOrEmpty(stringBuilderScreenA))
            {
                // The collected text is flattened by FormatEntry into one padded string and sent
                // as a single terminal command.
                var terminalResponse = this.CommuncationFactory.SendTerminalCommand(this.FormatEntry(stringBuilderScreenA));
                if (this.IsIntoSmartpoint)
                {
                    // Only inside Smartpoint is the response shown in the current terminal control
                    // and checked for LCCERR; outside it the result stays true whatever came back.
                    TerminalOutputScreen terminalOutputScreenDocument = new TerminalOutputScreen(terminalResponse);
                    UIHelper.Instance.SetTerminalContent(UIHelper.Instance.CurrentTEControl, terminalOutputScreenDocument, true);
                    result = this.CheckMaskResponse(terminalResponse);
                }
            }

            return result;
        }
    }
}
