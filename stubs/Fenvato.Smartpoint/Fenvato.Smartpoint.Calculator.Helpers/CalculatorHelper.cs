// Stand-in for the host's fare calculator helper: the id of this session's calculator and the lines it shows.
using System;
using System.Collections.Generic;
using Fenvato.Smartpoint.Calculator.Models;

namespace Fenvato.Smartpoint.Calculator.Helpers
{
    public class CalculatorHelper
    {
        private readonly string calculatorId = Guid.NewGuid().ToString("N");

        public static CalculatorHelper Instance { get; } = new CalculatorHelper();

        public string GetCalculatorId() => calculatorId;

        public List<CalculatorLineModel> Lines { get; } = new List<CalculatorLineModel>();

        public bool IsWindowShown { get; private set; }

        public void AddLineToCalculator(CalculatorLineModel line) => Lines.Add(line);

        public void ShowWindow() => IsWindowShown = true;
    }
}
