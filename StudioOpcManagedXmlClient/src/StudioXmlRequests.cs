using System.Threading;

namespace StudioOpcManaged.XmlClient
{
    /// <summary>
    /// A read the worker runs for one group; Completed is signalled once it has been issued, with
    /// Status holding its result.
    /// </summary>
    public class StudioXmlReadRequest
    {
        public int Group;
        public int MaxItemsPerRead;
        public int MaxAging;
        public bool Async;
        public ManualResetEvent Completed = new ManualResetEvent(false);
        public IStudioOpcStatus Status;
    }

    /// <summary>
    /// A write of values to a group's item slots, run by the worker like a read.
    /// </summary>
    public class StudioXmlWriteRequest
    {
        public int Group;
        public int MaxItemsPerWrite;
        public int[] items;
        public OpcValue[] values;
        public bool Async;
        public ManualResetEvent Completed = new ManualResetEvent(false);
        public IStudioOpcStatus Status;
    }
}
