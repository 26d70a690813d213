/*
 * Three end-transaction kinds; short member names map to longer display text in Description
 * attributes.
 */
using System.ComponentModel;

namespace SmartButtons.Models
{
    /// <summary>
    /// Type of End Transact
    /// </summary>
    public enum EndTransactionType
    {
        [Description("End Transact and retrieve (ER)")]
        R,
        [Description("Normal End Transact (E)")]
        E,
        [Description("Send to queue (QEB)")]
        QorP
    }
}
