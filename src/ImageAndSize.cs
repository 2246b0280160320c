/*
 * Bundles a HALCON image object with two numeric values, size and priority.
 */
namespace JALRAVIO.Screen
{
    public class ImageAndSize
    {
        public HalconDotNet.HObject image;
        public double size;
        public double priority;

    }
}
