/*
 * Collects trend samples for one tag into rows. Each row starts with the sample's offset from
 * StartTicks in whole seconds, followed by one or more values. StartTicks and EndTicks are seconds
 * since the Unix epoch, and JSTicks2DateTime turns them into local DateTime values.
 */
namespace StudioWebView.Model.Util
{
    using System;
    using System.Collections.Generic;
    using StudioToolkitNet;
    using StudioToolkitWrapper;

    public class TrendData
    {
        public TrendData()
        {
            Data = new List<List<object>>();
        }


        public TrendData(string tagName, long startTicks, long endTicks, bool hasMoreData) : this()
        {
            TagName = tagName;
            StartTicks = startTicks;
            EndTicks = endTicks;
            HasMoreData = hasMoreData;
        }      

        private Int64 DateTime2Ticks(DateTime dt)
        {
            // The offset is measured from StartTicks, so StartTicks must be set before samples are
            // added. For example, a sample 90.4 seconds after the start gives 90.
            TimeSpan t = dt - JSTicks2DateTime(StartTicks);
            Int64 ticks = Convert.ToInt64(t.TotalSeconds);
            return ticks;
        }

        public void AddSample(TrendSample sample)
        {
            int size = Data.Count - 1;
            // A sample in the same second as the last row is merged into that row. If it repeats
            // the row's last value it is dropped; otherwise its value is appended, so a row can
            // hold several values.
            if (size >= 0 && Data[size][0].Equals(DateTime2Ticks(sample.TimeStamp)) )
            {
                if (Data[size][Data[size].Count - 1].Equals(sample.Value))
                {
                    return;
                }
                else
                {
                    Data[size].Add(sample.Value);
                    return;
                }
            }

            List<object> l = new List<object>();
            l.Add(DateTime2Ticks(sample.TimeStamp));
            l.Add(sample.Value);
            Data.Add(l);
        }

	    public static DateTime JSTicks2DateTime(long ticks)
        {
            // 116444736000000000 is 1970-01-01 in 100 ns file-time units. Multiplying the seconds
            // by 10000000 converts them to that unit, and FromFileTime returns local time.
            Int64 fileTime = ((Int64)10000000 * ticks + 116444736000000000);
            return DateTime.FromFileTime(fileTime);
        }        

        public string TagName { get; set; }
        
        public long StartTicks { get; set; }
        
        public long EndTicks { get; set; }
 
        public List<List<object>> Data { get; set; }

        public bool HasMoreData { get; set; }
    }
}
