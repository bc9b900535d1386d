using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GalneRio.Model;

namespace GalneRio.Service
{
    /// <summary>
    /// Reads the result files that the ARES timing console leaves in the event's AresPath.
    /// <para>
    /// One file per race and heat, named "&lt;race id&gt;-&lt;heat number&gt;.txt" (race id =
    /// Epreuve.Id, e.g. "12-3.txt"). One line per lane, five fields separated by ';':
    /// race id;heat number;lane;distance in metres;time as mm:ss.ff, e.g. "12;3;4;100;01:05.32".
    /// A lane without a time has an empty time field ("12;3;5;100;"). Spaces around a field are
    /// ignored, and so are blank lines.
    /// </para>
    /// </summary>
    public static class AresService
    {
        /// <summary>
        /// Separator of the fields of a line.
        /// </summary>
        public const char FieldSeparator = ';';

        /// <summary>
        /// Layout of the time field: minutes, seconds, hundredths.
        /// </summary>
        public const string TimeFormat = "mm:ss.ff";

        /// <summary>
        /// The file of a heat: AresPath\&lt;race id&gt;-&lt;heat number&gt;.txt.
        /// </summary>
        public static string GetAresResultFileName(Heat heat)
        {
            string aresPath = DataAccessService.Instance.CurrentEvent.AresPath;
            return Path.Combine(aresPath, heat.ParentRound.Epreuve.Id + "-" + heat.Number + ".txt");
        }

        /// <summary>
        /// One AresResult per timed lane of the heat, in the file's order. A lane without a time is
        /// left out, so that HeatDetailUserControl.ReadAres, which copies each Perf into the
        /// result of the same lane, keeps the time already there. Lines that are not five fields,
        /// whose numbers or time don't read, or that belong to another race or heat are left out
        /// too. Returns an empty list when the event has no AresPath or the file is missing.
        /// </summary>
        public static List<AresResult> ReadAresResultFile(Heat heat)
        {
            List<AresResult> results = new List<AresResult>();
            Event currentEvent = DataAccessService.Instance.CurrentEvent;
            if (heat == null || heat.ParentRound == null || heat.ParentRound.Epreuve == null
                || heat.ParentRound.Epreuve.Id == null || currentEvent == null
                || string.IsNullOrEmpty(currentEvent.AresPath))
            {
                return results;
            }
            string fileName = GetAresResultFileName(heat);
            if (!File.Exists(fileName))
            {
                return results;
            }
            int epreuveId = heat.ParentRound.Epreuve.Id.Value;
            foreach (string line in File.ReadAllLines(fileName))
            {
                AresResult result = ParseLine(line);
                if (result != null && result.EpreuveId == epreuveId && result.HeatNumber == heat.Number)
                {
                    results.Add(result);
                }
            }
            return results;
        }

        /// <summary>
        /// Null for a blank or malformed line and for a lane without a time.
        /// </summary>
        private static AresResult ParseLine(string line)
        {
            string[] fields = line.Split(FieldSeparator);
            if (fields.Length != 5)
            {
                return null;
            }
            int epreuveId;
            int heatNumber;
            int lane;
            int distance;
            DateTime perf;
            string time = fields[4].Trim();
            if (!ReadInt(fields[0], out epreuveId) || !ReadInt(fields[1], out heatNumber)
                || !ReadInt(fields[2], out lane) || !ReadInt(fields[3], out distance)
                || time.Length == 0)
            {
                return null;
            }
            // Without NoCurrentDateDefault the time would fall on today's date, while every other
            // time of the program is on 01/01/0001, and comparing them would rank wrongly.
            if (!DateTime.TryParseExact(time, TimeFormat, CultureInfo.InvariantCulture,
                                        DateTimeStyles.NoCurrentDateDefault, out perf))
            {
                return null;
            }
            AresResult result = new AresResult();
            result.EpreuveId = epreuveId;
            result.HeatNumber = heatNumber;
            result.Lane = lane;
            result.Distance = distance;
            result.Perf = perf;
            return result;
        }

        private static bool ReadInt(string field, out int value)
        {
            return int.TryParse(field.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out value);
        }
    }
}
