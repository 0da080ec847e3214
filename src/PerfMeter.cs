/*
 * Times named operations into a static list, but only in builds that define PERF_METER; in other
 * builds, ConditionalAttribute drops every call to Begin, End and Save. Begin starts the single
 * shared stopwatch, End records its milliseconds under a name and clears it so a second End is
 * ignored, and Save writes the list as indented JSON next to the executable. Only one timing runs
 * at a time: calling Begin again replaces the running stopwatch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace BravoRa
{
    static class PerfMeter
    {
        private class PerfData
        {
            public string Operation { get; set; }
            public long Time { get; set; }
        }

        private static List<PerfData> data = new List<PerfData>();
        private static Stopwatch stopwatch;

        [Conditional("PERF_METER")]
        public static void Begin()
        {
            stopwatch = Stopwatch.StartNew();
        }

        [Conditional("PERF_METER")]
        public static void End(string operation)
        {
            if (stopwatch == null)
                return;
            stopwatch.Stop();

            data.Add(new PerfData {
                Operation = operation,
                Time = stopwatch.ElapsedMilliseconds,
            });

            stopwatch = null;
        }

        [Conditional("PERF_METER")]
        public static void Save()
        {
            JsonHelper.SerializeToFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "perf_data.json"), data, true);
        }
    }
}
