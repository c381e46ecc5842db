using System;
using Microsoft.Office.Interop.Outlook;

namespace DormeNo
{
    /// <summary>
    /// The add-in's custom fields on Outlook mail items (user properties).
    /// </summary>
    public static class OutlookUtils
    {
        public enum CBUserProperties
        {
            Flag,
            Contact,
            ServerId,
            BilledDate,
            EmailProcessing,
            BillingProcessing
        }

        /// <summary>
        /// The name of the user property that holds the field.
        /// </summary>
        public static string GetPropertyKey(CBUserProperties property)
        {
            return "CB" + property.ToString();
        }

        /// <summary>
        /// Sets the field, adding it to the item first when it has none; numbers are stored as
        /// numbers, everything else as text.
        /// </summary>
        public static void SetUserProperty(MailItem mailItem, CBUserProperties property, object value)
        {
            string key = GetPropertyKey(property);
            UserProperty userProperty = mailItem.UserProperties.Find(key);
            if (userProperty == null)
            {
                OlUserPropertyType type = value is int ? OlUserPropertyType.olNumber : OlUserPropertyType.olText;
                userProperty = mailItem.UserProperties.Add(key, type);
            }
            userProperty.Value = value;
        }

        public static bool UserPropertyExists(MailItem mailItem, CBUserProperties property)
        {
            return mailItem.UserProperties.Find(GetPropertyKey(property)) != null;
        }

        /// <summary>
        /// The field as text; empty when the item does not have it.
        /// </summary>
        public static string GetUserPropertyString(MailItem mailItem, CBUserProperties property)
        {
            UserProperty userProperty = mailItem.UserProperties.Find(GetPropertyKey(property));
            if (userProperty == null || userProperty.Value == null)
                return string.Empty;
            return Convert.ToString(userProperty.Value);
        }

        /// <summary>
        /// The field as a number; 0 when the item does not have it or it holds no number.
        /// </summary>
        public static int GetUserPropertyInt(MailItem mailItem, CBUserProperties property)
        {
            int value;
            TryGetUserPropertyInt(mailItem, property, out value);
            return value;
        }

        /// <summary>
        /// False when the item does not have the field or it holds no number.
        /// </summary>
        public static bool TryGetUserPropertyInt(MailItem mailItem, CBUserProperties property, out int value)
        {
            value = 0;
            UserProperty userProperty = mailItem.UserProperties.Find(GetPropertyKey(property));
            if (userProperty == null || userProperty.Value == null)
                return false;
            return int.TryParse(Convert.ToString(userProperty.Value), out value);
        }
    }
}
