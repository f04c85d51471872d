/*
 * Holds a road alignment read from a text file split into bracketed sections, and writes it back
 * in the same layout. ReadFromString cuts // comments from the lines, reads [Config], and parses
 * each table through RoadDesignAPI.GetTable. Horizontal geometry comes from the [JDTable]
 * intersection points when that table has rows, otherwise from [LineElements]. The [BrokenLinks]
 * rows are passed to both the horizontal and the vertical line builders. [CrossSection] and
 * [AddHeights] rows are kept as vertical corrections that VerCorrections merges on demand, and
 * GetFileString emits every non-null table under its header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 公路纵、横路线参数
    /// 路线转角：身距右，负距左
    /// </summary>
    public class RoadLineDesign
    {
        #region paramters
        //交点参数：交点序号无意义,额外的数据无意义
        //       3             交点         交点线类型       Pn/Pc/Pr  Pn/Pc/Pr  n/c/r       曲线半径      第一缓和曲线长 第二缓和曲线长
        //       0            * JD             ,         * 0 P ,0 P ,0,                ,   * 0      ,  * 0   ,   * 0   ,   * 0   ,
        internal List<PointElement> PointElements { get; set; }
        //[Config]
        //StartMileage=2519580.46344000
        internal double StartMileage { get; set; }

        #endregion

        #region Hor

        /// <summary>
        /// The hor design elements
        /// </summary>
        internal List<HorDesignElement> HorDesignElements
        {
            // Set by ReadFromString: on the JD path these are the elements
            // RoadDesignAPI.GetHorLine derives from the intersection points, otherwise they are
            // the parsed [LineElements] rows; ReadFromString fails if this list ends up empty.
            get;
            set;
        }

        /// <summary>
        /// Gets the Hor design elements count.
        /// </summary>
        /// <value>
        /// The Hor design elements count.
        /// </value>
        public int HorDesignElementsCount
        {
            // Reads 0 instead of throwing while the list is unset; VerDesignElementsCount follows
            // the same rule.
            get
            {
                return this.HorDesignElements != null ? this.HorDesignElements.Count : 0;
            }
        }

        /// <summary>
        /// The broken link elements
        /// </summary>
        internal List<BrokenLinkElement> BrokenLinkElements
        {
            // Rows of [BrokenLinks], each a pair of chainages, passed to both horizontal and
            // vertical line building.
            get;
            set;
        }
        #endregion

        #region ver

        /// <summary>
        /// 竖曲线原始参数
        /// </summary>
        internal List<VerRawDesignElement> VerRawDesignElements
        {
            // Kept so GetFileString can write the raw rows back; Vertical_Element_table holds what
            // pretreatment_Vertical_curve computes from them.
            get;
            set;
        }

        /// <summary>
        /// 通过计算得出的竖挠线线参数
        /// </summary>
        internal List<VerDesignElement> Vertical_Element_table
        {
            get;
            set;
        }

        public int VerDesignElementsCount
        {
            get
            {
                return this.Vertical_Element_table != null ? this.Vertical_Element_table.Count : 0;
            }
        }
        #endregion


        #region hor
        /// <summary>
        /// Horizontal line objects that the coordinate methods in RoadLineDesignExtend work on;
        /// those methods return an error while this is null.
        /// </summary>
        public List<BaseHorLine> HorLines
        {
            get;
            set;
        }
        #endregion


        #region ver
        /// <summary>
        /// Built by RoadDesignAPI.pretreatment_Vertical_curve from the raw vertical rows together
        /// with the broken links.
        /// </summary>
        public List<BaseVerLine> VerLines
        {
            get;
            set;
        }
        #endregion

        #region 变坡修正
        /// <summary>
        /// 获取所有变坡修正 
        /// 包括 加高、曲线变坡
        /// </summary>
        public BaseVerCorrection[] VerCorrections
        {
            get
            {
                // The cached array is reused only while its length equals the current count of
                // CrossSections plus AddHeightCorrections. Example: 3 superelevation rows and 2
                // height rows cache 5 entries; adding a sixth row changes the count, so the array
                // is rebuilt.
                if (this.verCorrections != null)
                {
                    int count = 0;
                    if (this.CrossSections != null)
                    {
                        count += this.CrossSections.Count;
                    }
                    if (this.AddHeightCorrections != null)
                    {
                        count += this.AddHeightCorrections.Count;
                    }
                    if (count == this.verCorrections.Length)
                    {
                        return this.verCorrections;
                    }
                }
                //属性为空,则取最新值写入属性
                List<BaseVerCorrection> tmpCorrections = new List<BaseVerCorrection>(20);
                if (this.CrossSections != null)
                {
                    tmpCorrections.AddRange(this.CrossSections);
                }
                if (this.AddHeightCorrections != null)
                {
                    tmpCorrections.AddRange(this.AddHeightCorrections);
                }
                // Superelevation entries come first, then height additions, each in list order.
                this.verCorrections = tmpCorrections.ToArray();
                return this.verCorrections;
            }
        }
        /// <summary>
        /// Null until VerCorrections is first read.
        /// </summary>
        private BaseVerCorrection[] verCorrections = null;

        /// <summary>
        /// Gets or sets the super elevationCorrections.
        /// 超高线数据
        /// </summary>
        /// <value>
        /// The super elevationCorrections.
        /// </value>
        public List<SuperelevationCorrection> CrossSections
        {
            // Rows of [CrossSection]; these are placed first in VerCorrections.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the addheight corrections.
        /// 加高线数据
        /// </summary>
        /// <value>
        /// The addheight corrections.
        /// </value>
        public List<AddHeightCorrection> AddHeightCorrections
        {
            get;
            set;
        }
        #endregion

        #region method
        /// <summary>
        /// Reads from string.
        ///无竖曲线表格、交点表格时,返回 错误信息
        /// </summary>
        /// <param name="lines">The lines.</param>
        /// <returns></returns>
        public static CommonExecuteResult<RoadLineDesign> ReadFromString(string[] lines)
        {

            // Cuts each line at its first "//" and trims the rest, writing back into the caller's
            // array; lines without "//" stay untrimmed. This runs before GetConfig and every table
            // reader so that they all see the lines without trailing comments. Callers that reuse
            // the array afterwards also see the cut lines.
            for (int i = 0; i < lines.Length; i++)
            {
                int index = lines[i].IndexOf("//");
                if (index >= 0)
                {
                    lines[i] = lines[i].Substring(0, index).Trim();
                }
            }

            // Key/value pairs from [Config]; only StartMileage is used here.
            var configDic = RoadDesignAPI.GetConfig(lines);

            //交点参数
            var allPointUnList = new List<PointElement>(20);
            //线元参数
            var allHorDesignElement = new List<HorDesignElement>(20);
            //断链参数
            var allBrokenLinkElement = new List<BrokenLinkElement>(20);
            //纵坡设计元素
            var allSuperelevationCorrection = new List<SuperelevationCorrection>(20);

            //加高设计元素
            var allAddHeightCorrection = new List<AddHeightCorrection>(20);
            //给的 变坡点
            var allVerRawDesignElement = new List<VerRawDesignElement>(20);

            // Stays 0 when the geometry comes from [LineElements].
            double startMileage = 0;
            #region 交点参数
            //设计交点表格设计线元
            var getPointResult = GetJdTable(lines);
            // A failed table read returns at once with its exception, so later tables are not
            // read. The order is JD table, then line elements if needed, broken links, cross
            // sections, height additions and vertical elements.
            if (!getPointResult.IsSuccess)
            {
                return new CommonExecuteResult<RoadLineDesign>(getPointResult.InnerException);
            }
            else
            {
                allPointUnList.AddRange(getPointResult.Content);

                // Rows in [JDTable] take precedence, and [LineElements] is then never parsed;
                // without JD rows, [LineElements] must parse and every circle-curve element needs
                // a nonzero start radius.
                if (allPointUnList.Count > 0)
                {
                    //以交点参数可计算得到线元参数
                    if (!configDic.ContainsKey("StartMileage"))
                    {
                        startMileage = allPointUnList[0].StartMileage;
                    }
                    else
                    {
                        // A [Config] StartMileage overrides the first JD row's start chainage.
                        startMileage = configDic["StartMileage"];
                    }
                }
                else
                {
                    var HorDesignElementResult = GetLineElements(lines);
                    if (!HorDesignElementResult.IsSuccess)
                    {
                        return new CommonExecuteResult<RoadLineDesign>(HorDesignElementResult.InnerException);
                    }
                    allHorDesignElement.AddRange(HorDesignElementResult.Content);
                    //圆曲线起始半径!=0     int:对应线段编号
                    int index = 0;
                    foreach (var HorDesign in allHorDesignElement)
                    {
                        if (HorDesign.LineType == HorLineType.CircleCurve)
                        {
                            if (HorDesign.StartPointRadius == 0)
                            {
                                // index counts every element, not only circles, so the 1-based
                                // number in the message is the element's position in the table: a
                                // zero-radius circle in the third row reports 3.
                                return new CommonExecuteResult<RoadLineDesign>(new Exception(string.Format("第{0}个线元素，圆曲线起始半径不能为0", index + 1)));
                            }
                        }
                        index++;

                    }
                }
                #endregion

                #region 断链 纵坡
                //断链参数
                var getBrokenLinkElementResult = GetBrokenLinks(lines);
                if (!getBrokenLinkElementResult.IsSuccess)
                {
                    return new CommonExecuteResult<RoadLineDesign>(getBrokenLinkElementResult.InnerException);
                }
                allBrokenLinkElement.AddRange(getBrokenLinkElementResult.Content);

                //纵坡设计元素
                var getSuperelevationCorrectionResult = GetCrossSections(lines);
                if (!getSuperelevationCorrectionResult.IsSuccess)
                {
                    return new CommonExecuteResult<RoadLineDesign>(getSuperelevationCorrectionResult.InnerException);
                }
                allSuperelevationCorrection.AddRange(getSuperelevationCorrectionResult.Content);


                var getAddHeightCorrectionResult = GetAddHeights(lines);
                if (!getAddHeightCorrectionResult.IsSuccess)
                {
                    return new CommonExecuteResult<RoadLineDesign>(getAddHeightCorrectionResult.InnerException);
                }
                allAddHeightCorrection.AddRange(getAddHeightCorrectionResult.Content);


                //变坡点 参数
                var getVerRawDesignElementResult = GetVerElements(lines);
                if (!getVerRawDesignElementResult.IsSuccess)
                {
                    return new CommonExecuteResult<RoadLineDesign>(getVerRawDesignElementResult.InnerException);
                }
                allVerRawDesignElement.AddRange(getVerRawDesignElementResult.Content);

                #endregion

                // Assigned on both branches below.
                List<BaseHorLine> HorLines;
                #region hor
                // Tests the same unchanged JD row count as above, so the same source of geometry
                // is used.
                if (allPointUnList.Count > 0)
                {
                    //根据线元拆分规则，得到线形
                    (var baseHorLines, _, var HorRawDesignElement) = RoadDesignAPI.GetHorLine(allPointUnList, allBrokenLinkElement);
                    HorLines = baseHorLines;
                    // The derived line elements replace the empty list, so the emptiness check
                    // below and GetFileString see them.
                    allHorDesignElement = HorRawDesignElement;

                }
                else
                {
                    (var baseHorLines, var primaryElementTable) = RoadDesignAPI.Primary_point(allHorDesignElement, allBrokenLinkElement);

                    HorLines = baseHorLines;
                    // On the line-element path, a built line whose length is exactly 0, or whose
                    // indexer slots 0–9 hold a NaN, rejects the whole file; IndexOf gives the
                    // 1-based position used in the message.
                    foreach (var item in baseHorLines)
                    {
                        if (item.Lenght == 0)
                        {
                            return new CommonExecuteResult<RoadLineDesign>(new Exception(string.Format("第{0}个线元长度为0，请检线元起始里程、结束里程！", baseHorLines.IndexOf(item) + 1)));
                        }
                        if (!item.IsDataVailable())
                        {
                            return new CommonExecuteResult<RoadLineDesign>(new Exception(string.Format("第{0}个线元输入有误，注意检查！", baseHorLines.IndexOf(item) + 1)));
                        }
                    }
                }
                #endregion

                #region ver 
                (var baseVerLines, var verElement_table) = RoadDesignAPI.pretreatment_Vertical_curve(allVerRawDesignElement, allBrokenLinkElement);
                #endregion
                
                #region 有无平曲线判定
                // Whichever path supplied the horizontal elements, an empty result is an error;
                // vertical data alone does not produce a design.
                if (allHorDesignElement.Count > 0)
                {
                }
                else
                {
                    return new CommonExecuteResult<RoadLineDesign>(new Exception("没有加载到平曲线设计元素"));
                }
                #endregion
                // On the line-element path PointElements is an empty list, not null, so
                // GetFileString still writes a [JDTable] header with no rows, and StartMileage
                // stays 0.
                return new CommonExecuteResult<RoadLineDesign>(new RoadLineDesign()
                {
                    Vertical_Element_table = verElement_table,
                    PointElements = allPointUnList,
                    HorDesignElements = allHorDesignElement,
                    BrokenLinkElements = allBrokenLinkElement,
                    VerRawDesignElements = allVerRawDesignElement,
                    StartMileage = startMileage,
                    CrossSections = allSuperelevationCorrection,
                    AddHeightCorrections = allAddHeightCorrection,
                    HorLines = HorLines,
                    VerLines = baseVerLines

                });

            }
        }

        /// <summary>
        /// Gets the cross sections.
        /// </summary>
        /// <param name="lines">The lines.</param>
        /// <returns></returns>
        internal static CommonExecuteResult<List<SuperelevationCorrection>> GetCrossSections(string[] lines)
        {
            var result = RoadDesignAPI.GetTable(lines, CrossSectionHeader, (columns, index) =>
            {
                // Rows with fewer than six columns give null instead of an array; other rows
                // become an array of SuperelevationCorrection.PropertiesCount values via
                // CommonGetArray, and each array is then wrapped in a SuperelevationCorrection.
                if (columns.Length < 6)
                {
                    return null;
                }

                return RoadDesignAPI.CommonGetArray(SuperelevationCorrection.PropertiesCount, columns);

            });
            if (!result.IsSuccess)
            {
                return new CommonExecuteResult<List<SuperelevationCorrection>>(result.InnerException);
            }
            return new CommonExecuteResult<List<SuperelevationCorrection>>(result.Content.Select(t => new SuperelevationCorrection(t)).ToList());
        }

        /// <summary>
        /// Gets the ver elements.
        /// </summary>
        /// <param name="lines">The lines.</param>
        /// <returns></returns>
        internal static CommonExecuteResult<List<VerRawDesignElement>> GetVerElements(string[] lines)
        {
            var result = RoadDesignAPI.GetTable(lines, VerElementsHeader, (columns, index) =>
            {
                // Needs at least two columns; the array width comes from
                // VerRawDesignElement.PropertiesCount.
                if (columns.Length < 2)
                {
                    return null;
                }
                return RoadDesignAPI.CommonGetArray(VerRawDesignElement.PropertiesCount, columns);
            });
            if (!result.IsSuccess)
            {
                return new CommonExecuteResult<List<VerRawDesignElement>>(result.InnerException);
            }
            return new CommonExecuteResult<List<VerRawDesignElement>>(result.Content.Select(t => new VerRawDesignElement(t)).ToList());
        }

        /// <summary>
        /// Gets the broken links.
        /// </summary>
        /// <param name="lines">The lines.</param>
        /// <returns></returns>
        internal static CommonExecuteResult<List<BrokenLinkElement>> GetBrokenLinks(string[] lines)
        {
            var result = RoadDesignAPI.GetTable(lines, BrokenLinksHeader, (columns, index) =>
            {
                // Parses only the first two columns itself, after trimming; extra columns are
                // ignored, and an unparsable value in either column gives null.
                if (columns.Length < 2)
                {
                    return null;
                }
                if (!double.TryParse(columns[0].Trim(), out double sta1))
                {
                    return null;
                }
                if (!double.TryParse(columns[1].Trim(), out double sta2))
                {
                    return null;
                }
                return new double[] { sta1, sta2 };
            });
            if (!result.IsSuccess)
            {
                return new CommonExecuteResult<List<BrokenLinkElement>>(result.InnerException);
            }
            return new CommonExecuteResult<List<BrokenLinkElement>>(result.Content.Select(t => new BrokenLinkElement(t)).ToList());
        }

        /// <summary>
        /// Gets the add heights.
        /// </summary>
        /// <param name="lines">The lines.</param>
        /// <returns></returns>
        internal static CommonExecuteResult<List<AddHeightCorrection>> GetAddHeights(string[] lines)
        {
            var result = RoadDesignAPI.GetTable(lines, AddHeightsHeader, (columns, index) =>
             {
                 // Needs the four columns that AddHeightCorrection maps to slots 0–3: effective
                 // length, increment, start chainage and end chainage.
                 if (columns.Length < 4)
                 {
                     return null;
                 }

                 return RoadDesignAPI.CommonGetArray(expectLen: AddHeightCorrection.PropertiesCount, columns: columns);

             });
            if (!result.IsSuccess)
            {
                return new CommonExecuteResult<List<AddHeightCorrection>>(result.InnerException);
            }
            return new CommonExecuteResult<List<AddHeightCorrection>>(result.Content.Select(t => new AddHeightCorrection(t)).ToList());
        }

        /// <summary>
        /// Gets the line elements.
        /// </summary>
        /// <param name="lines">The lines.</param>
        /// <returns></returns>
        internal static CommonExecuteResult<List<HorDesignElement>> GetLineElements(string[] lines)
        {
            var result = RoadDesignAPI.GetTable(lines, LineElementsHeader, (columns, index) =>
            {
                // Needs at least ten columns, matching the ten values GetFileString writes per
                // line element.
                if (columns.Length < 10)
                {
                    return null;
                }


                return RoadDesignAPI.CommonGetArray(HorDesignElement.PropertiesCount, columns);

            });
            if (!result.IsSuccess)
            {
                return new CommonExecuteResult<List<HorDesignElement>>(result.InnerException);
            }
            return new CommonExecuteResult<List<HorDesignElement>>(result.Content.Select(t => new HorDesignElement(t)).ToList());
        }

        /// <summary>
        /// 得到 原始的JD表格数据
        /// </summary>
        /// <param name="lines">The lines.</param>
        /// <returns></returns>
        internal static CommonExecuteResult<List<PointElement>> GetJdTable(string[] lines)
        {
            var result = RoadDesignAPI.GetTable(lines, JdTableHeader, (columns, index) =>
                        {
                            // Needs at least eight columns. Column 0 is never parsed: slot 0 takes
                            // the index GetTable passes, and columns 1 onward must all parse as
                            // double, untrimmed, or the row gives null. The array is as long as
                            // the row, so extra columns are kept.
                            if (columns.Length < 8)
                            {
                                return null;
                            }
                            //设置了起点,增加了桩号这一列,故需使用自定义的方法
                            var tuples = new double[columns.Length];
                            tuples[0] = index;
                            for (int i = 1; i < columns.Length; i++)
                            {
                                if (!double.TryParse(columns[i], out double value))
                                {
                                    return null;
                                }
                                tuples[i] = value;
                            }
                            return tuples;
                        });
            if (!result.IsSuccess)
            {
                return new CommonExecuteResult<List<PointElement>>(result.InnerException);
            }
            return new CommonExecuteResult<List<PointElement>>(result.Content.Select(t => new PointElement(t)).ToList());
        }


        /// <summary>
        /// Gets the file string.
        /// </summary>
        /// <returns></returns>
        public string GetFileString()
        {
            // Writes each non-null table under its header in a fixed order, in the format
            // ReadFromString reads back. The [Config] StartMileage is not written here.
            StringBuilder content = new StringBuilder(10000);
            // Column 0 written here is replaced by the index GetTable passes when GetJdTable reads
            // the file back.
            if (this.PointElements != null)
            {
                content.AppendLine(JdTableHeader);
                foreach (var element in this.PointElements)
                {

                    // A comma follows every value except index 8, so a row holds all nine values,
                    // the start chainage at index 1 included.
                    for (int attr = 0; attr < 9; attr++)
                    {
                        content.Append(element[attr].ToString("F5"));
                        if (attr % 8 > 0 || attr == 0)
                        {
                            content.Append(',');
                            continue;
                        }
                    }
                    content.AppendLine();
                }
            }


            if (this.HorDesignElements != null)
            {
                content.AppendLine(LineElementsHeader);
                foreach (var element in this.HorDesignElements)
                {
                    // Separator rule used for every table below: attr % (n - 1) > 0 or attr == 0
                    // puts a comma after each value except the last. Here n is 10, so slots 0–8
                    // are followed by commas and slot 9 ends the row.
                    for (int attr = 0; attr < 10; attr++)
                    {
                        content.Append(element[attr].ToString("F5"));
                        if (attr % 9 > 0 || attr == 0)
                        {
                            content.Append(',');
                            continue;
                        }
                    }
                    content.AppendLine();
                }
            }
            if (this.BrokenLinkElements != null)
            {
                content.AppendLine(BrokenLinksHeader);
                foreach (var element in this.BrokenLinkElements)
                {
                    // With two values, attr % 1 is always 0, so only the attr == 0 test adds the
                    // single comma, giving "a,b".
                    for (int attr = 0; attr < 2; attr++)
                    {
                        content.Append(element[attr].ToString("F5"));
                        if (attr % 1 > 0 || attr == 0)
                        {
                            content.Append(',');
                            continue;
                        }
                    }
                    content.AppendLine();
                }
            }
            if (this.VerRawDesignElements != null)
            {
                content.AppendLine(VerElementsHeader);
                foreach (var element in this.VerRawDesignElements)
                {
                    // Three values: commas follow slots 0 and 1.
                    for (int attr = 0; attr < 3; attr++)
                    {
                        content.Append(element[attr].ToString("F5"));
                        if (attr % 2 > 0 || attr == 0)
                        {
                            content.Append(',');
                            continue;
                        }
                    }
                    content.AppendLine();
                }
            }
            if (this.CrossSections != null)
            {
                content.AppendLine(CrossSectionHeader);
                foreach (var element in this.CrossSections)
                {
                    // Seven values: commas follow slots 0–5.
                    for (int attr = 0; attr < 7; attr++)
                    {
                        content.Append(element[attr].ToString("F5"));
                        if (attr % 6 > 0 || attr == 0)
                        {
                            content.Append(',');
                            continue;
                        }
                    }
                    content.AppendLine();
                }
            }
            if (this.AddHeightCorrections != null)
            {
                content.AppendLine(AddHeightsHeader);
                foreach (var element in this.AddHeightCorrections)
                {
                    // Four values: attr % 3 puts commas after slots 0–2. As everywhere in this
                    // method, values are written with five decimals.
                    for (int attr = 0; attr < AddHeightCorrection.PropertiesCount; attr++)
                    {
                        content.Append(element[attr].ToString("F5"));
                        if (attr % 3 > 0 || attr == 0)
                        {
                            content.Append(',');
                            continue;
                        }
                    }
                    content.AppendLine();
                }
            }

            return content.ToString();
        }
        #endregion

        #region 字符串头
        /// <summary>
        /// Section markers that ReadFromString's table readers look for and that GetFileString
        /// writes before each table.
        /// </summary>
        public const string CrossSectionHeader = "[CrossSection]";
        public const string AddHeightsHeader = "[AddHeights]";
        public const string LineElementsHeader = "[LineElements]";
        public const string JdTableHeader = "[JDTable]";
        public const string BrokenLinksHeader = "[BrokenLinks]";
        public const string VerElementsHeader = "[VerElements]";
        #endregion
    }
}
