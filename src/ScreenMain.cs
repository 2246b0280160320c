/*
 * Screens one inspected cell against the enabled defect types and picks its final defect type,
 * size, center, quality grade and small image. ScreenAll drives the work. For each detection it
 * merges the detected regions, splits them into connected parts and measures each part with
 * Excute, or it takes plain numeric values when no region is present. CheckItems then tests each
 * part against a type's factor limits and adds matching measurements into the factors' running
 * sums. A second pass compares those sums with the type's select limits to set IsOk, and the
 * failing type with the highest level and largest weighted size becomes the final one. The factor
 * items in defs are reset at the start of each call and shared by both passes, so calls on one
 * instance depend on running one at a time.
 */
using HalconDotNet;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using VI.Core;
using VI.Core.Config;
using VI.Entity;
using VI.Entity.Vison;

namespace JALRAVIO.Screen
{
    public class ScreenMain
    {
        /// <summary>
        /// Read once when the type is first used; each new instance copies its PixelScale into
        /// Scale.
        /// </summary>
        private static AOISetting _setting = SystemSettingProvider.Provider.GetSystemSetting<AOISetting>();

        /// <summary>
        /// Static but reassigned by every constructor, so every instance logs through the logger
        /// created last.
        /// </summary>
        private static ILog Logger;

        /// <summary>
        /// Length per pixel: CheckItems multiplies lengths by it once and areas by its square.
        /// </summary>
        double Scale;
        /// <summary>
        /// defs holds only the enabled defect types and is null when no cell configuration entity
        /// is loaded.
        /// </summary>
        public ScreenMain()
        {
            Scale = _setting.PixelScale;
            res = new List<DefetsConfigs>();
            defs = XMLConfig.cellConfigEntity?.Defects.Where(a => a.Used).ToList();
            SmallImg = new Dictionary<string, ImageAndSize>();
            TextLogWriterSetting setting = new TextLogWriterSetting("stage", "stage", "stage.log");
            // The stage log may grow to five times the setting's initial size limit before rolling
            // over.
            setting.MaxFileSize *= 5;
            Logger = TextLogHelper.Create(setting);
        }
        /// <summary>
        /// Replaces each entry of oldValues in place with the first newValues entry that has the
        /// same TypeLabel. Entries with no match keep their old object, and newValues entries with
        /// no counterpart are ignored.
        /// </summary>
        void SetRes(List<DefetsConfigs> oldValues, List<DefetsConfigs> newValues)
        {
            for (int i = 0; i < oldValues.Count; i++)
            {
                DefetsConfigs def = newValues.Where(a => a.TypeLabel == oldValues[i].TypeLabel).FirstOrDefault();
                if (def != null)
                {
                    oldValues[i] = def;
                }
            }
        }
        /// <summary>
        /// Raised at the end of every ScreenAll call that reaches its end, with the screened cell;
        /// being static, its handlers receive cells from every instance.
        /// </summary>
        public static event Action<Cell> ScreenComplete;

        List<DefetsConfigs> res;
        List<DefetsConfigs> defs;
        List<VOperatorDefect> allDefect;
        /// <summary>
        /// Keyed by TypeLabel, it holds the region image of the match with the largest weighted
        /// size. It is not cleared between calls, so entries last for the instance's lifetime.
        /// </summary>
        Dictionary<string, ImageAndSize> SmallImg;

        private DefetsConfigs deftmp;
        private VOperatorDefect defect;
        private List<int> ids;
        private List<CellDetectionItem> detections;
        /// <summary>
        /// Holds the select groups of the current big group during ScreenAll's second pass.
        /// </summary>
        private List<IGrouping<string, ConfigItemEntity>> selects;

