// Stand-in for the OPC XML-DA client library's data types (the XML-DA 1.0 message shapes the
// client uses), public fields only.
using System;
using System.Xml;

namespace xmldanet.xmlda
{
    public enum serverState { running, failed, noConfig, suspended, test, commFault }

    public enum qualityBits
    {
        bad, badConfigurationError, badNotConnected, badDeviceFailure, badSensorFailure, badLastKnownValue,
        badCommFailure, badOutOfService, badWaitingForInitialData, uncertain, uncertainLastUsableValue,
        uncertainSensorNotAccurate, uncertainEUExceeded, uncertainSubNormal, good, goodLocalOverride
    }

    public enum browseFilter { all, branch, item }

    public class ReplyBase { public serverState ServerState; }
    /// <summary>
    /// ServerStatus here has no members, and OPCError below has only Text. In XML-DA the status
    /// carries fields such as the start time and product version, and an error also carries its ID.
    /// </summary>
    public class ServerStatus { }

    public class RequestOptions
    {
        public bool ReturnErrorText = true, ReturnDiagnosticInfo, ReturnItemTime, ReturnItemPath, ReturnItemName;
        public string ClientRequestHandle;
    }

    public class ReadRequestItemList { public ReadRequestItem[] Items; public int MaxAge; }
    public class ReadRequestItem { public string ItemName, ClientItemHandle; public int MaxAge; public bool MaxAgeSpecified; }
    public class ReplyItemList { public ItemValue[] Items; }

    public class ItemValue
    {
        public object Value;
        public OPCQuality Quality;
        public string ItemName, ClientItemHandle;
        public DateTime Timestamp;
        public bool TimestampSpecified;
        public XmlQualifiedName ResultID;
    }

    public class OPCQuality { public qualityBits QualityField = qualityBits.good; }
    public class OPCError { public string Text; }
    public class WriteRequestItemList { public ItemValue[] Items; }

    public class SubscribeRequestItemList
    {
        public SubscribeRequestItem[] Items;
        public float Deadband;
        public int RequestedSamplingRate;
        public bool DeadbandSpecified, RequestedSamplingRateSpecified, EnableBuffering, EnableBufferingSpecified;
    }

    public class SubscribeRequestItem { public string ItemName, ClientItemHandle; }
    public class SubscribeReplyItemList { public SubscribeItemValue[] Items; public int RevisedSamplingRate; public bool RevisedSamplingRateSpecified; }
    public class SubscribeItemValue { public ItemValue ItemValue; }
    public class SubscribePolledRefreshReplyItemList { public ItemValue[] Items; public string SubscriptionHandle; }
    public class BrowseElement { public string Name, ItemName; }
}

namespace Opc.Da
{
    /// <summary>
    /// The OPC DA quality codes.
    /// </summary>
    public enum qualityBits
    {
        bad = 0x00, badConfigurationError = 0x04, badNotConnected = 0x08, badDeviceFailure = 0x0C,
        badSensorFailure = 0x10, badLastKnownValue = 0x14, badCommFailure = 0x18, badOutOfService = 0x1C,
        badWaitingForInitialData = 0x20, uncertain = 0x40, uncertainLastUsableValue = 0x44,
        uncertainSensorNotAccurate = 0x50, uncertainEUExceeded = 0x54, uncertainSubNormal = 0x58,
        good = 0xC0, goodLocalOverride = 0xD8
    }
}
