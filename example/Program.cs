/*
 * Attaches a printer to the static ScreenMain.ScreenComplete event, then passes three hand-built
 * cells to ScreenAll in turn, and ends by printing Messages.Items. Two of the cells hold rectangle
 * regions as the items of one detection, built by RegionCell. The third holds three single-value
 * HTuple channel averages.
 */
using HalconDotNet;
using JALRAVIO.Screen;
using System;
using System.Collections.Generic;
using System.Linq;
using VI.Core;
using VI.Entity;

namespace Example
{
    /// <summary>
    /// Plays the caller: screens three hand-made cells with the shipped configuration and prints
    /// what ScreenMain decided for each.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            ScreenMain screen = new ScreenMain();
            // The event is static, so the handler goes on the class, and it is attached before the
            // ScreenAll calls below.
            ScreenMain.ScreenComplete += cell =>
            {
                Console.WriteLine("{0}: DefectType={1} QualityName={2} defectSize={3:0.000} DefectCenter={4}",
                    cell.ID, cell.DefectType, cell.QualityName, cell.defectSize, cell.DefectCenter);
                // Cell leaves DetectedDef null until it is set, and string.Join throws on a null
                // sequence, hence the empty list.
                Console.WriteLine("  DetectedDef=[{0}] Color={1} ColorSource=[{2}]", string.Join(",", cell.DetectedDef ?? new List<string>()),
                    cell.Color, string.Join(",", cell.ColorSource.Select(a => a.Key + "=" + a.Value)));
                Console.WriteLine("  Values=[{0}]", string.Join(",", cell.Values));
            };

            // A 30-pixel scratch (1.4 mm across at 0.05 mm a pixel) fails 划痕.
            screen.ScreenAll(RegionCell("C001", "划痕", Rectangle(10, 10, 11, 39), Rectangle(40, 5, 41, 8)));
            // Only small regions: nothing fails.
            screen.ScreenAll(RegionCell("C002", "脏污", Rectangle(5, 5, 7, 7), Rectangle(20, 20, 22, 22)));
            // Channel averages: the red one decides the colour class.
            Cell colour = new Cell { ID = "C003" };
            colour.Detections.Add(new CellDetection { Name = "颜色" });
            foreach (var channel in new[] { ("R通道平均", 120.5), ("G通道平均", 80.0), ("B通道平均", 60.0) })
            {
                colour.Detections[0].Items.Add(new CellDetectionItem { Name = channel.Item1, Value = new HTuple(channel.Item2) });
            }
            screen.ScreenAll(colour);

            Console.WriteLine("Messages: [{0}]", string.Join(",", Messages.Items));
        }

        /// <summary>
        /// Corners are inclusive, so Rectangle(10, 10, 11, 39) covers rows 10 to 11 and columns 10
        /// to 39, which is 60 pixels.
        /// </summary>
        private static HObject Rectangle(int row1, int column1, int row2, int column2)
        {
            HOperatorSet.GenRectangle1(out HObject rectangle, row1, column1, row2, column2);
            return rectangle;
        }

        private static Cell RegionCell(string id, string name, params HObject[] regions)
        {
            Cell cell = new Cell { ID = id };
            cell.Detections.Add(new CellDetection { Name = name });
            // Each region becomes one item, named after the detection plus its index, such as 划痕0
            // and 划痕1.
            cell.Detections[0].Items.AddRange(regions.Select((a, i) => new CellDetectionItem { Name = name + i, Value = a }));
            return cell;
        }
    }
}
