/*
 * Tests the screening logic of ScreenMain against Halcon regions and colour averages. Cells are
 * built in memory, with one detection per defect name and one item per region. Each test then
 * either restores the captured shipped config or installs a small config of its own in the static
 * XMLConfig.cellConfigEntity before it constructs a ScreenMain. Assertions read back the cell's
 * defect type, quality grade, sizes, formatted values and colour class, the filled-in config item
 * values, the static ScreenComplete event and the shared "stage" logger.
 */
using HalconDotNet;
using JALRAVIO.Screen;
using System.Collections.Generic;
using System.Linq;
using VI.Core;
using VI.Core.Config;
using VI.Entity;
using Xunit;

// XMLConfig.cellConfigEntity is static and shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JALRAVIO.Screen.Tests
{
    public class ScreenMainTests
    {
        /// <summary>
        /// Captured once, when the class is first used, so later tests can put the shipped config
        /// back after OwnScreen has replaced the shared static.
        /// </summary>
        private static readonly CellConfigs Shipped = XMLConfig.cellConfigEntity;

        private static HObject Rectangle(int row1, int column1, int row2, int column2)
        {
            HOperatorSet.GenRectangle1(out HObject rectangle, row1, column1, row2, column2);
            return rectangle;
        }

        private static Cell RegionCell(string id, params (string Name, HObject Region)[] regions)
        {
            Cell cell = new Cell { ID = id };
            // Regions sharing a name become items of one CellDetection, and each item takes the
            // detection's name, so several regions of one defect are screened together.
            foreach (var group in regions.GroupBy(a => a.Name))
            {
                cell.Detections.Add(new CellDetection { Name = group.Key, Items = group.Select(a => new CellDetectionItem { Name = a.Name, Value = a.Region }).ToList() });
            }
            return cell;
        }

        private static Cell ColourCell(double red)
        {
            Cell cell = new Cell { ID = "colour" };
            // R is the only varying channel, so the tests can map the red average alone to a
            // colour class.
            cell.Detections.Add(new CellDetection { Name = "颜色", Items = new List<CellDetectionItem>
            {
                new CellDetectionItem { Name = "R通道平均", Value = new HTuple(red) },
                new CellDetectionItem { Name = "G通道平均", Value = new HTuple(80.0) },
            } });
            return cell;
        }

        private static ScreenMain ShippedScreen()
        {
            // Must be assigned before the constructor runs, because ScreenMain reads
            // XMLConfig.cellConfigEntity.
            XMLConfig.cellConfigEntity = Shipped;
            return new ScreenMain();
        }

        private static ConfigItemEntity Item(string label, string type, string group = null, double? min = null, double? max = null)
        {
            // A null bound leaves HasMin or HasMax false with a 0 limit, so such an item is
            // checked only by the unbounded rules in
            // CheckItemLimitsAreExclusiveZeroFailsAndNullPasses.
            return new ConfigItemEntity { BigGroup = "g", Group = group, Label = label, Type = type, HasMin = min.HasValue, Min = min ?? 0, HasMax = max.HasValue, Max = max ?? 0 };
        }

        /// <summary>
        /// A defect on the detection of that name, which fails whenever one of its regions counts.
        /// </summary>
        private static DefetsConfigs Defect(string name, int level = 1, int priority = 1, string quality = "A", List<ConfigItemEntity> items = null, List<ConfigItemEntity> selects = null)
        {
            // The default item and select have no limits, so any region with non-zero length
            // passes select group "1" and fails the type.
            return new DefetsConfigs
            {
                Used = true, Type = name, TypeLabel = name, Level = level, Priority = priority, QualityName = quality,
                Items = items ?? new List<ConfigItemEntity> { Item("长度", "长度") },
                Selects = selects ?? new List<ConfigItemEntity> { Item("长度", "长度", "1") },
            };
        }

        private static ScreenMain OwnScreen(params DefetsConfigs[] defects)
        {
            // Only grade "A" exists, so a defect given any other QualityName has no grade to map
            // to.
            XMLConfig.cellConfigEntity = new CellConfigs
            {
                Defects = defects.ToList(),
                UsedColorChanel = "R",
                Qualitys = new List<QualityConfig> { new QualityConfig { Label = "A" } },
            };
            return new ScreenMain();
        }

        [Fact]
        public void ShippedConfigScreensWithItsScaleAndOnlyUsedDefects()
        {
            Cell cell = RegionCell("C1", ("划痕", Rectangle(10, 10, 11, 39)));

            // Only the scratch region is given, so the result depends on the shipped scale,
            // priority and Used flags alone.
            ShippedScreen().ScreenAll(cell);

            // The unused 崩边 has the higher level; 1.4 mm (28 px at 0.05) times priority 2.
            Assert.Equal("划痕", cell.DefectType);
            Assert.Equal("D", cell.QualityName);
            Assert.Equal(2.8, cell.defectSize, 6);
        }

        [Fact]
        public void ScreenAllReportsTheFailingRegionDefect()
        {
            Cell cell = RegionCell("C2", ("划痕", Rectangle(10, 10, 11, 39)),
                ("脏污", Rectangle(50, 0, 59, 9)), ("脏污", Rectangle(50, 20, 59, 29)), ("脏污", Rectangle(50, 40, 59, 49)));

            ShippedScreen().ScreenAll(cell);

            Assert.Equal(new[] { "划痕", "脏污" }, cell.DetectedDef);
            Assert.Equal("划痕", cell.DefectType);
            Assert.Equal("D", cell.QualityName);
            // Matches the 划痕 rectangle's centre, column 24.5 and row 10.5, without the fractions.
            Assert.Equal("24,10", cell.DefectCenter);
            HOperatorSet.AreaCenter(cell.SmallImage, out HTuple area, out _, out _);
            // The small image covers the 2 × 30 pixel 划痕 rectangle: 60 px.
            Assert.Equal(60, area.D);
            Assert.Equal(new[] { "red", "yellow" }, cell.Detections.Select(a => a.ShowColor));
            // 1.400 is the 划痕 length and 2.800 is that length times priority 2.
            Assert.Equal(new[] { "C2", "1.400", "0.750", "3", "0", "0", "0", "2.800", "0.250" }, cell.Values);
        }

        [Fact]
        public void ScreenAllSetsTheColourFromChannelAverages()
        {
            Cell cell = ColourCell(120.5);

            ShippedScreen().ScreenAll(cell);

            // Both channel averages are written with two decimals; Color and ColorValue come from
            // the R value, 120.5.
            Assert.Equal(new Dictionary<string, string> { ["R"] = "120.50", ["G"] = "80.00" }, cell.ColorSource);
            Assert.Equal(1, cell.Color);
            Assert.Equal(120.5, cell.ColorValue);
            // A cell with only a colour detection has no region to fail, so no defect type is set.
            Assert.Null(cell.DefectType);
        }

        [Fact]
        public void FailingDefectWithoutQualityGradeRaisesAnAlarm()
        {
            Cell cell = RegionCell("C4", ("x", Rectangle(0, 0, 0, 9)));

            OwnScreen(Defect("x", quality: "Z")).ScreenAll(cell);

            // The defect still counts as detected, but with no grade "Z" among the Qualitys no
            // defect type or quality is assigned.
            Assert.Contains("[报警][筛选]检测到没有质量挡位的缺陷", Messages.Items);
            Assert.Null(cell.DefectType);
            Assert.Equal(new[] { "x" }, cell.DetectedDef);
        }

        [Fact]
        public void ScreenCompleteIsRaisedWithTheScreenedCell()
        {
            Cell cell = RegionCell("C5", ("x", Rectangle(0, 0, 0, 9)));
            ScreenMain screen = OwnScreen(Defect("x"));
            List<Cell> raised = new List<Cell>();
            System.Action<Cell> handler = a => raised.Add(a);
            // ScreenComplete is static, so the handler is removed in finally to keep it from
            // collecting cells in later tests.
            ScreenMain.ScreenComplete += handler;
            try
            {
                screen.ScreenAll(cell);
            }
            finally
            {
                ScreenMain.ScreenComplete -= handler;
            }

            Assert.Same(cell, Assert.Single(raised));
            Assert.Equal("x", cell.DefectType);
        }

        [Fact]
        public void ExcuteMeasuresARegionAndAreaPrimarySplitsIt()
        {
            // A 10 × 20 rectangle: area 200, corners (0,0) and (9,19), Rect2 lengths 19 and 9,
            // outer radius 10.
            var region = ScreenMain.Excute(Rectangle(0, 0, 9, 19));
            HOperatorSet.Union2(Rectangle(0, 0, 1, 1), Rectangle(5, 5, 6, 6), out HObject two);

            Assert.Equal(new double[] { 200, 0, 0, 9, 19, 19, 9, 10 }, new[] { region.Area, region.Row1, region.Column1, region.Row2, region.Column2, region.Rect2Length, region.Rect2Width, region.OutRadius }.Select(a => a.D));
            // Two squares that do not touch form one region with two connected parts, which
            // AreaPrimary returns separately.
            Assert.Equal(2, new ScreenMain().AreaPrimary(two).Count);
        }

        [Fact]
        public void CheckItemLimitsAreExclusiveZeroFailsAndNullPasses()
        {
            ScreenMain screen = ShippedScreen();
            ConfigItemEntity item = Item("长度", "长度", min: 1, max: 5);

            // With min 1 and max 5, both bounds fail and only a value strictly between them
            // passes.
            Assert.False(screen.CheckItem(item, 1));
            Assert.False(screen.CheckItem(item, 5));
            Assert.True(screen.CheckItem(item, 3));
            // Without limits a zero value still fails, and any positive value passes.
            Assert.False(screen.CheckItem(Item("长度", "长度"), 0));
            Assert.True(screen.CheckItem(Item("长度", "长度"), 7));
            // A null item passes, so an absent factor never fails a type.
            Assert.True(screen.CheckItem(null, 0));
        }

        [Fact]
        public void CheckItemsConvertsPixelsToMillimetresAndCounts()
        {
            var items = new List<ConfigItemEntity>
            {
                Item("面积", "面积", max: 1), Item("长度", "长度"), Item("正矩形宽度", "长度"), Item("正矩形高度", "长度"),
                Item("角度矩形宽度", "长度"), Item("角度矩形高度", "长度"), Item("数量", "数量"),
            };
            Cell cell = RegionCell("C8", ("x", Rectangle(0, 0, 9, 19)), ("x", Rectangle(20, 0, 20, 0)));

            OwnScreen(Defect("x", items: items)).ScreenAll(cell);

            // The single pixel has no size, so only the 20 × 10 rectangle counts.
            Assert.Equal(new[] { "0.500", "1.000", "0.950", "0.450", "0.950", "0.450", "1" }, items.Select(a => a.Value));

            // 膜厚 records its summed area for each matching region; the second must not stop the count.
            var film = new List<ConfigItemEntity> { Item("面积", "面积"), Item("数量", "数量") };
            film.ForEach(a => a.BigGroup = "膜厚");
            Cell two = RegionCell("film", ("x", Rectangle(0, 0, 9, 19)), ("x", Rectangle(20, 0, 29, 19)));
            OwnScreen(Defect("x", items: film)).ScreenAll(two);
            // Two 200 px regions at 0.0025 mm² per pixel sum to 1.000 mm², and both are counted.
            Assert.Equal(new[] { "1.000", "2" }, film.Select(a => a.Value));
            Assert.Equal("1.000", two.ColorSource["膜厚"]);

            // A region has no channel, so a colour factor cannot pass and no size is recorded.
            Cell mixed = RegionCell("mixed", ("x", Rectangle(0, 0, 9, 19)));
            OwnScreen(Defect("x", items: new List<ConfigItemEntity> { Item("面积", "面积"), Item("R", "颜色") })).ScreenAll(mixed);
            Assert.Equal("0.000", mixed.Values.Last());
        }

        [Fact]
        public void OneFullyPassingSelectGroupFailsTheType()
        {
            var items = new List<ConfigItemEntity> { Item("面积", "面积", min: 0.1), Item("数量", "数量") };
            // Within a select group every item must pass; the groups are alternatives, so one
            // passing group is enough.
            var selects = new List<ConfigItemEntity> { Item("面积", "面积", "1", min: 0.5), Item("数量", "数量", "1", min: 5), Item("数量", "数量", "2", min: 2) };
            var squares = Enumerable.Range(0, 3).Select(i => ("x", Rectangle(0, i * 20, 9, i * 20 + 9))).ToArray();
            Cell three = RegionCell("three", squares);
            // For two squares, area 0.5 is not above group 1's exclusive minimum 0.5, and count 2
            // is neither above 5 nor above 2, so no group passes.
            Cell two = RegionCell("two", squares.Take(2).ToArray());

            OwnScreen(Defect("x", items: items, selects: selects)).ScreenAll(three);
            OwnScreen(Defect("x", items: items, selects: selects)).ScreenAll(two);

            // three: area 0.75 and count 3 pass group 1 only partly, count 3 > 2 passes group 2.
            Assert.Equal("x", three.DefectType);
            Assert.Null(two.DefectType);
        }

        [Fact]
        public void HighestLevelFirstThenLargestPriorityWeightedSize()
        {
            ScreenMain screen = OwnScreen(Defect("low", level: 1), Defect("long", level: 2, priority: 1), Defect("weighted", level: 2, priority: 3));
            Cell cell = RegionCell("C10", ("low", Rectangle(0, 0, 0, 39)), ("long", Rectangle(0, 0, 0, 19)), ("weighted", Rectangle(0, 0, 0, 9)), ("weighted", Rectangle(5, 0, 5, 13)));

            screen.ScreenAll(cell);

            // Diameters 1.8, 0.9, then 0.4 and 0.6 mm; the larger 0.6 × 3 beats 0.9 × 1 at level 2.
            Assert.Equal("weighted", cell.DefectType);
            Assert.Equal(1.8, cell.defectSize, 6);
        }

        [Fact]
        public void ResetItemsClearsWhatTheLastCellLeft()
        {
            ScreenMain screen = ShippedScreen();
            // Screening a failing cell first leaves item values and results on the shared config,
            // which the next screen must not carry over.
            screen.ScreenAll(RegionCell("dirty", ("划痕", Rectangle(10, 10, 11, 39))));
            Cell clean = RegionCell("clean", ("划痕", Rectangle(0, 0, 1, 1)));

            screen.ScreenAll(clean);

            Assert.Null(clean.DefectType);
            Assert.Empty(clean.DetectedDef);
            // The 2 × 2 region leaves every factor at zero, and its last size is formatted as
            // 0.000.
            Assert.Equal(new[] { "clean", "0", "0", "0", "0", "0", "0", "0.000" }, clean.Values);
        }

        [Fact]
        public void CheckColorRangesAreHalfOpenAndFallBackToTheFirstClass()
        {
            ScreenMain screen = ShippedScreen();
            Cell cell = new Cell();

            // In the shipped colour classes 180 falls in class 2 and 100 in class 1, while 300
            // matches no class and falls back to class 0.
            screen.CheckColor(cell, 180);
            Assert.Equal(2, cell.Color);
            screen.CheckColor(cell, 300);
            Assert.Equal(0, cell.Color);
            screen.CheckColor(cell, 100);
            Assert.Equal(1, cell.Color);
            // The overload taking a detection item reads its value, here the R average 255.9,
            // which lands in class 2.
            screen.CheckColor(cell, ColourCell(255.9).Detections[0].Items[0]);
            Assert.Equal(2, cell.Color);
        }

        [Fact]
        public void EveryScreenMainSharesOneStageLogFile()
        {
            // Two constructions must not add a second appender to the shared logger.
            new ScreenMain();
            new ScreenMain();

            // The "stage" logger is looked up in the repository of TextLogHelper's assembly, where
            // ScreenMain registers its appender.
            var logger = (log4net.Repository.Hierarchy.Logger)log4net.LogManager.GetLogger(typeof(TextLogHelper).Assembly, "stage").Logger;
            Assert.Single(logger.Appenders);
        }
    }
}
