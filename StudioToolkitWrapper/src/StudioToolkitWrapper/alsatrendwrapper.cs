/*
 * Plain data carriers for trend queries. TrendSample pairs a timestamp with a value. TrendRequest
 * names a time range and tags, carries timeouts, a sample limit and caller context, and collects
 * per-tag samples, per-tag more-data flags and an overall result.
 */
using System;
using System.Collections.Generic;

namespace StudioToolkitWrapper
{
   public class TrendSample
   {
       private DateTime m_timeStamp;

       public DateTime TimeStamp
       {
           get { return m_timeStamp; }
           set { m_timeStamp = value; }
       }

       private double m_value;

       public double Value
       {
           get { return m_value; }
           set { m_value = value; }
       }
   }

   public class TrendRequest
   {
       public DateTime Start;
       public DateTime End;

       public List<string> Tags;

       public Dictionary<string, bool> HasMoreData;
       public Dictionary<string, List<TrendSample>> Samples;
       public TrendRequestResult Result;
       public int NumSamples;
       public int ShortTimeOut;
       public int LongTimeOut;
       public object Context;

       /// <summary>
       /// Sets ShortTimeOut to 1000 and LongTimeOut to 10000 and starts Result at Executing. Tags,
       /// HasMoreData and Samples stay null until the caller creates them.
       /// </summary>
       public TrendRequest()
       {
           this.ShortTimeOut = 1000;
           this.LongTimeOut = 10000;
           this.Result = TrendRequestResult.Executing;
       }
   }
}
