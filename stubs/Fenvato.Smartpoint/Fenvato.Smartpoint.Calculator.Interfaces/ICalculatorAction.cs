// Stand-in for the host's calculator action (a caption the agent clicks).
namespace Fenvato.Smartpoint.Calculator.Interfaces
{
    public interface ICalculatorAction
    {
        string Caption { get; set; }
    }
}
