/*
 * Translates between PnR Assist command templates and a dynamic form's controls. Bracketed tokens
 * such as [NAME], [NAME.VALUE] and [NAME.DESCRIPTION] are found by regular expressions and tied to
 * control view models by unique name. ResolveFormVariables puts control values or descriptions
 * into a template, applies an empty-field policy and then applies the tenant's e-mail character
 * mappings. FillFormFromCommand runs the other way: it turns the template into a capture regex and
 * writes the captured text back into empty controls. Contextual groups are bound to booking
 * segments. GetTextContext picks the booking file collection a text refers to, and
 * ReplaceContextVariables rewrites [GROUP.FIELD] tokens into the %PNR.TYPE.FIELD% form that
 * GetTextContext recognises.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Extensions;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;
using Fenvato.PnrBuilderLibrary;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Framework.Extensions;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.SmartpointPro.Utils.Constants;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers
{
    /// <summary>
    /// FormVariablesManager Helper class.
    /// </summary>
    public class FormVariablesManager : IFormVariablesManager
    {
        /// <summary>
        /// Names of the named capture groups inside commandFormVarPattern and groupVar; a rename
        /// here has to be made inside those patterns as well.
        /// </summary>
        private const string uniqueNameGroupName = "UNIQUENAME";
        private const string groupVarName = "GROUPVAR";
        private const string descriptionGroupName = "DESC";
        private const string valueGroupName = "VAL";
        /// <summary>
        /// Matches a bracketed token whose name begins with the text put in for {0}. The first
        /// alternative takes a plain [NAME], and its lookbehind keeps it from ending in .VALUE or
        /// .DESCRIPTION. The second alternative takes [NAME.VALUE] or [NAME.DESCRIPTION] and
        /// records the suffix in VAL or DESC. With "." any non-empty name matches, and with an
        /// empty string any name matches. Example: [PAX.DESCRIPTION] fails the first alternative
        /// and matches the second, with UNIQUENAME PAX and DESC set.
        /// </summary>
        private const string commandFormVarPattern = @"(\[(?<UNIQUENAME>{0}[^\]^\[]*)(?<!(\.VALUE)|(\.DESCRIPTION))\])|(\[(?<UNIQUENAME>{0}[^\]\[]*)(?:\.((?<DESC>DESCRIPTION)|(?<VAL>VALUE)))\])";
        /// <summary>
        /// Field names each segment type offers, used as a regex alternation after a group name.
        /// RATE, VENDOR, STATUS and SEGMENTNUMBER occur in several lists, so a token alone does not
        /// settle the type; ContainsGroupOfType also checks the group's declared type.
        /// </summary>
        private const string AirVars = @"CLASS|VENDOR|FLIGHTNUMBER|ORIGIN|DESTINATION|DATE|RATE|SEGMENTNUMBER|STATUS|DEPARTURETIME|ARRIVALTIME";
        private const string HotelVars = @"CITYCODE|RATE|CURRENCY|CHECKINDATE|CHECKINCODE|RATE|VENDOR|SEGMENTNUMBER|ROOMS|NIGHTS|PROPERTYTYPE|STATUS|NAME|ROOMTYPE|GUARANTEE|PASSENGERNAME";
        private const string CarVars = @"RATE|CITYCODE|CURRENCY|CHECKINDATE|VENDOR|SEGMENTNUMBER|STATUS|NUMBER|DROPOFFDATE|TYPE|RATEINFORMATION|PICKUPTIME|DROPOFFTIME|CORPDISCOUNTNUMBER|RATECODE|PASSENGERNAME|CONFIRMATIONNUMBER";
        /// <summary>
        /// TurVars and SurVars hold the same names; only the group type check in
        /// IsCommandVariableMatchesUniqueName tells those two types apart.
        /// </summary>
        private const string TurVars = @"SEGMENTNUMBER|VENDOR|STATUS|PASSENGERSNUMBER|DEPARTURELOCATIONANDDATE";
        private const string SurVars = @"SEGMENTNUMBER|VENDOR|STATUS|PASSENGERSNUMBER|DEPARTURELOCATIONANDDATE";
        /// <summary>
        /// Passenger groups expose only TSA; this list is used for eGroupType.Passenger.
        /// </summary>
        private const string TsaVars = @"TSA";

        /// <summary>
        /// Matches [GROUP.FIELD] with FIELD taken from the list put in for {0}. The group name may
        /// hold no brackets or dots, so [A.B.RATE] is not matched. The group name is captured as
        /// UNIQUENAME and the field as GROUPVAR.
        /// </summary>
        private const string groupVar = @"\[(?<UNIQUENAME>[^\]\[\.]*)\.(?<GROUPVAR>{0})\]";

        /// <summary>
        /// Values of emptyFieldAction, compared ignoring case in ResolveFormVars. A null action
        /// behaves like FULLCOMMAND, and the literal CONDITION turns all empty-field handling off.
        /// </summary>
        private const string FullCommandType = @"FULLCOMMAND";
        private const string concatToFirstNonPopulated = @"CONCATTOFIRST";
        private const string concatToLastPopulated = @"CONCATTOLAST";
        private const string nonPopulatedToMandatory = @"NONPOPULATEDMANDATORY";
        /// <summary>
        /// bookingFileService supplies the segment and passenger collections used as contexts.
        /// traveldataService gives the current GDS, and tenantService gives the e-mail character
        /// mappings.
        /// </summary>
        private readonly IBookingFileService bookingFileService;
        private readonly ITraveldataService traveldataService;
        private readonly ITenantService tenantService;

        /// <summary>
        /// Initializes a new instance of the <see cref="FormVariablesManager" /> class.
        /// </summary>
        /// <param name="bookingFileService">The booking file service.</param>
        /// <param name="traveldataService">The traveldata service.</param>
        /// <param name="tenantService">The tenant service.</param>
        public FormVariablesManager(IBookingFileService bookingFileService, ITraveldataService traveldataService, ITenantService tenantService)
        {
            // Services are stored as given with no null check, so a null service fails only when a
            // method reaches it.
            this.bookingFileService = bookingFileService;
            this.traveldataService = traveldataService;
            this.tenantService = tenantService;
        }

        /// <summary>
        /// Resolves the form variables.
        /// </summary>
        /// <param name="textToResolve">The text to resolve.</param>
        /// <param name="dynamicFormViewModel">The dynamic form view model.</param>
        /// <param name="context">The command context.</param>
        /// <param name="emptyFieldAction">Action to perform for empty fields.</param>
        /// <param name="resolveOnlyReadOnly">Search form variables just of readonly controls.</param>
        /// <param name="scapeConditionOperators">Scape and and or operators</param>
        /// <param name="noFormatAppliedValue">When true, stores the current value without the Mask, when false, uses the mask. Use this value with true just when the command will be processed as a command 
        ///  which uses the fill command functionality, if not, the command will not be resolver properly.</param>
        /// <returns>A string representing the resolved string.</returns>
        public string ResolveFormVariables(string textToResolve, DynamicFormViewModel dynamicFormViewModel, object context = null, string emptyFieldAction = null, bool resolveOnlyReadOnly = false, bool scapeConditionOperators = false, bool noFormatAppliedValue = false)
        {
            // Collects the controls whose unique names appear as tokens in the text. They come
            // from all non-contextual groups and from the contextual groups bound to this context.
            var variableViewModels = this.GetViewModelsFromText(textToResolve, dynamicFormViewModel, context);

            // When set, only controls whose TextboxType is ComboBoxEditable are kept. Tokens of
            // the other controls stay unresolved in the text, because ResolveFormVars only
            // replaces tokens of the controls it is given.
            if (resolveOnlyReadOnly)
            {
                variableViewModels = variableViewModels.Where(c => c.control.TextboxType == eTextboxType.ComboBoxEditable).ToList();
            }

            // With no matching control the text passes through unchanged, and no empty-field
            // policy is applied.
            string formWithVarResolved = variableViewModels.Any() ? this.ResolveFormVars(textToResolve, variableViewModels, dynamicFormViewModel, emptyFieldAction, scapeConditionOperators, noFormatAppliedValue) : textToResolve;

            // A token naming a segment field of a group that the form defines as contextual, but
            // which has no contextual group view model, empties the whole result even if other
            // tokens were resolved.
            if (this.IsContextualCommandWithoutSegments(textToResolve, dynamicFormViewModel))
            {
                formWithVarResolved = string.Empty;
            }

            if (variableViewModels.Any())
            {
                //// Replace smarpoint vars from command
                foreach (var model in variableViewModels)
                {
                    // The tenant's e-mail mappings for the current GDS (1 for Galileo, 0 for any
                    // other) are applied to the whole resolved text, replacing each Character with
                    // its Mapping; FillFormFromCommand applies the reverse. The pass repeats for
                    // every e-mail control in the list.
                    if (model is TextBoxViewModel && ((TextBoxViewModel)model).ValueType == "E") //// e-mail type
                    {
                        var mappingListForE = this.tenantService.GetEmailFieldsMappingsForCurrentTenant();
                        int currentGds = this.traveldataService.CurrentGds == Gds.Galileo ? 1 : 0;
                        formWithVarResolved = mappingListForE.Where(r => r.Gds == currentGds).Aggregate(formWithVarResolved, (current, emailFieldsMapping) => current.Replace(emailFieldsMapping.Character.Trim(), emailFieldsMapping.Mapping.Trim()));
                    }
                }
            }

            // Trimming drops spaces left at either end where empty values were put in.
            return formWithVarResolved.Trim();
        }

        /// <summary>
        /// Returns true as soon as one token refers to a segment field of a group marked contextual
        /// in the form definition (Groups) while no ContextualControlsGroupViewModel with that name
        /// exists in GroupViewModels. Tokens come from Constants.PnrAssistVariableRegx and must
        /// also match commandFormVarPattern with any name.
        /// </summary>
        private bool IsContextualCommandWithoutSegments(string textToResolve, DynamicFormViewModel dynamicFormViewModel, object context = null)
        {
            List<Match> variablesInMasks = Constants.PnrAssistVariableRegx.Matches(textToResolve).Cast<Match>().ToList();
            Regex regex = new Regex(string.Format(commandFormVarPattern, "."), RegexOptions.Compiled);
            List<string> controlsNames = dynamicFormViewModel.Groups.Where(t => t.IsContextualGroup()).Select(g => g.UniqueName).ToList();
            string pattern = @"\[{0}\.({1})\]";

            for (int i = 0; i < variablesInMasks.Count; i++)
            {
                Match matchVariable = regex.Match(variablesInMasks[i].Value);

                if (matchVariable.Success)
                {
                    // The segment-field pattern is not anchored, so this checks whether the token
                    // contains [GROUP.FIELD] for some contextual group name and a field from the
                    // air, car, hotel or tur/sur lists.
                    if (controlsNames.Any(u => Regex.IsMatch(matchVariable.Value, string.Format(pattern, u, AirVars))) ||
                        controlsNames.Any(u => Regex.IsMatch(matchVariable.Value, string.Format(pattern, u, CarVars))) ||
                        controlsNames.Any(u => Regex.IsMatch(matchVariable.Value, string.Format(pattern, u, HotelVars))) ||
                        controlsNames.Any(u => Regex.IsMatch(matchVariable.Value, string.Format(pattern, u, "SEGMENTNUMBER|VENDOR|STATUS|PASSENGERSNUMBER|DEPARTURELOCATIONANDDATE"))) ||
                        controlsNames.Any(u => Regex.IsMatch(matchVariable.Value, string.Format(pattern, u, "SEGMENTNUMBER|VENDOR|STATUS|PASSENGERSNUMBER|DEPARTURELOCATIONANDDATE"))))
                    {
                        if (!this.IsContextualVar(matchVariable.Value, dynamicFormViewModel))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Counterpart of IsContextualCommandWithoutSegments: it returns true as soon as a
        /// segment-field token of a contextual group is backed by a
        /// ContextualControlsGroupViewModel. ResolveFormVars uses it to keep the text even when
        /// every value is empty.
        /// </summary>
        private bool IsContextualCommandWithSegments(string textToResolve, DynamicFormViewModel dynamicFormViewModel, object context = null)
        {
            List<Match> variablesInMasks = Constants.PnrAssistVariableRegx.Matches(textToResolve).Cast<Match>().ToList();
            Regex regex = new Regex(string.Format(commandFormVarPattern, "."), RegexOptions.Compiled);
            List<string> controlsNames = dynamicFormViewModel.Groups.Where(t => t.IsContextualGroup()).Select(g => g.UniqueName).ToList();
            string pattern = @"\[{0}\.({1})\]";

            for (int i = 0; i < variablesInMasks.Count; i++)
            {
                Match matchVariable = regex.Match(variablesInMasks[i].Value);

                if (matchVariable.Success)
                {
                    if (controlsNames.Any(u => Regex.IsMatch(matchVariable.Value, string.Format(pattern, u, AirVars))) ||
                        controlsNames.Any(u => Regex.IsMatch(matchVariable.Value, string.Format(pattern, u, CarVars))) ||
                        controlsNames.Any(u => Regex.IsMatch(matchVariable.Value, string.Format(pattern, u, HotelVars))) ||
                        controlsNames.Any(u => Regex.IsMatch(matchVariable.Value, string.Format(pattern, u, "SEGMENTNUMBER|VENDOR|STATUS|PASSENGERSNUMBER|DEPARTURELOCATIONANDDATE"))) ||
                        controlsNames.Any(u => Regex.IsMatch(matchVariable.Value, string.Format(pattern, u, "SEGMENTNUMBER|VENDOR|STATUS|PASSENGERSNUMBER|DEPARTURELOCATIONANDDATE"))))
                    {
                        if (this.IsContextualVar(matchVariable.Value, dynamicFormViewModel))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the view models from the text.
        /// </summary>
        /// <param name="textToResolve">The text to resolve.</param>
        /// <param name="dynamicFormViewModel">The dynamic form view model.</param>
        /// <param name="context">The command context.</param>
        /// <returns>A list of control view models.</returns>
        public List<ControlViewModelBase> GetViewModelsFromText(string textToResolve, DynamicFormViewModel dynamicFormViewModel, object context = null)
        {
            // Contextual groups count only when their Context is the given object by reference, so
            // a null context takes contextual groups whose Context is null. A control is picked
            // when the text holds a token whose name begins with its unique name, ignoring case.
            // The exact name check happens later, in ResolveFormVars.
            return dynamicFormViewModel.GroupViewModels
                       .Where(g => (g is ContextualControlsGroupViewModel && ((ContextualControlsGroupViewModel)g).Context == context) || !(g is ContextualControlsGroupViewModel))
                       .SelectMany(g => g.Controls.Where(c => Regex.IsMatch(textToResolve, string.Format(commandFormVarPattern, c.UniqueName), RegexOptions.IgnoreCase)))
                       .ToList();
        }

        /// <summary>
        /// Gets the contexts where the control replacements masks are used.
        /// </summary>
        /// <param name="text">The text to resolve.</param>
        /// <param name="dynamicFormViewModel">The dynamic form view model.</param>
        /// <returns>A list of text replacement masks contexts.</returns>
        public IEnumerable<object> GetTextContext(string text, DynamicFormViewModel dynamicFormViewModel)
        {
            // Checks run in a fixed order, so a text that qualifies for both air and hotel gets
            // the air segments. Each check accepts either a %PNR.TYPE token or [GROUP.FIELD]
            // tokens that all name groups of that type. Example: [H1.RATE] with H1 a hotel group
            // also matches the air field list, but H1 is not an air group, so the hotel segments
            // are returned.
            if (text.Contains("%PNR.AIR") || this.ContainsGroupOfType(text, dynamicFormViewModel, eGroupType.Air))
            {
                return this.bookingFileService.AirSegments;
            }
            else if (text.Contains("%PNR.HOTEL") || this.ContainsGroupOfType(text, dynamicFormViewModel, eGroupType.Hotel))
            {
                return this.bookingFileService.HotelSegments;
            }
            else if (text.Contains("%PNR.CAR") || this.ContainsGroupOfType(text, dynamicFormViewModel, eGroupType.Car))
            {
                return this.bookingFileService.CarSegments;
            }
            else if (text.Contains("%PNR.TUR") || this.ContainsGroupOfType(text, dynamicFormViewModel, eGroupType.Tur))
            {
                return this.bookingFileService.TurSegments;
            }
            else if (text.Contains("%PNR.SUR") || this.ContainsGroupOfType(text, dynamicFormViewModel, eGroupType.Sur))
            {
                return this.bookingFileService.SurSegments;
            }
            else if (text.Contains("%PNR.TSA%") || this.ContainsGroupOfType(text, dynamicFormViewModel, eGroupType.Passenger))
            {
                return this.bookingFileService.CurrentBookingFile.Passengers;
            }

            // Otherwise the result is the contexts of the contextual groups whose control names
            // appear in the text, or null.
            return this.GetContextForVars(text, dynamicFormViewModel);
        }

        /// <summary>
        /// Builds the [GROUP.FIELD] pattern for the type's field list and asks whether every such
        /// token names a group of that type. NA, Truck and Train have no list, so they leave
        /// matches null and give false; so does text without a token.
        /// </summary>
        private bool ContainsGroupOfType(string text, DynamicFormViewModel dynamicFormViewModel, eGroupType groupType)
        {
            bool found = false;
            MatchCollection matches = null;
            switch (groupType)
            {
                case eGroupType.Air:
                    matches = Regex.Matches(text, string.Format(groupVar, AirVars));
                    break;

                case eGroupType.Hotel:
                    matches = Regex.Matches(text, string.Format(groupVar, HotelVars));
                    break;

                case eGroupType.Car:
                    matches = Regex.Matches(text, string.Format(groupVar, CarVars));
                    break;

                case eGroupType.Sur:
                    matches = Regex.Matches(text, string.Format(groupVar, SurVars));
                    break;

                case eGroupType.Tur:
                    matches = Regex.Matches(text, string.Format(groupVar, TurVars));
                    break;

                case eGroupType.Passenger:
                    matches = Regex.Matches(text, string.Format(groupVar, TsaVars));
                    break;

                case eGroupType.NA:
                    break;

                case eGroupType.Truck:
                    break;

                case eGroupType.Train:
                    break;
            }

            if (matches != null && matches.Count > 0)
            {
                found = this.IsCommandVariableMatchesUniqueName(matches, dynamicFormViewModel, groupType);
            }

            return found;
        }

        private bool IsCommandVariableMatchesUniqueName(MatchCollection matches, DynamicFormViewModel dynamicFormViewModel, eGroupType groupType)
        {
            // All needs every token to pass, so a single token naming an unknown group or a group
            // of another type makes the result false. Names are compared ignoring case, and group
            // view models without a Group or UniqueName never match.
            return matches.OfType<Match>().All(m => dynamicFormViewModel.GroupViewModels.Any(g => g.Group != null && g.Group.UniqueName != null && g.Group.UniqueName.Equals(m.Groups[uniqueNameGroupName].Value, StringComparison.InvariantCultureIgnoreCase) && g.Group.Type == groupType));
        }

        /// <summary>
        /// Replaces each token with its control's value or description and applies the empty-field
        /// policy. emptyCont counts empty values under FULLCOMMAND or a null action.
        /// mandatoryTriggered records a NONPOPULATEDMANDATORY hit, and the exception waits until
        /// every token is handled so that all empty controls get marked.
        /// </summary>
        private string ResolveFormVars(string textToResolve, List<ControlViewModelBase> variableViewModels, DynamicFormViewModel dynamicFormViewModel, string emptyFieldAction = null, bool scapeConditionOperators = false, bool noFormatAppliedValue = false)
        {
            int emptyCont = 0;
            bool mandatoryTriggered = false;
            // Computed on the original text, before the replacements remove the tokens it
            // inspects.
            bool isContextualSegment = this.IsContextualCommandWithSegments(textToResolve, dynamicFormViewModel);

            // An empty prefix lets the pattern match any bracketed token. Only tokens whose name
            // equals a collected control's unique name, ignoring case, are kept. A control with an
            // empty unique name is given a fresh GUID, so it matches no token.
            Regex regex = new Regex(string.Format(commandFormVarPattern, string.Empty), RegexOptions.Compiled);
            List<Match> variablesInMasks = regex.Matches(textToResolve).Cast<Match>().Where(m => variableViewModels.Any(v => (string.IsNullOrEmpty(v.UniqueName) ? Guid.NewGuid().ToString() : v.UniqueName).Equals(m.Groups[uniqueNameGroupName].Value, StringComparison.InvariantCultureIgnoreCase))).ToList();

            // Tokens are handled from last to first so that each remaining match's Index still
            // points into unchanged text when the CONCATTOFIRST and CONCATTOLAST branches cut the
            // string. Working forward, earlier replacements would shift those positions.
            List<Match> variablesInMasksReversed = variablesInMasks.ToList();
            variablesInMasksReversed.Reverse();
            foreach (Match match in variablesInMasksReversed)
            {
                string uniqueName = match.Groups[uniqueNameGroupName].Value;
                bool isDescription = !string.IsNullOrEmpty(match.Groups[descriptionGroupName].Value);
                // SingleOrDefault throws if two collected controls share this unique name ignoring
                // case.
                ControlViewModelBase model = variableViewModels.SingleOrDefault(v => (string.IsNullOrEmpty(v.UniqueName) ? Guid.NewGuid().ToString() : v.UniqueName).Equals(uniqueName, StringComparison.InvariantCultureIgnoreCase));
                if (model == null)
                {
                    // A token with no control is removed from the text.
                    textToResolve = textToResolve.Replace(match.Value, string.Empty);
                }
                else
                {
                    // [NAME.DESCRIPTION] takes the description. [NAME] and [NAME.VALUE] both take
                    // the value, without the mask when noFormatAppliedValue is set.
                    string valueToReplace = model.Description;
                    if (!isDescription)
                    {
                        valueToReplace = noFormatAppliedValue ? model.NoFormatAppliedValue : model.Value;
                    }

                    if (scapeConditionOperators && !string.IsNullOrEmpty(valueToReplace))
                    {
                        valueToReplace = this.ScapeConditions(valueToReplace);
                    }

                    // The CONDITION action skips every branch below, so empty values are simply
                    // put in as empty text.
                    if (emptyFieldAction == null || !emptyFieldAction.Equals("CONDITION", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Under FULLCOMMAND or a null action an empty value is only counted.
                        // Example: "NP.[A] [B]" with both empty counts 2 of 2 tokens and returns
                        // an empty string; with B = X it returns "NP. X".
                        if ((emptyFieldAction == null || emptyFieldAction.Equals(FullCommandType, StringComparison.InvariantCultureIgnoreCase)) && string.IsNullOrEmpty(valueToReplace))
                        {
                            emptyCont++;
                        }
                        else if (emptyFieldAction != null && emptyFieldAction.Equals(concatToFirstNonPopulated, StringComparison.InvariantCultureIgnoreCase) && string.IsNullOrEmpty(valueToReplace))
                        {
                            // Cuts the text at the start of the empty token. Because tokens run
                            // last to first, the leftmost empty token makes the final cut.
                            // Example: "A[X]B[Y]C" with Y = 2 and X empty becomes "A[X]B2C" and
                            // then "A".
                            textToResolve = textToResolve.Substring(0, match.Index);
                        }
                        else if (emptyFieldAction != null && emptyFieldAction.Equals(nonPopulatedToMandatory, StringComparison.InvariantCultureIgnoreCase) && string.IsNullOrEmpty(valueToReplace))
                        {
                            // The control is flagged mandatory and the loop goes on, so every
                            // empty control in the text is flagged before the exception below.
                            model.IsMandatory = true;
                            mandatoryTriggered = true;
                        }
                        else if (emptyFieldAction != null && emptyFieldAction.Equals(concatToLastPopulated, StringComparison.InvariantCultureIgnoreCase) && string.IsNullOrEmpty(valueToReplace))
                        {
                            // The last item of the reversed list is the first token in the text,
                            // so an empty first token empties the whole result.
                            if (match == variablesInMasksReversed.Last())
                            {
                                return string.Empty;
                            }
                            else
                            {
                                // Otherwise the text is cut right after the preceding token in
                                // text order, which is found through variablesInMasks; that token
                                // is replaced later in the loop. Example: "A[X]B[Y]C" with Y empty
                                // and X = 1 becomes "A[X]" and then "A1".
                                Match lastPopulated = variablesInMasks[variablesInMasks.IndexOf(match) - 1];
                                textToResolve = textToResolve.Substring(0, lastPopulated.Index + lastPopulated.Length);
                            }
                        }
                    }

                    // Replace changes every occurrence of the token text, so a repeated token is
                    // filled in one step, and a null value removes it.
                    textToResolve = textToResolve.Replace(match.Value, valueToReplace);
                }
            }

            if (mandatoryTriggered)
            {
                throw new ValidationException();
            }

            // Contextual segment texts are always kept. Otherwise the text is returned unless the
            // empty count equals the token count. With no token found both counts are zero, so the
            // result is empty.
            if (isContextualSegment || variablesInMasksReversed.Count != emptyCont)
            {
                return textToResolve;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Scapes the conditions.
        /// </summary>
        /// <param name="valueToReplace">The command which must be scaped.</param>
        /// <returns>A string representing the scaped command.</returns>
        private string ScapeConditions(string valueToReplace)
        {
            // Puts a pipe inside the words so that a value such as "X OR Y" becomes "X O|R Y" and
            // no longer reads as a condition operator.
            return valueToReplace.Replace(" AND ", " A|ND")
                                 .Replace(" OR ", " O|R ");
        }

        /// <summary>
        /// Fills the form from command.
        /// </summary>
        /// <param name="dynamicFormViewModel">The dynamic form view model.</param>
        /// <param name="activityActionCommand">The pnr assist command with activity.</param>
        /// <param name="matchingCommand">The pnr assist command masks with the values</param>
        /// <param name="context">The command context.</param>
        /// <returns>When a command was taken for fill the form - true, - false otherwise.</returns>
        public bool FillFormFromCommand(DynamicFormViewModel dynamicFormViewModel, AccountActivityActionCommand activityActionCommand, string matchingCommand, object context = null)
        {
            // Turns the command template into a regex. Literal text between tokens is escaped, and
            // each token becomes a named capture group for its control, so matching the real
            // command reads values back into the form.
            string commandRegexTemplate = activityActionCommand.Command;
            Regex regex = new Regex(string.Format(commandFormVarPattern, "."), RegexOptions.Compiled);
            List<Match> variablesInMasks = Constants.PnrAssistVariableRegx.Matches(commandRegexTemplate).Cast<Match>().ToList();
            // Splitting the template on the token texts leaves the literal pieces, normally one
            // more than the tokens. Escaping them makes characters such as * or . match literally.
            List<string> commandNoVariables = commandRegexTemplate.Split(variablesInMasks.Select(m => m.Value.ToString(CultureInfo.InvariantCulture)).ToArray(), StringSplitOptions.None).Select(Regex.Escape).ToList();
            string commandRegex = string.Empty;

            for (int i = 0; i < variablesInMasks.Count; i++)
            {
                commandRegex += commandNoVariables[i];
                Match matchVariable = regex.Match(variablesInMasks[i].Value);
                // Tokens that fail commandFormVarPattern, or that name a contextual segment field,
                // become .* and capture nothing.
                if (matchVariable.Success && !this.IsContextualVar(matchVariable.Value, dynamicFormViewModel))
                {
                    string uniqueName = matchVariable.Groups[uniqueNameGroupName].Value;
                    bool isDescription = !string.IsNullOrEmpty(matchVariable.Groups[descriptionGroupName].Value);
                    // This lookup is case-sensitive and limited to the given context.
                    ControlViewModelBase viewModel = this.GetViewModelByUniqueName(dynamicFormViewModel, uniqueName, context);
                    ControlsGroupViewModel parentGroup = viewModel != null ? this.GetParentViewModel(viewModel, dynamicFormViewModel) : null;
                    // A missing or hidden control, or a group whose overridden visibility is
                    // anything but Visible, stops the fill with false before any control has been
                    // changed.
                    if (viewModel == null || viewModel.Visibility != System.Windows.Visibility.Visible || ((parentGroup.GroupVisibilityViewModel.OverridenVisibility.HasValue && parentGroup.GroupVisibilityViewModel.OverridenVisibility.Value != System.Windows.Visibility.Visible)))
                    {
                        return false;
                    }

                    // The group name is the control Id, prefixed with D for a description token;
                    // for example, [NAME.DESCRIPTION] of control 42 becomes (?<D42>.*).
                    commandRegex += "(?<" + (isDescription ? "D" : string.Empty) + viewModel.control.Id + ">.*)";
                }
                else
                {
                    commandRegex += ".*";
                }
            }

            // Appends the literal text after the last token, if any.
            if (variablesInMasks.Count < commandNoVariables.Count)
            {
                commandRegex += commandNoVariables[variablesInMasks.Count];
            }

            commandRegex = CommandsExtensions.CleanSemiColons(commandRegex);

            // Every RMA in the pattern is widened to RMA followed by one to three digits from 1 to
            // 9.
            commandRegex = commandRegex.Replace("RMA", "RMA[1-9]{1,3}");

            Regex cr = new Regex(commandRegex, RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // If the command does not match, each group's Value is empty, so empty controls
            // receive empty text and the method still returns true.
            GroupCollection groups = cr.Match(matchingCommand.Replace("¤:5X", "¤:5¤X")).Groups;
            foreach (string groupName in cr.GetGroupNames())
            {
                // Group 0 is the whole match. Every other name is a control Id, with a D prefix
                // marking a description.
                if (!groupName.Equals("0"))
                {
                    Group group = groups[groupName];
                    long controlId = long.Parse(groupName.Replace("D", string.Empty));
                    bool isDescription = groupName.StartsWith("D");
                    string valueToFill = group.Value;
                    ControlViewModelBase viewModel = this.GetViewModelById(dynamicFormViewModel, controlId, context);
                    // Contextual commands make the control read-only even when it already holds a
                    // value.
                    if (activityActionCommand.IsEditable == eEditable.Contextual)
                    {
                        viewModel.IsReadOnly = true;
                    }

                    // Only controls that are still empty are filled, so values already entered are
                    // kept.
                    if (string.IsNullOrEmpty(viewModel.Value))
                    {
                        // Description captures fill only dropdowns and radio groups; for any other
                        // control type they are ignored.
                        if (isDescription)
                        {
                            if (viewModel is DropdownViewModel)
                            {
                                DropdownViewModel dropdown = viewModel as DropdownViewModel;
                                // The captured text is matched against item descriptions, and
                                // SingleOrDefault throws if two items share it. The description is
                                // stored whether or not an item matched.
                                ComboboxItem<string> item = dropdown.ComboboxItems?.SingleOrDefault(i => i.Description == valueToFill);
                                if (item != null)
                                {
                                    ((DropdownViewModel)viewModel).Value = item.Value;
                                }

                                viewModel.Description = valueToFill;
                            }
                            else if (viewModel is RadioGroupViewModel)
                            {
                                (viewModel as RadioGroupViewModel).SelectItemByDescription(valueToFill);
                            }
                        }
                        else if (viewModel is RadioGroupViewModel)
                        {
                            (viewModel as RadioGroupViewModel).SelectItemByValue(valueToFill);
                        }
                        else if (viewModel is TextBoxViewModel && ((TextBoxViewModel)viewModel).ValueType == "E") //// e-mail type
                        {
                            // Reverse of the mapping in ResolveFormVariables: each Mapping in the
                            // captured text is turned back into its Character before the value is
                            // stored.
                            var mappingListForE = this.tenantService.GetEmailFieldsMappingsForCurrentTenant();
                            int currentGds = this.traveldataService.CurrentGds == Gds.Galileo ? 1 : 0;
                            foreach (var emailFieldsMapping in mappingListForE.Where(r => r.Gds == currentGds))
                            {
                                valueToFill = valueToFill.Replace(emailFieldsMapping.Mapping.Trim(), emailFieldsMapping.Character.Trim());
                            }

                            viewModel.Value = valueToFill;
                        }
                        else
                        {
                            viewModel.Value = valueToFill;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// True when the token contains [GROUP.FIELD] for the name of a contextual group view model
        /// and a field from the air, car, hotel or tur/sur lists. The names come from
        /// GroupViewModels, whereas the IsContextualCommand checks read the form definition.
        /// </summary>
        private bool IsContextualVar(string value, DynamicFormViewModel dynamicFormViewModel)
        {
            string pattern = @"\[{0}\.({1})\]";
            var controlsNames = dynamicFormViewModel.GroupViewModels.OfType<ContextualControlsGroupViewModel>().Select(g => g.Group.UniqueName).ToList();

            return controlsNames.Any(u => Regex.IsMatch(value, string.Format(pattern, u, AirVars))) ||
                   controlsNames.Any(u => Regex.IsMatch(value, string.Format(pattern, u, CarVars))) ||
                   controlsNames.Any(u => Regex.IsMatch(value, string.Format(pattern, u, HotelVars))) ||
                   controlsNames.Any(u => Regex.IsMatch(value, string.Format(pattern, u, "SEGMENTNUMBER|VENDOR|STATUS|PASSENGERSNUMBER|DEPARTURELOCATIONANDDATE"))) ||
                   controlsNames.Any(u => Regex.IsMatch(value, string.Format(pattern, u, "SEGMENTNUMBER|VENDOR|STATUS|PASSENGERSNUMBER|DEPARTURELOCATIONANDDATE")));
        }

        private ControlsGroupViewModel GetParentViewModel(ControlViewModelBase viewModel, DynamicFormViewModel dynamicFormViewModel)
        {
            // Single throws unless exactly one group holds the control.
            return dynamicFormViewModel.GroupViewModels.Single(g => g.Controls.Contains(viewModel));
        }

        /// <summary>
        /// Gets the control view model by unique name.
        /// </summary>
        /// <param name="dynamicFormViewModel">The dynamic form view model.</param>
        /// <param name="uniqueName">Name of the unique.</param>
        /// <param name="context">The command context.</param>
        /// <returns>a control view model object.</returns>
        public ControlViewModelBase GetViewModelByUniqueName(DynamicFormViewModel dynamicFormViewModel, string uniqueName, object context = null)
        {
            // The name comparison here is exact and case-sensitive. SingleOrDefault returns null
            // when no control in the selected groups has the name and throws when two do.
            return dynamicFormViewModel.GroupViewModels.Where(g => (g is ContextualControlsGroupViewModel && ((ContextualControlsGroupViewModel)g).Context == context) || !(g is ContextualControlsGroupViewModel)).SelectMany(g => g.Controls).SingleOrDefault(c => c.UniqueName.Equals(uniqueName));
        }

        private ControlViewModelBase GetViewModelById(DynamicFormViewModel dynamicFormViewModel, long id, object context)
        {
            // Uses the same context filter as GetViewModelByUniqueName, keyed on the control
            // definition's Id.
            return dynamicFormViewModel.GroupViewModels.Where(g => (g is ContextualControlsGroupViewModel && ((ContextualControlsGroupViewModel)g).Context == context) || !(g is ContextualControlsGroupViewModel)).SelectMany(g => g.Controls).SingleOrDefault(c => c.control.Id == id);
        }

        /// <summary>
        /// Gets the context for Text masks / Variables
        /// </summary>
        /// <param name="textToResolve">The text to resolve.</param>
        /// <param name="dynamicFormViewModel">The dynamic form view model.</param>
        /// <returns>The context of the variables in the text</returns>
        private IEnumerable<object> GetContextForVars(string textToResolve, DynamicFormViewModel dynamicFormViewModel)
        {
            // Get all the contexts for the variables in the command
            if (dynamicFormViewModel.Groups
                       .Where(activityGroup => activityGroup.IsContextualGroup())
                       .Where(g => g.Controls.Any(c => textToResolve.Contains(c.UniqueName))).ToList().Any())
            {
                // Returns the contexts of contextual group view models whose control names occur
                // in the text as case-sensitive substrings, so a name that is part of a longer
                // name also counts. The test above reads the form definition, while this list
                // comes from the view models.
                return
                    dynamicFormViewModel.GroupViewModels.OfType<ContextualControlsGroupViewModel>()
                        .Where(g => g.Controls.Any(c => textToResolve.Contains(c.UniqueName)))
                        .Select(c => c.Context)
                        .ToList();
            }

            // null, not an empty list, means that no contextual control name occurs in the text.
            return null;
        }

        /// <summary>
        /// Replaces the context variables.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="dynamicFormViewModel">The dynamic form view model.</param>
        /// <param name="cntxt">The CNTXT.</param>
        /// <returns>The text with the variables replaced.</returns>
        public string ReplaceContextVariables(string text, DynamicFormViewModel dynamicFormViewModel, object cntxt)
        {
            // Replace context variables for segments only
            if (SegmentHelper.AirSegments.Contains(cntxt))
            {
                // Rewrites each [GROUP.FIELD] token with an air field into %PNR.AIR.FIELD% and
                // drops the group name; for example, [SEG1.VENDOR] becomes %PNR.AIR.VENDOR%. Only
                // the first segment list that holds the context is used, and tokens whose field is
                // not in that type's list stay as they are.
                foreach (var match in Regex.Matches(text, string.Format(groupVar, AirVars)).OfType<Match>())
                {
                    text = text.Replace(match.Value, "%PNR.AIR." + match.Groups[groupVarName].Value + "%");
                }

                return text;
            }

            if (SegmentHelper.HotelSegments.Contains(cntxt))
            {
                foreach (var match in Regex.Matches(text, string.Format(groupVar, HotelVars)).OfType<Match>())
                {
                    text = text.Replace(match.Value, "%PNR.HOTEL." + match.Groups[groupVarName].Value + "%");
                }

                return text;
            }

            if (SegmentHelper.CarSegments.Contains(cntxt))
            {
                foreach (var match in Regex.Matches(text, string.Format(groupVar, CarVars)).OfType<Match>())
                {
                    text = text.Replace(match.Value, "%PNR.CAR." + match.Groups[groupVarName].Value + "%");
                }

                return text;
            }

            if (SegmentHelper.TurSegments.Contains(cntxt))
            {
                foreach (var match in Regex.Matches(text, string.Format(groupVar, TurVars)).OfType<Match>())
                {
                    text = text.Replace(match.Value, "%PNR.TUR." + match.Groups[groupVarName].Value + "%");
                }

                return text;
            }

            if (SegmentHelper.SurSegments.Contains(cntxt))
            {
                foreach (var match in Regex.Matches(text, string.Format(groupVar, SurVars)).OfType<Match>())
                {
                    text = text.Replace(match.Value, "%PNR.SUR." + match.Groups[groupVarName].Value + "%");
                }

                return text;
            }

            // A context found in none of the segment lists leaves the text unchanged.
            return text;
        }
    }
}
