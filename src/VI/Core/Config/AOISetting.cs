namespace VI.Core.Config
{
    /// <summary>
    /// Inspection settings, read from Config/AOISetting.xml.
    /// </summary>
    public class AOISetting
    {
        /// <summary>
        /// Millimetres per pixel.
        /// </summary>
        public double PixelScale { get; set; }
    }
}
