/*
 * Extends the shared shopping segment view model with policy and risk indicators and a command
 * that shows or hides the aircraft type. The constructor copies both indicator view models from
 * the helper only when it is a PolicyShoppingSegmentHelper; otherwise they stay null until
 * assigned. Their setters raise change notifications so bound views refresh. The equipment command
 * flips ShowEquipment, then rebuilds PropertiesInformation from the new flag.
 */
namespace Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.ViewModels;

using System.Text;
using Fenvato.MvvmHelper;
using Fenvato.Smartpoint.Enterprise.Highlighting.ViewModels;
using Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Helpers;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.Helpers;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels;

public class PolicyShoppingSegmentViewModel : ShoppingSegmentViewModel
{
    public PolicyShoppingSegmentViewModel(ShoppingSegmentHelper segmentHelper) : base(segmentHelper)
    {
        if (segmentHelper is PolicyShoppingSegmentHelper)
        {
            this.PolicyIndicatorViewModel = (segmentHelper as PolicyShoppingSegmentHelper).PolicyIndicatorViewModel;
            this.RiskIndicatorViewModel = (segmentHelper as PolicyShoppingSegmentHelper).RiskIndicatorViewModel;
        }

    }

    private PolicyIndicatorViewModel policyIndicatorsViewModel;

    public PolicyIndicatorViewModel PolicyIndicatorViewModel
    {
        get { return policyIndicatorsViewModel; }
        set
        {
            policyIndicatorsViewModel = value;
            this.OnPropertyChanged(nameof(this.PolicyIndicatorViewModel));
        }
    }

    private RiskIndicatorViewModel riskIndicatorsViewModel;

    public RiskIndicatorViewModel RiskIndicatorViewModel
    {
        get { return riskIndicatorsViewModel; }
        set
        {
            riskIndicatorsViewModel = value;
            this.OnPropertyChanged(nameof(this.RiskIndicatorViewModel));
        }
    }

    #region Commands

    private RelayCommand showEquipmentCommand;

    public RelayCommand ShowEquipmentCommand
    {
        // Created on first read and then reused, so every binding gets the same command instance.
        get { return showEquipmentCommand ?? (showEquipmentCommand = new RelayCommand(x => this.ToggleEquipmentDescription())); }
    }

    private void ToggleEquipmentDescription()
    {
        // The flag must flip before the rebuild, because SetPropertiesInformation reads it to
        // decide what to show.
        this.ShowEquipment = !this.ShowEquipment;
        this.SetPropertiesInformation();
    }
    #endregion
    /// <summary>
    /// Overwrites PropertiesInformation completely: the upper-cased aircraft followed by a line
    /// break when equipment is shown, an empty string when it is hidden.
    /// </summary>
    private void SetPropertiesInformation()
    {
        var propertiesInformation = new StringBuilder();
        if (this.ShowEquipment) propertiesInformation.AppendLine(this.Aircraft.ToUpper());
        this.PropertiesInformation = propertiesInformation.ToString();
    }
}
