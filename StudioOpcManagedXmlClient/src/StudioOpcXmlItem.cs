using System;

namespace StudioOpcManaged.XmlClient
{
    /// <summary>
    /// One item slot of a group: the server item (ItemPath), or one element of an array item.
    /// </summary>
    public class StudioOpcXmlItem
    {
        public StudioOpcXmlItem(string itemPath, int arrayIndex, bool active, int itemIndex, string startingNode)
        {
            ItemPath = itemPath;
            ArrayIndex = arrayIndex;
            Active = active;
            ItemIndex = itemIndex;
        }

        public string ItemPath { get; private set; }

        public int ArrayIndex { get; private set; }

        public int ItemIndex { get; private set; }

        public bool Active { get; set; }

        /// <summary>
        /// Null until a read learns the item's type.
        /// </summary>
        public Type DataType { get; set; }

        /// <summary>
        /// The whole array last read, for writes to one of its elements.
        /// </summary>
        public object ArrayValue { get; set; }

        public bool IsArray
        {
            get { return ArrayIndex >= 0; }
        }
    }
}