        /// <summary>
        /// Acts only when the detection name, with the suffix "通道平均" removed, equals the configured
        /// colour channel, and then reads Value as an HTuple. Ranges are half-open, with Min
        /// inclusive and Max exclusive, and the first match wins. Example: with ranges [0,50) and
        /// [50,100), a value of 50 gives index 1, while 120 matches none and gives Color 0, which
        /// is the same index as the first range.
        /// </summary>
        public Cell CheckColor(Cell cell, CellDetectionItem detection)
        {
            if (detection.Name.Replace("通道平均", "") == XMLConfig.CellConfig.UsedColorChanel)
            {
                double colorValue = ((HTuple)detection.Value).D;

                var color = XMLConfig.CellConfig.Colors.Where(a => a.Max > colorValue && a.Min <= colorValue).FirstOrDefault();
                if (color == null)
                {
                    cell.Color = 0;
                    return cell;
                }
                cell.Color = XMLConfig.CellConfig.Colors.IndexOf(color);
            }
            return cell;
        }
        /// <summary>
        /// Uses the same range lookup as the other overload but takes the value directly and also
        /// records it in ColorValue; CheckItems calls it for the configured channel.
        /// </summary>
        public void CheckColor(Cell cell, double colorValue)
        {
            cell.ColorValue = colorValue;
            var color = XMLConfig.CellConfig.Colors.Where(a => a.Max > colorValue && a.Min <= colorValue).FirstOrDefault();
            if (color == null)
            {
                cell.Color = 0;
                return;
            }

            cell.Color = XMLConfig.CellConfig.Colors.IndexOf(color);
        }

        /// <summary>
        /// Sets a cell detection's ShowColor from the type when the name of its first item is among
        /// the given items' names. Detections with no items are skipped, and the same cell instance
        /// is returned.
        /// </summary>
        public Cell SetCellDetectionColor(Cell cell, DefetsConfigs def, List<CellDetectionItem> cellDetections)
        {
            List<string> names = cellDetections.Select(a => a.Name).ToList();
            foreach (var item in cell.Detections)
            {
                if (item.Items.Count > 0 && names.Contains(item.Items[0].Name))
                {
                    item.ShowColor = def.ShowColor;
                }
            }
            return cell;
        }

        /// <summary>
        /// Splits a region into its connected components, one HObject per component; HALCON object
        /// indexing starts at 1, hence i + 1.
        /// </summary>
        public List<HObject> AreaPrimary(HObject hObject)
        {
            List<HObject> list = new List<HObject>();
            HObject objects;
            // The returned regions are copies selected from objects, which is released after.
            HOperatorSet.Connection(hObject, out objects);
            for (int i = 0; i < objects.CountObj(); i++)
            {
                list.Add(objects[i + 1]);
            }
            objects.Dispose();
            return list;
        }

        /// <summary>
        /// Copies the operator recipe's defects into a new list, so later changes to the returned
        /// list leave OperatorRecipt.Defects as it was.
        /// </summary>
        private List<VOperatorDefect> GetAllDefects()
        {

            List<VOperatorDefect> all = new List<VOperatorDefect>();

            all.AddRange(OperatorRecipt.Defects);
            return all;
        }

        /// <summary>
        /// A null item means no limit and passes. A value of exactly 0 fails whatever the limits
        /// are. Bounds are strict. Example: with Min 5 and Max 10, 5 fails, 7 passes and 10 fails;
        /// with only HasMax set and Max 10, a value of -3 passes.
        /// </summary>
        public bool CheckItem(ConfigItemEntity item, double value)
        {
            bool Flag = true;
            if (item == null)
            {

                return Flag;
            }
            if (value == 0)
            {

                return false;
            }



            Flag = Flag && (item.HasMin ? value > item.Min : true);
            Flag = Flag && (item.HasMax ? value < item.Max : true);
            return Flag;
        }

        /// <summary>
        /// Clears the running sums, counts and text that CheckItems accumulates, and marks every
        /// factor and the type as OK again; ScreenAll needs this before it accumulates.
        /// </summary>
        public DefetsConfigs ResetItem(DefetsConfigs item)
        {

            for (int i = 0; i < item.Items.Count; ++i)
            {

                item.Items[i].Size = 0;
                item.Items[i].Count = 0;
                item.Items[i].Value = "0";
                item.Items[i].Flag = true;


            }
            item.IsOk = true;
            return item;
        }

