// Stand-in for the host's fare calculator helper: the id of this session's calculator.
using System;

namespace Fenvato.Smartpoint.Calculator.Helpers
{
    public class CalculatorHelper
    {
        private readonly string calculatorId = Guid.NewGuid().ToString("N");

        public static CalculatorHelper Instance { get; } = new CalculatorHelper();

        public string GetCalculatorId() => calculatorId;
    }
}
