/*
 * Serves the client's localized texts by name: every property asks one shared ResourceManager for
 * the entry whose key equals the property's name, and returns that text without caching it. The
 * manager is built on the first property read and kept in a static field, so all later lookups
 * reuse it. No culture is ever set here, so each lookup follows the calling thread's UI culture at
 * the moment of the read.
 */
namespace StudioOpcManaged.XmlClient
{
    /// <summary>
    /// The client's texts (Strings.resx); each text takes as many arguments as its call sites
    /// pass.
    /// </summary>
    internal class Strings
    {
        /// <summary>
        /// Null until the ResourceManager getter first runs, then holds that manager for the rest
        /// of the process. Every text property depends on it through that getter, never through
        /// this field directly.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Nothing shown assigns this, so it stays null. A null culture makes GetString use the
        /// current thread's CurrentUICulture, trying a matching satellite resource set first and
        /// then falling back to the neutral resources embedded in this assembly.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Lazily creates the manager that all the text properties share, so the first text read
        /// pays the cost of setting up the lookup.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // A reference check, so the manager is created only while the field is still null.
                // Once created, it is handed back unchanged on every later call.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // The base name must match the embedded resource's manifest name, which is
                    // namespace plus file name. If it does not, the first GetString call throws
                    // MissingManifestResourceException rather than returning null. The assembly
                    // passed here is the one that holds the neutral resources.
                    resourceMan = new global::System.Resources.ResourceManager("StudioOpcManaged.XmlClient.Strings", typeof(Strings).Assembly);
                }
                // The same instance is returned on every later call, so any resource sets it has
                // loaded are reused across all the text properties.
                return resourceMan;
            }
        }

        internal static string AddGroupException
        {
            // Each property passes its own name as the key. Renaming a property without changing
            // its string, or the other way round, leaves them out of step. GetString returns null
            // when no resource set has the key, and callers then receive null.
            get { return ResourceManager.GetString("AddGroupException", resourceCulture); }
        }

        internal static string CancelSubscriptionException
        {
            get { return ResourceManager.GetString("CancelSubscriptionException", resourceCulture); }
        }

        internal static string CancelledSubscription
        {
            get { return ResourceManager.GetString("CancelledSubscription", resourceCulture); }
        }

        internal static string CancellingSubscription
        {
            get { return ResourceManager.GetString("CancellingSubscription", resourceCulture); }
        }

        internal static string CheckConnectionStateException
        {
            get { return ResourceManager.GetString("CheckConnectionStateException", resourceCulture); }
        }

        internal static string CompleteReadException
        {
            get { return ResourceManager.GetString("CompleteReadException", resourceCulture); }
        }

        internal static string Connected
        {
            // The lookup runs on every read, so if the thread's UI culture changes between two
            // reads, the second read can return the text in a different language.
            get { return ResourceManager.GetString("Connected", resourceCulture); }
        }

        internal static string Connecting
        {
            get { return ResourceManager.GetString("Connecting", resourceCulture); }
        }

        internal static string ConvertTypeException
        {
            get { return ResourceManager.GetString("ConvertTypeException", resourceCulture); }
        }

        internal static string ConvertTypeGroupException
        {
            get { return ResourceManager.GetString("ConvertTypeGroupException", resourceCulture); }
        }

        internal static string CreatedSubscription
        {
            get { return ResourceManager.GetString("CreatedSubscription", resourceCulture); }
        }

        internal static string CreatingSubscription
        {
            get { return ResourceManager.GetString("CreatingSubscription", resourceCulture); }
        }

        internal static string Disconnected
        {
            get { return ResourceManager.GetString("Disconnected", resourceCulture); }
        }

        internal static string Disconnecting
        {
            get { return ResourceManager.GetString("Disconnecting", resourceCulture); }
        }

        internal static string DuplicateGroup
        {
            get { return ResourceManager.GetString("DuplicateGroup", resourceCulture); }
        }

        internal static string EnableGroupException
        {
            get { return ResourceManager.GetString("EnableGroupException", resourceCulture); }
        }

        internal static string EnableInvalidGroup
        {
            get { return ResourceManager.GetString("EnableInvalidGroup", resourceCulture); }
        }

        internal static string EndConnectionError
        {
            get { return ResourceManager.GetString("EndConnectionError", resourceCulture); }
        }

        internal static string Errormessage
        {
            // The key's casing must match the resx entry exactly, because a ResourceManager
            // compares keys case-sensitively unless IgnoreCase is set, and it is not set here.
            get { return ResourceManager.GetString("Errormessage", resourceCulture); }
        }

        internal static string ExceptionBrowse
        {
            get { return ResourceManager.GetString("ExceptionBrowse", resourceCulture); }
        }

        internal static string Exceptionmessage
        {
            get { return ResourceManager.GetString("Exceptionmessage", resourceCulture); }
        }

        internal static string GetStatus
        {
            get { return ResourceManager.GetString("GetStatus", resourceCulture); }
        }

        internal static string GroupDisabled
        {
            get { return ResourceManager.GetString("GroupDisabled", resourceCulture); }
        }

        internal static string GroupItemException
        {
            get { return ResourceManager.GetString("GroupItemException", resourceCulture); }
        }

        internal static string InvalidGroup
        {
            get { return ResourceManager.GetString("InvalidGroup", resourceCulture); }
        }

        internal static string InvalidResponse
        {
            get { return ResourceManager.GetString("InvalidResponse", resourceCulture); }
        }

        internal static string InvalidServerSubscriptionHandle
        {
            get { return ResourceManager.GetString("InvalidServerSubscriptionHandle", resourceCulture); }
        }

        internal static string Invalidservername
        {
            get { return ResourceManager.GetString("Invalidservername", resourceCulture); }
        }

        internal static string OpcConfigException
        {
            get { return ResourceManager.GetString("OpcConfigException", resourceCulture); }
        }

        internal static string PerformReadException
        {
            get { return ResourceManager.GetString("PerformReadException", resourceCulture); }
        }

        internal static string PingError
        {
            get { return ResourceManager.GetString("PingError", resourceCulture); }
        }

        internal static string ReadArrayError
        {
            get { return ResourceManager.GetString("ReadArrayError", resourceCulture); }
        }

        internal static string ReadConnectionrException
        {
            // The key string is spelled exactly as the resx entry is. Changing the spelling in
            // only one of the two places makes this return null.
            get { return ResourceManager.GetString("ReadConnectionrException", resourceCulture); }
        }

        internal static string ReadError
        {
            get { return ResourceManager.GetString("ReadError", resourceCulture); }
        }

        internal static string ReadException
        {
            get { return ResourceManager.GetString("ReadException", resourceCulture); }
        }

        internal static string ReadGroupException
        {
            get { return ResourceManager.GetString("ReadGroupException", resourceCulture); }
        }

        internal static string ReadInvalidGroup
        {
            get { return ResourceManager.GetString("ReadInvalidGroup", resourceCulture); }
        }

        internal static string ReadItem
        {
            get { return ResourceManager.GetString("ReadItem", resourceCulture); }
        }

        internal static string ReadItemArray
        {
            get { return ResourceManager.GetString("ReadItemArray", resourceCulture); }
        }

        internal static string ReadRequestCancelled
        {
            get { return ResourceManager.GetString("ReadRequestCancelled", resourceCulture); }
        }

        internal static string ReadStatus
        {
            get { return ResourceManager.GetString("ReadStatus", resourceCulture); }
        }

        internal static string ReadStatusFailedToAllItems
        {
            // Like every property here, this returns the raw resource text, and any placeholders
            // in it are filled in by the callers.
            get { return ResourceManager.GetString("ReadStatusFailedToAllItems", resourceCulture); }
        }

        internal static string ReadStatusFailedToOneItem
        {
            get { return ResourceManager.GetString("ReadStatusFailedToOneItem", resourceCulture); }
        }

        internal static string Reading
        {
            get { return ResourceManager.GetString("Reading", resourceCulture); }
        }

        internal static string RemoveInvalidGroup
        {
            get { return ResourceManager.GetString("RemoveInvalidGroup", resourceCulture); }
        }

        internal static string RemovegroupException
        {
            // Casing differs from the neighbouring keys, but lookup needs only an exact match with
            // the resx entry, so this key is kept as it stands.
            get { return ResourceManager.GetString("RemovegroupException", resourceCulture); }
        }

        internal static string RevisedPublishRate
        {
            get { return ResourceManager.GetString("RevisedPublishRate", resourceCulture); }
        }

        internal static string ServerConnection
        {
            get { return ResourceManager.GetString("ServerConnection", resourceCulture); }
        }

        internal static string SetActiveException
        {
            get { return ResourceManager.GetString("SetActiveException", resourceCulture); }
        }

        internal static string SetActiveInvalidGroup
        {
            get { return ResourceManager.GetString("SetActiveInvalidGroup", resourceCulture); }
        }

        internal static string SetActiveInvalidItem
        {
            get { return ResourceManager.GetString("SetActiveInvalidItem", resourceCulture); }
        }

        internal static string SetConfigException
        {
            get { return ResourceManager.GetString("SetConfigException", resourceCulture); }
        }

        internal static string SetItem
        {
            get { return ResourceManager.GetString("SetItem", resourceCulture); }
        }

        internal static string SetItemException
        {
            get { return ResourceManager.GetString("SetItemException", resourceCulture); }
        }

        internal static string SetItemInvalidGroup
        {
            get { return ResourceManager.GetString("SetItemInvalidGroup", resourceCulture); }
        }

        internal static string SetSubscriptionException
        {
            get { return ResourceManager.GetString("SetSubscriptionException", resourceCulture); }
        }

        internal static string SetSubscriptionInvalidGroup
        {
            get { return ResourceManager.GetString("SetSubscriptionInvalidGroup", resourceCulture); }
        }

        internal static string Studioopc
        {
            // Fetched on each read like the others. Holding on to the result keeps whichever
            // culture was in effect when it was read.
            get { return ResourceManager.GetString("Studioopc", resourceCulture); }
        }

        internal static string SubScribeItem
        {
            get { return ResourceManager.GetString("SubScribeItem", resourceCulture); }
        }

        internal static string SubscribeCreateError
        {
            get { return ResourceManager.GetString("SubscribeCreateError", resourceCulture); }
        }

        internal static string SubscribeError
        {
            get { return ResourceManager.GetString("SubscribeError", resourceCulture); }
        }

        internal static string SubscriptionError
        {
            get { return ResourceManager.GetString("SubscriptionError", resourceCulture); }
        }

        internal static string Subscriptionstatus
        {
            get { return ResourceManager.GetString("Subscriptionstatus", resourceCulture); }
        }

        internal static string WriteError
        {
            get { return ResourceManager.GetString("WriteError", resourceCulture); }
        }

        internal static string WriteException
        {
            get { return ResourceManager.GetString("WriteException", resourceCulture); }
        }

        internal static string WriteGroupException
        {
            get { return ResourceManager.GetString("WriteGroupException", resourceCulture); }
        }

        internal static string WriteInvalidGroup
        {
            get { return ResourceManager.GetString("WriteInvalidGroup", resourceCulture); }
        }

        internal static string WriteItem
        {
            get { return ResourceManager.GetString("WriteItem", resourceCulture); }
        }

        internal static string WriteRequestCancelled
        {
            get { return ResourceManager.GetString("WriteRequestCancelled", resourceCulture); }
        }

        internal static string WriteStatus
        {
            get { return ResourceManager.GetString("WriteStatus", resourceCulture); }
        }

        internal static string WriteStatusFailedToAllItems
        {
            get { return ResourceManager.GetString("WriteStatusFailedToAllItems", resourceCulture); }
        }

        internal static string WriteStatusFailedToOneItem
        {
            get { return ResourceManager.GetString("WriteStatusFailedToOneItem", resourceCulture); }
        }

        internal static string Writing
        {
            // The final lookup follows the same rule as the rest: the key equals the property
            // name, and a null culture means the thread's UI culture is used.
            get { return ResourceManager.GetString("Writing", resourceCulture); }
        }
    }
}
