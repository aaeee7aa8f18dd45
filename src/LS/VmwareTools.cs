/*
 * Turns raw VMware Tools status codes into readable text for display, with one method for each
 * kind of status. Each method lowercases the input with the current culture and trims it before
 * matching, and returns "n/a" for null or unrecognized codes.
 */
using System;
namespace LS
{
    public static class VmwareTools
    {
        /// <summary>
        /// Returns nicely formatted tool status
        /// </summary>
        public static string ToolsStatus(string value)
        {
            // Null becomes empty, so the switch below cannot throw and falls through to the "n/a"
            // default.
            if (value == null)
                value = string.Empty;
            switch (value.ToLower().Trim())
            {
                case "warn": return "VMware Tools not running";
                case "old": return "VMware Tools not the latest version";
                case "ok": return "VMware Tools OK";
                case "unknown": return "VMware Tools status unknown";
                default: return "n/a";
            }
        }
        /// <summary>
        /// Returns nicely formatted tool running-status
        /// </summary>
        public static string ToolsRunningStatus(string value)
        {
            if (value == null)
                value = string.Empty;
            switch (value.ToLower().Trim())
            {
                // This maps to the same text that "warn" gives in ToolsStatus.
                case "notrunning": return "VMware Tools not running";
                case "ok": return "VMware Tools OK";
                case "unknown": return "VMware Tools status unknown";
                default: return "n/a";
            }
        }
        /// <summary>
        /// Returns nicely formatted tool version status
        /// </summary>
        public static string ToolsVersionStatus(string value)
        {
            if (value == null)
                value = string.Empty;
            switch (value.ToLower().Trim())
            {
                // This gives the same message as "old" in ToolsStatus.
                case "oldversion": return "VMware Tools not the latest version";
                case "ok": return "VMware Tools OK";
                // Only this method recognizes a guest-managed version.
                case "guestmanaged": return "Guest is managing own version";
                case "unknown": return "VMware Tools version unknown";
                default: return "n/a";
            }
        }
    }
}
