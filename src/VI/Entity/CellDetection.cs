using HalconDotNet;
using System.Collections.Generic;

namespace VI.Entity
{
    /// <summary>
    /// One named detection of a cell, with its items.
    /// </summary>
    public class CellDetection
    {
        public string Name { get; set; }

        public List<CellDetectionItem> Items { get; set; } = new List<CellDetectionItem>();

        public string ShowColor { get; set; }

        /// <summary>
        /// All regions of the items joined into one.
        /// </summary>
        public HObject UnionedRegion { get; set; }
    }

    /// <summary>
    /// One item of a detection.
    /// </summary>
    public class CellDetectionItem
    {
        public string Name { get; set; }

        /// <summary>
        /// An HObject region, or an HTuple value such as a channel average.
        /// </summary>
        public object Value { get; set; }
    }
}
