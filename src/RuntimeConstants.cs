/*
 * Build-time settings: resource URL prefixes, a product id, server query paths built from that id,
 * and feature flags. The paths join PID at compile time, so changing PID changes the license,
 * highscore and data queries together.
 */
namespace Bionic
{
    public class RuntimeConstants
    {
        public const string SCRATCHPAD_URL = "scratchpad:///0;pos=";
        public const string RESOURCE_URL = "resource:///";
        public const string PID = "051";
        public const bool DEBUG = false;

        public const bool SUBSCRIPTION_BASED = true;
        public const string LICENSE_URL = "check.php?uid=UIDREQUEST&pid=" + PID;
        public const string HIGHSCORE_URL = "highscore.php?uid=UIDREQUEST&pid=" + PID;
        public const string DATA_URL = "app.php?uid=UIDREQUEST&a=" + PID + "&b=3&c=";
        public const bool NEEDS_IDENTIFY = false;
        public const bool HAS_EXTERNAL_LINK = false;
        public const string EXTERNAL_LINK = "http://portal.example";
        public const bool DISPLAY_EXTERNAL_LINK = false;
        public const string EXTERNAL_LINK_TEXT = "Go to the video games section of the portal";
    }
}
