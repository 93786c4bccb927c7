namespace MobileAccessConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// The Mobile Access configuration: the alarm grid's columns and the tree of areas, each with
    /// its process values, alarm filter and screens. Read as DataContract XML.
    /// </summary>
    [DataContract]
    public class Configuration
    {
        [DataMember]
        public GlobalSettings GlobalSettings { get; set; }

        [DataMember]
        public AreaNode RootArea { get; set; }
    }

    [DataContract]
    public class GlobalSettings
    {
        [DataMember]
        public List<AlarmColumn> AlarmAvailableColumns { get; set; }

        [DataMember]
        public List<AlarmColumn> AlarmColumns { get; set; }
    }

    /// <summary>
    /// One column of the alarm grid: Name is the camel-cased AlarmItem property it shows.
    /// </summary>
    [DataContract]
    public class AlarmColumn
    {
        [DataMember]
        public string Label { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    [DataContract]
    public class AreaNode
    {
        [DataMember]
        public Alarm Alarm { get; set; }

        [DataMember]
        public List<AreaNode> Children { get; set; }

        [DataMember]
        public string Label { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public List<ProcessValue> ProcessValues { get; set; }

        [DataMember]
        public List<string> Screens { get; set; }
    }

    [DataContract]
    public class ProcessValue
    {
        [DataMember]
        public string TagName { get; set; }
    }

    /// <summary>
    /// The alarm filter of an area. GroupFilter lists the allowed groups (separated by commas or
    /// semicolons); empty allows all.
    /// </summary>
    [DataContract]
    public class Alarm
    {
        [DataMember]
        public string GroupFilter { get; set; }

        [DataMember]
        public bool OnlyProcessValues { get; set; }

        [DataMember]
        public uint PriorityFrom { get; set; }

        [DataMember]
        public uint PriorityTo { get; set; }

        [DataMember]
        public string SelectionFilter { get; set; }

        public bool CheckGroup(uint group)
        {
            if (String.IsNullOrEmpty(GroupFilter))
                return true;
            return GroupFilter.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).Contains(group.ToString());
        }
    }
}
