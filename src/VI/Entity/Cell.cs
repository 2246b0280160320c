using HalconDotNet;
using System.Collections.Generic;

namespace VI.Entity
{
    /// <summary>
    /// An inspected item: its detections, and what screening decided for it.
    /// </summary>
    public class Cell
    {
        public string ID { get; set; }

        public List<CellDetection> Detections { get; set; } = new List<CellDetection>();

        /// <summary>
        /// The colour class, an index into the configured colours.
        /// </summary>
        public int Color { get; set; }

        public double ColorValue { get; set; }

        /// <summary>
        /// Channel averages, and the 膜厚 area, by name.
        /// </summary>
        public Dictionary<string, string> ColorSource { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The labels of every defect type that failed.
        /// </summary>
        public List<string> DetectedDef { get; set; }

        public double defectSize { get; set; }

        public string DefectCenter { get; set; }

        public string QualityName { get; set; }

        public string DefectType { get; set; }

        public HObject SmallImage { get; set; }

        public List<string> Values { get; set; }
    }
}