        public void ResetItems(List<DefetsConfigs> defs)
        {

            foreach (var item in defs)
            {

                ResetItem(item);
            }
        }

        /// <summary>
        /// Writes its results onto cell and onto the shared CellConfig. SizeHead maps each type
        /// label reached by a detection to its largest weighted size, and defectsCenter maps it to
        /// that region's center as "x,y".
        /// </summary>
        public void ScreenAll(Cell cell)
        {

            allDefect = GetAllDefects();

            // Has to run before the loops, because CheckItems adds into each factor's Size and
            // Count and the second pass ANDs into IsOk.
            ResetItems(defs);
            res = new List<DefetsConfigs>();
            Dictionary<string, double> SizeHead = new Dictionary<string, double>();

            List<string> defectsName = new List<string>();
            CellConfigs cellConfigsEntity = XMLConfig.CellConfig;
            // CellConfig is shared configuration, so each call overwrites its ID and its
            // BiggestSize lists.
            cellConfigsEntity.ID = cell.ID;
            Dictionary<string, string> defectsCenter = new Dictionary<string, string>();
            try
            {

                foreach (var detection in cell.Detections)//检测的数据
                {
                    // Selects the types whose Type equals the detection name. A type reached
                    // through several detections accumulates across all of them.
                    List<DefetsConfigs> configs = defs.Where(a => a.Type == detection.Name).ToList();

                    foreach (DefetsConfigs def in configs)
                    {
                        cell = SetCellDetectionColor(cell, def, detection.Items);
                        // Each type reached by a detection gets a SizeHead entry of 0 even if no
                        // region matches, so it can still be picked as the final type.
                        if (!SizeHead.ContainsKey(def.TypeLabel))
                        {
                            SizeHead.Add(def.TypeLabel, 0);
                        }
                        if (!defectsCenter.ContainsKey(def.TypeLabel))
                        {
                            defectsCenter.Add(def.TypeLabel, "");
                        }
                    }
                    List<RegionCellEntity> regionCell = new List<RegionCellEntity>();
                    // Null when no item holds a region; the numeric branch below then builds one
                    // entity per item.
                    detection.UnionedRegion = UnionDetection(detection.Items);//联合，方便计算相同等级覆盖问题
                    if (detection.UnionedRegion!=null)
                    {
                        List<HObject> parts = AreaPrimary(detection.UnionedRegion);//获得所有的区域并计算
                        for (int i = 0; i < parts.Count; i++)
                        {
                            // Only the first 100 parts are measured, and the rest are disposed.
                            // Measured parts keep their HObject as the entity's img, which may
                            // become the small image.
                            if (i < 100)
                                regionCell.Add(Excute(parts[i]));
                            else
                                parts[i].Dispose();
                            
                           
                        }
                        if (parts.Count > 100)
                            Logger.InfoFormat("[筛选]{0}区域数量为{1}个，超过100个", detection.Name, parts.Count);
                    }
                    else
                    {
                        for (int i = 0; i < detection.Items.Count; i++)
                        {
                            // On the numeric path each entity carries only DValue and SValue, so
                            // CheckValue accepts it and CheckItems uses DValue in place of
                            // geometry.
                            regionCell.Add(new RegionCellEntity() { DValue = (HTuple)detection.Items[i].Value, SValue = detection.Items[i].Name.Replace("通道平均", "") });
                        }
                    }
                    if (configs != null && configs.Count > 0)//是否存在检测列表里的缺陷
                    {
                        foreach (RegionCellEntity region in regionCell)//所有的区域
                        {
                            foreach (DefetsConfigs def in configs)//检测到的缺陷，根据用户输入进行比较
                            {
                                foreach (var items in def.Items.GroupBy(a => a.BigGroup))
                                {
                                    // Entities without measurements are logged and skipped for
                                    // this big group.
                                    if (CheckValue(region))
                                    {
                                        if (CheckItems(cell, items, region))
                                        {
                                            // ResValue is the value of the last factor CheckItems
                                            // evaluated for this group, and ResValue times
                                            // Priority decides which region represents the type.
                                            // Example: ResValue 1.5 with Priority 2 gives 3.0,
                                            // which replaces the head only if it is currently
                                            // below 3.0.
                                            if (region.ResValue != null && SizeHead[def.TypeLabel] < region.ResValue.D * def.Priority)
                                            {
                                                if (!SmallImg.ContainsKey(def.TypeLabel))
                                                {
                                                    SmallImg.Add(def.TypeLabel, new ImageAndSize() { image = region.img, size = region.ResValue.D, priority = def.Priority });
                                                }
                                                else
                                                {
                                                    SmallImg[def.TypeLabel] = new ImageAndSize() { image = region.img, size = region.ResValue.D, priority = def.Priority };
                                                }
                                                SizeHead[def.TypeLabel] = region.ResValue.D * def.Priority;

                                                defectsCenter[def.TypeLabel] = string.Format("{0},{1}", region.CenterX, region.CenterY);

                                            }
                                        }

                                    }
                                    else
                                    {
                                        Logger.InfoFormat("[筛选]{1}{0}缺陷没有值", def.TypeLabel, cell.ID);
                                    }


                                }
                            }
                        }

                        // The second pass runs after every region of this detection has been
                        // accumulated, and it judges the accumulated factor values rather than
                        // single regions.
                        foreach (DefetsConfigs def in configs)
                        {
                            var bigGroupItems = def.Items.GroupBy(a => a.BigGroup).ToList();
                            foreach (var bigGroupItem in bigGroupItems)//根据大区域
                            {
                                // Selects within a big group are grouped by Group. A group matches
                                // only when every select item for its factors passes
                                // (groupMatched). The big group stays OK only if every group has at
                                // least one failing check, because bigGroupOk &= !groupMatched. So
                                // a single fully matching group marks the whole type as not OK.
                                selects = def.Selects.Where(a => a.BigGroup == bigGroupItem.First().BigGroup).GroupBy(a => a.Group).ToList();
                                if (selects.Count > 0)
                                {
                                    bool bigGroupOk = true;
                                    foreach (var select in selects)
                                    {
                                        bool groupMatched = true;
                                        foreach (var factor in bigGroupItem)//大区域下的每个因素
                                        {

                                            foreach (var limit in select.Where(a => a.Label == factor.Label))
                                            {
                                                // factor.Value is the sum text written by
                                                // CheckItems, or "0" when nothing matched, and
                                                // CheckItem fails 0 whenever a limit exists.
                                                // Example: accumulated "1.200" against Min 0.5
                                                // passes.
                                                groupMatched &= CheckItem(limit, Convert.ToDouble(factor.Value));
                                            }

                                            factor.Flag = !groupMatched;
                                        }
                                        bigGroupOk &= !groupMatched;

                                    }
                                    foreach (var factor in bigGroupItem)
                                    {
                                        factor.Flag = bigGroupOk;


                                        // Property-changed handlers are detached while IsOk
                                        // changes, so they are not notified of it, and then
                                        // reattached.
                                        def.RemovePropertyChangedEvent();

                                        // Because this is an AND, once a big group fails, IsOk
                                        // stays false for the rest of the call until ResetItems
                                        // runs.
                                        def.IsOk &= bigGroupOk;

                                        def.AddPropertyChangedEvent();
                                    }
                                }
                            }

                            if (!def.IsOk)
                            {
                                // A failing type reached through more than one detection is added
                                // once for each of them.
                                defectsName.Add(def.TypeLabel);
                            }
                        }

                    }


                }

                //找出最终的缺陷类型


                var maxLevel = defs.OrderByDescending(a => a.Level).Where(a => !a.IsOk)
                    .Select(a => a.Level).FirstOrDefault();

                // maxLevel is the highest Level among failing types. When no type fails, this list
                // is empty and no final type is chosen.
                var maxLevelDefLabels = defs.Where(a => a.Level == maxLevel && !a.IsOk).Select(a => a.TypeLabel).ToList();

                // Among the labels at that level, this picks the one with the largest weighted
                // size; OrderBy is stable, so a tie goes to the label added to SizeHead last.
                // Example: A at 3.0 and B at 5.0 gives B. An empty match yields a null key.
                string finalDef = SizeHead.Where(a => maxLevelDefLabels.Contains(a.Key)).OrderBy(a => a.Value).LastOrDefault().Key;

                DefetsConfigs finalConfig = defs.Where(a => a.TypeLabel == finalDef).FirstOrDefault(); //已经确定的缺陷全部信息

                cell.DetectedDef = defectsName;

                // Headers and values come from the same dictionary enumeration, so the two lists
                // line up index by index.
                cellConfigsEntity.BiggestSizeHead = SizeHead.Select(a => a.Key + "最大值").ToList();

                cellConfigsEntity.BiggestSizeValue = SizeHead.Select(a => a.Value.ToString("0.000")).ToList();

                if (!string.IsNullOrEmpty(finalDef))
                {
                    // defectSize is the weighted size, already multiplied by Priority, and
                    // DefectCenter is "" when no region of that type matched.
                    cell.defectSize = SizeHead[finalDef];
                    cell.DefectCenter = defectsCenter[finalDef];
                }

                if (finalConfig != null)//判断质量挡位
                {
                    // A final type whose QualityName is not listed in Qualitys throws, which
                    // leaves QualityName, DefectType and SmallImage unset for this call.
                    if (cellConfigsEntity.Qualitys.Where(b => b.Label == finalConfig.QualityName).FirstOrDefault() != null)
                    {
                        cell.QualityName = finalConfig.QualityName;
                        cell.DefectType = finalConfig.TypeLabel;
                    }
                    else
                    {
                        throw new Exception("检测到没有质量挡位的缺陷");
                    }
                }
                if (SmallImg.Count > 0 && !string.IsNullOrEmpty(finalDef) && SmallImg.ContainsKey(finalDef))
                {
                    cell.SmallImage = SmallImg[finalDef].image;
                }
            }
            catch (Exception ex)
            {
                // The alarm prefix is chosen by comparing the message text with the one thrown
                // above, so the two strings must stay identical.
                if (ex.Message == "检测到没有质量挡位的缺陷")
                {
                    Messages.Add("[报警][筛选]" + ex.Message);
                }
                else
                {
                    Messages.Add("[筛选]" + ex.Message);
                }
                Logger.Info(ex);
            }
            // Runs after the catch, so the values are copied and ScreenComplete is raised even
            // when screening threw.
            cell.Values = cellConfigsEntity.Values;
            ScreenComplete?.Invoke(cell);
        }

