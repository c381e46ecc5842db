/*
 * Flags for relating sent email; RelateSender | RelateRecipients is 3, and the later names are
 * aliases.
 */
using System;

namespace MesaUtilities
{
    [Flags]
    public enum RelateAction
    {
        RelateNone = 0,
        RelateSender = 1,
        RelateRecipients = 2,
        None = RelateNone,
        SentEmailsFromSender = RelateSender,
        SentEmailsToRecipients = RelateRecipients
    }
}
