/*
 * Extends the partial Message class with alert format strings, the text for two kinds of alert,
 * and a title chosen from the tag.
 */
using System;

namespace eCard.Models.PushNotification
{
    public partial class Message
    {
        public static readonly string UpdatedAlertFormat = "requestUpdated|{0}|requestUpdated_noAction|{1}";
        public static readonly string NewAlertFormat = "requestCreated|{0}|requestCreated_noAction|{1}";

        public Message()
        {
        }

        public string FromAlert { get; set; }
        public string FromNoAction { get; set; }

        /// <summary>
        /// License-request tags give FromNoAction, user tags give FromAlert, and any other tag is
        /// returned unchanged. Tag must be non-null, or StartsWith throws.
        /// </summary>
        private object SelectTitle()
        {
            if (Tag.StartsWith(LicenseRequestTagFormat))
            {
                return FromNoAction;
            }
            
            if (Tag.StartsWith(UserTagFormat))
            {
                return FromAlert;
            }
            
            return Tag;
        }
    }
}
