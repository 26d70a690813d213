// Stand-in for the host's calculator lines: a shopping option and the actions offered with it.
using System.Collections.Generic;
using System.Windows.Input;
using Fenvato.Smartpoint.Calculator.Interfaces;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels;

namespace Fenvato.Smartpoint.Calculator.Models
{
    public class CalculatorSingleActionModel : ICalculatorAction
    {
        public string Caption { get; set; }
        public ICommand Command { get; set; }
    }

    public class CalculatorMultipleActionModel : ICalculatorAction
    {
        public string Caption { get; set; }
        public List<CalculatorSingleActionModel> Commands { get; set; }
    }

    public class CalculatorAirShopLineModel
    {
        public CalculatorAirShopLineModel(ShoppingOptionViewModelBase option, List<ICalculatorAction> actions)
        {
            Option = option;
            Actions = actions;
        }

        public ShoppingOptionViewModelBase Option { get; }
        public List<ICalculatorAction> Actions { get; }
    }

    public class CalculatorLineModel
    {
        public CalculatorLineModel(CalculatorAirShopLineModel airShopLine)
        {
            AirShopLine = airShopLine;
        }

        public CalculatorAirShopLineModel AirShopLine { get; }
    }
}
