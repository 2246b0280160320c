using System.Xml.Serialization;

namespace VI.Core.Config
{
    /// <summary>
    /// One factor of a defect (面积, 长度, 颜色, 数量, 角度) with its optional exclusive limits, and
    /// what screening has summed for it on the current cell.
    /// </summary>
    public class ConfigItemEntity
    {
        public string BigGroup { get; set; }

        public string Group { get; set; }

        public string Label { get; set; }

        public string Type { get; set; }

        public bool HasMin { get; set; }

        public double Min { get; set; }

        public bool HasMax { get; set; }

        public double Max { get; set; }

        [XmlIgnore]
        public double Size { get; set; }

        [XmlIgnore]
        public int Count { get; set; }

        [XmlIgnore]
        public string Value { get; set; }

        [XmlIgnore]
        public bool Flag { get; set; }
    }
}
