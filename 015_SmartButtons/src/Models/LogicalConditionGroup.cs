/*
 * Stores one condition expression together with the logical operator that joins it to the next
 * condition; the constructor trims the text and strips one pair of outer parentheses.
 */
using System;
using System.Linq;
using SmartButtons.Classes;

namespace SmartButtons.Models
{
    public class LogicalConditionGroup
    {
        public static readonly string[] PossibleSplitOperators = { "==", "!=", ">=", "<=", ">", "<" };

        public LogicalConditionGroup(string exp, LogicalOperator o)
        {
            LogicalOperator = o;

            exp = exp.Trim();
            // Example: " (a == 1) " becomes "a == 1".
            if (exp.StartsWith("(") && exp.EndsWith(")"))
            {
                exp = exp.TrimFirstCharacter().TrimLastCharacter();
            }

            Expression = exp;
        }

        public string Expression { get; set; }

        public LogicalOperator LogicalOperator
        {
            get; set;
        }

        public bool IsGroup
        {
            get
            {
                // The upper-cased text is split on " AND " or " OR ", so matching ignores case.
                // IsGroup is true only with at least two parts that each contain a comparison
                // operator: "A==1 and B>2" gives true and "A==1" gives false.
                var parts = Expression.ToUpper().Split(new[] { " AND ", " OR " }, StringSplitOptions.RemoveEmptyEntries);
                return parts.All(p => PossibleSplitOperators.Any(p.Contains)) && parts.Length > 1;
            }
        }

        public override string ToString()
        {
            // NOT_FOUND adds no suffix. Other operators append their enum name between spaces.
            return Expression + (LogicalOperator == LogicalOperator.NOT_FOUND ? string.Empty : $" {LogicalOperator} ");
        }
    }
}
