/*
 * Replaces the RadDateTimePicker's own text parsing with DateTime.TryParse on the lower-cased
 * input, using the current culture's date formats.
 */
using System;
using Telerik.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Behaviours
{
    public class ParseDateTimeBehaviour : System.Windows.Interactivity.Behavior<RadDateTimePicker>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.ParseDateTimeValue += ParseDateTimeValue;
        }

        private void ParseDateTimeValue(object sender, ParseDateTimeEventArgs args)
        {
            DateTime dateValue;

            // ToLower also follows the current culture; any text TryParse rejects is reported as a
            // failed parse with a null Result.
            if (DateTime.TryParse(args.TextToParse.ToLower(), out dateValue))
            {
                args.IsParsingSuccessful = true;
                args.Result = dateValue;
            }
            else
            {
                args.IsParsingSuccessful=false;
                args.Result = null;
            }
        }
    }
}
