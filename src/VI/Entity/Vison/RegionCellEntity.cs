using HalconDotNet;

namespace VI.Entity.Vison
{
    /// <summary>
    /// The measurements of one region, or a plain value (DValue) named by SValue.
    /// </summary>
    public class RegionCellEntity
    {
        public HTuple Area { get; set; }

        public HTuple OutRadius { get; set; }

        public HTuple Row1 { get; set; }

        public HTuple Column1 { get; set; }

        public HTuple Row2 { get; set; }

        public HTuple Column2 { get; set; }

        public HTuple Rect2Width { get; set; }

        public HTuple Rect2Length { get; set; }

        public HTuple CenterX { get; set; }

        public HTuple CenterY { get; set; }

        public HTuple DValue { get; set; }

        public HTuple SValue { get; set; }

        /// <summary>
        /// The size last compared with a limit.
        /// </summary>
        public HTuple ResValue { get; set; }

        public HObject img { get; set; }
    }
}
