/*
 * Keeps per-user settings for card mode and access, the multiuser monitor and LXI search, each
 * stored under its property's name in the ApplicationSettingsBase indexer. Every getter casts the
 * stored object back to the property's type. Values not yet set come from the DefaultSettingValue
 * strings, converted to that type. All callers share one instance through Default, so reads and
 * writes from any window reach the same values.
 */
using System.Configuration;

namespace SFPParentWindow.Properties
{
    /// <summary>
    /// User settings of the program, kept between runs with Save().
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized; it is
        /// created once, when the class is first used.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        #region SFP mode and card access

        /// <summary>
        /// Mode selected at start: 0 Demo, 1 PXI, 2 LXI.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int SFPModeIndex
        {
            // The key string must match the property name exactly, since the indexer looks
            // settings up by that name; the unboxing cast needs the stored value to be an int.
            get { return (int)this["SFPModeIndex"]; }
            set { this["SFPModeIndex"] = value; }
        }

        /// <summary>
        /// Address of the last LXI card opened.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string IPAddress
        {
            get { return (string)this["IPAddress"]; }
            set { this["IPAddress"] = value; }
        }

        /// <summary>
        /// Index of the access type of the last LXI card opened.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int LXIAccessTypeDefaultIndex
        {
            get { return (int)this["LXIAccessTypeDefaultIndex"]; }
            set { this["LXIAccessTypeDefaultIndex"] = value; }
        }

        #endregion

        #region Multiuser monitor

        /// <summary>
        /// Monitor delay in milliseconds, at least 50.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1000")]
        public double MonitorDelay
        {
            get { return (double)this["MonitorDelay"]; }
            set { this["MonitorDelay"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool MonitorIsEnabled
        {
            get { return (bool)this["MonitorIsEnabled"]; }
            set { this["MonitorIsEnabled"] = value; }
        }

        #endregion

        #region LXI search

        /// <summary>
        /// The default is the limited broadcast address, which reaches every host on the local
        /// segment; SearchLxi passes it with the echo port and timeout to LxiDiscovery.Search.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("255.255.255.255")]
        public string BroadcastAddress
        {
            get { return (string)this["BroadcastAddress"]; }
            set { this["BroadcastAddress"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("9999")]
        public int BroadcastEchoPort
        {
            get { return (int)this["BroadcastEchoPort"]; }
            set { this["BroadcastEchoPort"] = value; }
        }

        /// <summary>
        /// Broadcast echo timeout in milliseconds.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1000")]
        public int BroadcastEchoTimeout
        {
            get { return (int)this["BroadcastEchoTimeout"]; }
            set { this["BroadcastEchoTimeout"] = value; }
        }

        /// <summary>
        /// 111 is the standard port of the ONC RPC port mapper.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("111")]
        public int RPCPort
        {
            get { return (int)this["RPCPort"]; }
            set { this["RPCPort"] = value; }
        }

        /// <summary>
        /// Kept apart from BroadcastEchoPort, though both default to 9999, so the two can be
        /// changed separately.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("9999")]
        public int DirectEchoPort
        {
            get { return (int)this["DirectEchoPort"]; }
            set { this["DirectEchoPort"] = value; }
        }

        /// <summary>
        /// Direct echo timeout in milliseconds.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1000")]
        public int DirectEchoTimeout
        {
            get { return (int)this["DirectEchoTimeout"]; }
            set { this["DirectEchoTimeout"] = value; }
        }

        #endregion
    }
}
