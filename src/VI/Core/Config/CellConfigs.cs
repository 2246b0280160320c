using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace VI.Core.Config
{
    /// <summary>
    /// The screening configuration of a cell: its defects, colour classes and quality grades.
    /// </summary>
    public class CellConfigs
    {
        public List<DefetsConfigs> Defects { get; set; } = new List<DefetsConfigs>();

        /// <summary>
        /// The channel whose average decides the colour class.
        /// </summary>
        public string UsedColorChanel { get; set; }

        /// <summary>
        /// The colour classes, by index.
        /// </summary>
        public List<ColorConfig> Colors { get; set; } = new List<ColorConfig>();

        public List<QualityConfig> Qualitys { get; set; } = new List<QualityConfig>();

        /// <summary>
        /// The ID of the cell being screened.
        /// </summary>
        [XmlIgnore]
        public string ID { get; set; }

        [XmlIgnore]
        public List<string> BiggestSizeHead { get; set; } = new List<string>();

        [XmlIgnore]
        public List<string> BiggestSizeValue { get; set; } = new List<string>();

        /// <summary>
        /// A new list of the ID, the Value of every item of every used defect in order, then the
        /// largest sizes.
        /// </summary>
        [XmlIgnore]
        public List<string> Values
        {
            get
            {
                List<string> values = new List<string> { ID };
                values.AddRange(Defects.Where(a => a.Used).SelectMany(a => a.Items).Select(a => a.Value));
                values.AddRange(BiggestSizeValue);
                return values;
            }
        }
    }

    /// <summary>
    /// A colour class: channel averages from Min inclusive up to Max exclusive.
    /// </summary>
    public class ColorConfig
    {
        public double Min { get; set; }

        public double Max { get; set; }
    }

    /// <summary>
    /// A quality grade that a defect can give.
    /// </summary>
    public class QualityConfig
    {
        public string Label { get; set; }
    }
}