        /// <summary>
        /// A geometric entity needs all six measurements, but any non-null DValue passes
        /// regardless. An entity that Excute returns empty fails; the rotated-rectangle fields are
        /// not checked.
        /// </summary>
        private bool CheckValue(RegionCellEntity value)
        {
            bool flag = true;
            flag &= value.Area != null;
            flag &= value.OutRadius != null;
            flag &= value.Column1 != null;
            flag &= value.Row1 != null;
            flag &= value.Column2 != null;
            flag &= value.Row2 != null;
            if (value.DValue != null)
            {
                flag = true;
            }
            return flag;
        }

        public bool CheckItems(Cell cell, IGrouping<string, ConfigItemEntity> items, RegionCellEntity value)
        {
            // Flag ANDs every factor in the big group, so the region matches only if all of them
            // pass. Any exception, for example a null measurement, is caught below, logged and
            // counts as no match.
            bool Flag = true;
            try
            {
                foreach (var item in items)
                {
                    switch (item.Type)
                    {
                        case "面积":
                            // Pixel area times Scale squared; example: 400 px at Scale 0.05 gives
                            // 1.0. ResValue keeps the last factor's value for ScreenAll's size
                            // ranking.
                            Flag &= CheckItem(item, value.DValue != null ? (value.DValue.D * Scale * Scale) : (value.Area.D * Scale * Scale));
                            value.ResValue = value.DValue != null ? (value.DValue.D * Scale * Scale) : (value.Area.D * Scale * Scale);
                            break;
                        case "长度":
                            switch (item.Label)
                            {
                                case "长度":
                                    // Uses the diameter of the smallest enclosing circle; example:
                                    // OutRadius 10 at Scale 0.05 gives 1.0.
                                    Flag &= CheckItem(item, value.DValue != null ? (value.DValue.D * Scale) : (value.OutRadius.D * 2 * Scale));
                                    value.ResValue = value.DValue != null ? (value.DValue.D * Scale) : (value.OutRadius.D * 2 * Scale);
                                    break;
                                case "正矩形宽度":
                                    // Width of the axis-parallel bounding box, taken from the
                                    // column corners found by SmallestRectangle1.
                                    Flag &= CheckItem(item, value.DValue != null ? (value.DValue.D * Scale) : ((value.Column2.D - value.Column1.D) * Scale));
                                    value.ResValue = value.DValue != null ? (value.DValue.D * Scale) : ((value.Column2.D - value.Column1.D) * Scale);
                                    break;
                                case "正矩形高度":
                                    Flag &= CheckItem(item, value.DValue != null ? (value.DValue.D * Scale) : ((value.Row2.D - value.Row1.D) * Scale));
                                    value.ResValue = value.DValue != null ? (value.DValue.D * Scale) : ((value.Row2.D - value.Row1.D) * Scale);
                                    break;
                                case "角度矩形宽度":
                                    // Rect2Length and Rect2Width are the full sides of the rotated
                                    // rectangle, as set by Excute.
                                    Flag &= CheckItem(item, value.DValue != null ? (value.DValue.D * Scale) : value.Rect2Length.D * Scale);
                                    value.ResValue = value.DValue != null ? (value.DValue.D * Scale) : value.Rect2Length.D * Scale;
                                    break;
                                case "角度矩形高度":
                                    Flag &= CheckItem(item, value.DValue != null ? (value.DValue.D * Scale) : value.Rect2Width.D * Scale);
                                    value.ResValue = value.DValue != null ? (value.DValue.D * Scale) : value.Rect2Width.D * Scale;
                                    break;
                                default:
                                    Flag &= CheckItem(item, value.DValue != null ? (value.DValue.D * Scale) : value.OutRadius.D * 2 * Scale);
                                    value.ResValue = value.DValue != null ? (value.DValue.D * Scale) : value.OutRadius.D * 2 * Scale;
                                    break;

                            }
                            break;
                        case "颜色":
                            // A colour factor counts only when its label equals the entity's name,
                            // and a value of 0 is skipped instead of failing; other colour factors
                            // leave Flag unchanged.
                            if (item.Label == value.SValue.S && value.DValue.D != 0)
                            {
                                Flag &= CheckItem(item, value.DValue != null ? value.DValue.D : 0);
                            }
                            value.ResValue = value.DValue;
                            break;
                        case "角度":
                            // An angle of 0, or a missing one, fails through CheckItem.
                            Flag &= CheckItem(item, value.DValue != null ? value.DValue.D : 0);
                            value.ResValue = value.DValue;
                            break;

                        // Other types, such as "数量", leave Flag unchanged and are only counted
                        // below.
                        default:
                            break;

                    }

                }
                // Flag stays fixed during this loop, so every factor of the group accumulates this
                // region or none does. Size is a running sum across regions and detections since
                // the last reset, and Value is its text, which ScreenAll's second pass reads.
                foreach (var item in items)
                {
                    if (Flag)
                    {


                        switch (item.Type)
                        {
                            case "面积":
                                item.Size += value.DValue != null ? (value.DValue.D * Scale * Scale) : (value.Area.D * Scale * Scale);
                                item.Value = item.Size.ToString("0.000");
                                // A later matching region of this group replaces the value with the new sum.
                                if (items.Key == "膜厚") { cell.ColorSource[items.Key] = item.Value; }
                                break;
                            case "长度":
                                if (item.Label == "长度")
                                {
                                    item.Size += value.DValue != null ? (value.DValue.D * Scale) : (value.OutRadius.D * 2 * Scale);
                                    item.Value = item.Size.ToString("0.000");
                                }
                                else
                                {
                                    if (item.Label == "正矩形宽度")
                                    {
                                        item.Size += value.DValue != null ? (value.DValue.D * Scale) : ((value.Column2.D - value.Column1.D) * Scale);
                                        item.Value = item.Size.ToString("0.000");
                                    }
                                    else if (item.Label == "正矩形高度")
                                    {
                                        item.Size += value.DValue != null ? (value.DValue.D * Scale) : ((value.Row2.D - value.Row1.D) * Scale);
                                        item.Value = item.Size.ToString("0.000");
                                    }
                                    else if (item.Label == "角度矩形宽度")
                                    {

                                        item.Size += value.DValue != null ? (value.DValue.D * Scale) : value.Rect2Length.D * Scale;
                                        item.Value = item.Size.ToString("0.000");
                                    }
                                    else if (item.Label == "角度矩形高度")
                                    {
                                        item.Size += value.DValue != null ? (value.DValue.D * Scale) : value.Rect2Width.D * Scale;
                                        item.Value = item.Size.ToString("0.000");
                                    }
                                    else
                                    {
                                        item.Size += value.DValue != null ? (value.DValue.D * Scale) : value.OutRadius.D * 2 * Scale;
                                        item.Value = item.Size.ToString("0.000");
                                    }
                                }

                                break;
                            case "颜色":
                                if (item.Label == value.SValue.S)
                                {
                                    // A colour value replaces the previous one instead of adding
                                    // to it, so the last matching entity wins; ColorSource is
                                    // keyed by the channel name without the suffix.
                                    item.Value = value.DValue.D.ToString("0.00");
                                    var key = item.Label.Replace("通道平均", "");
                                    cell.ColorSource[key] = item.Value;
                                    if (key == XMLConfig.CellConfig.UsedColorChanel)
                                    {
                                        CheckColor(cell, value.DValue.D);
                                    }
                                }
                                break;
                            case "数量":
                                // Counts matching regions: three matching parts give "3".
                                item.Size++;
                                item.Value = item.Size.ToString();
                                break;
                            case "角度":
                                item.Size += value.DValue != null ? (value.DValue.D) : 0;
                                item.Value = item.Size.ToString("0.000");
                                break;
                            default:
                                break;
                        }

                        // Count goes up once per matching region for every factor type.
                        item.Count++;

                    }
                }
            }

            catch (Exception)
            {
                // If the exception is thrown during accumulation, factors already updated for this
                // region keep their new sums.
                Flag = false;
                Logger.InfoFormat("[筛选]{0}缺陷没有值", items.Key);
            }



            return Flag;

        }
        /// <summary>
        /// 联合所有的检测值
        /// </summary>
        /// <param name="detections"></param>
        /// <returns></returns>
        public HObject UnionDetection(List<CellDetectionItem> detections)
        {
            // Only values that are HObjects take part, so it returns null when none is present.
            // The first region is merged into one region with Union1, then each region, the first
            // included, is united into the running result with Union2.
            HObject hObject = null;
            if (detections.Count > 0)
            {
                for (int i = 0; i < detections.Count; i++)
                {
                    if (hObject == null && detections[i].Value is HObject)
                    {
                        hObject = (HObject)detections[i].Value;
                        if (hObject != null && hObject.IsInitialized())
                        {
                            // Union1 gives hObject a new object and leaves the caller's region
                            // unchanged. For an uninitialized region hObject stays the caller's
                            // own object.
                            HOperatorSet.Union1(hObject, out hObject);
                        }

                    }
                    if (detections[i].Value is HObject)
                    {
                        // Each intermediate union is released once the next one holds it; the
                        // caller's own region is not.
                        HObject union;
                        HOperatorSet.Union2(hObject, (HObject)detections[i].Value, out union);
                        if (hObject != detections[i].Value)
                            hObject.Dispose();
                        hObject = union;
                    }
                }
            }
            return hObject;
        }
        /// <summary>
        /// 分析图像中分块
        /// </summary>
        /// <param name="ho_region"></param>
        /// <returns></returns>
        public static RegionCellEntity Excute(HObject ho_region)
        {
            // For a null or uninitialized region it returns an entity with no measurements, which
            // CheckValue then rejects.
            RegionCellEntity _cellregion = new RegionCellEntity();
            if (ho_region == null) return _cellregion;

            if (!ho_region.IsInitialized()) return _cellregion;

            HTuple hv_MinSize = null;
            HTuple hv_MaxSize = null;

            HTuple hv_Area = null, hv_Row = null;
            HTuple hv_Column = null, hv_OutRadius = null, hv_Row1Small = null;
            HTuple hv_Column1Small = null, hv_Row2Small = null, hv_Column2Small = null;
            HTuple hv_Length1SmallRect2 = null, hv_Length2SmallRect2 = null;
            HTuple hv_PhiSmallRect2 = null;
            HObject ho_ObjectSelected;

            HOperatorSet.Connection(ho_region, out ho_ObjectSelected);
            // hv_Row and hv_Column are overwritten by SmallestCircle and then by
            // SmallestRectangle2, so CenterX and CenterY are the rotated rectangle's center.
            HOperatorSet.AreaCenter(ho_ObjectSelected, out hv_Area, out hv_Row, out hv_Column);
            HOperatorSet.SmallestCircle(ho_ObjectSelected, out hv_Row, out hv_Column, out hv_OutRadius);
            HOperatorSet.SmallestRectangle1(ho_ObjectSelected, out hv_Row1Small, out hv_Column1Small,
                out hv_Row2Small, out hv_Column2Small);
            HOperatorSet.SmallestRectangle2(ho_ObjectSelected, out hv_Row, out hv_Column, out hv_PhiSmallRect2, out hv_Length1SmallRect2, out hv_Length2SmallRect2);
            // SmallestRectangle2 gives half-lengths, which are sorted and then doubled:
            // half-lengths 3 and 8 give Rect2Width 6 and Rect2Length 16.
            HOperatorSet.TupleMin2(hv_Length1SmallRect2, hv_Length2SmallRect2, out hv_MinSize);
            HOperatorSet.TupleMax2(hv_Length1SmallRect2, hv_Length2SmallRect2, out hv_MaxSize);

            // TupleInt truncates the fractional part, so the area, coordinates and sizes are whole
            // pixels.
            _cellregion.Area = hv_Area.TupleInt();
            _cellregion.OutRadius = hv_OutRadius.TupleInt();
            _cellregion.Row1 = hv_Row1Small.TupleInt();
            _cellregion.Column1 = hv_Column1Small.TupleInt();
            _cellregion.Row2 = hv_Row2Small.TupleInt();
            _cellregion.Column2 = hv_Column2Small.TupleInt();
            _cellregion.Rect2Width = (hv_MinSize * 2).TupleInt();
            _cellregion.Rect2Length = (hv_MaxSize * 2).TupleInt();
            // The region itself is kept in the entity and not disposed here; only the connection
            // result below is released.
            _cellregion.img = ho_region;
            _cellregion.CenterX = hv_Column.TupleInt();
            _cellregion.CenterY = hv_Row.TupleInt();
            ho_ObjectSelected.Dispose();
            return _cellregion;
        }

    }
}
