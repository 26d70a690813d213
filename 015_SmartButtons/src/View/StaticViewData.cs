/*
 * Exposes every value of five model enums as arrays, for views to use as binding sources such as
 * option lists.
 */
using SmartButtons.Models;
using System;

namespace SmartButtons.View
{
    public static class StaticViewData
    {
        /// <summary>
        /// Enum.GetValues runs on each access, so each read returns a new array.
        /// </summary>
        public static TriggerType[] TriggerTypes => (TriggerType[])Enum.GetValues(typeof(TriggerType));
        public static CommandMatchType[] CommandMatchTypes => (CommandMatchType[])Enum.GetValues(typeof(CommandMatchType));
        public static HandleActionType[] SelectedHandleActionTypes => (HandleActionType[])Enum.GetValues(typeof(HandleActionType));
        public static EndTransactionType[] EndTransactionTypes => (EndTransactionType[])Enum.GetValues(typeof(EndTransactionType));
        public static TextBoxValidationType[] TextboxValidationTypes => (TextBoxValidationType[])Enum.GetValues(typeof(TextBoxValidationType));
    }
}
