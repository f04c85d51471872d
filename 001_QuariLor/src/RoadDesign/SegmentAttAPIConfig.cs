/*
 * Bundles the road alignment design, the tunnel shifts and the measuring tool sizes, and reads or
 * writes them as one text file. ReadFromString splits the content into lines, parses the road
 * design and then the tunnel shifts from the same lines, and lets [Config] entries override the
 * default tool sizes. GetFileString writes both parts followed by a [Config] section in the layout
 * ReadFromString reads.
 */
using System;
using System.Linq;
using System.Text;

namespace QuariLor.RoadDesign
{
    public class SegmentAttAPIConfig
    {
        /// <summary>
        /// 隧道单位管片姿态计算工具尺寸数据结构体
        /// </summary>
        public SegmentToolSizes SegmentToolSizes { get; set; } = new SegmentToolSizes()
        {
            TunnelRadius = 2.75,
            RulerLenght = 1.5,
            RulerOffset = 0.05
        };

        /// <summary>
        /// 路线设计数据
        /// </summary>
        public RoadLineDesign RoadLineDesign { get; set; }


        /// <summary>
        /// 隧道参考线
        /// </summary>
        public TunnelShifts TunnelShifts { get; set; }


        public static CommonExecuteResult<SegmentAttAPIConfig> ReadFromString(string content)
        {
            // Only "\n" separates lines, so text with CRLF endings keeps "\r" on its lines, and
            // blank entries are dropped.
            var lines = content.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // RoadLineDesign.ReadFromString cuts "//" comments from this same array in place, so
            // TunnelShifts and GetConfig below read the stripped lines.
            var designResult = QuariLor.RoadDesign.RoadLineDesign.ReadFromString(lines);
            if (!designResult.IsSuccess)
            {
                return designResult.ToErrorRes<SegmentAttAPIConfig>();
            }
            var tunnelShifts = TunnelShifts.ReadFromString(lines);
            if (!tunnelShifts.IsSuccess)
            {
                return tunnelShifts.ToErrorRes<SegmentAttAPIConfig>();
            }
            else
            {
                var segmentAttAPIConfig = new SegmentAttAPIConfig()
                {
                    RoadLineDesign = designResult.Content,
                    TunnelShifts = tunnelShifts.Content
                };
                // Any key that is absent keeps its default (2.75, 1.5, 0.05). Keys are matched
                // exactly, including the spelling RulerLenght.
                var dic = RoadDesignAPI.GetConfig(lines);
                if (dic.ContainsKey("RulerLenght"))
                {
                    segmentAttAPIConfig.SegmentToolSizes.RulerLenght = dic["RulerLenght"];
                }
                if (dic.ContainsKey("TunnelRadius"))
                {
                    segmentAttAPIConfig.SegmentToolSizes.TunnelRadius = dic["TunnelRadius"];
                }
                if (dic.ContainsKey("RulerOffset"))
                {
                    segmentAttAPIConfig.SegmentToolSizes.RulerOffset = dic["RulerOffset"];
                }
                return segmentAttAPIConfig.ToExecuteResult();
            }
        }



        public string GetFileString()
        {
            StringBuilder content = new StringBuilder(10000);

            // Both RoadLineDesign and TunnelShifts are dereferenced, so both must be set before
            // calling.
            content.Append(this.RoadLineDesign.GetFileString());
            content.Append(this.TunnelShifts.GetFileString());
            content.AppendLine(ConfigHeader);
            content.AppendLine($"TunnelRadius={this.SegmentToolSizes.TunnelRadius.ToString("F5")}");
            content.AppendLine($"RulerLenght={this.SegmentToolSizes.RulerLenght.ToString("F5")}");
            content.AppendLine($"RulerOffset={this.SegmentToolSizes.RulerOffset.ToString("F5")}");
            // StartMileage is written here because RoadLineDesign.GetFileString does not write it;
            // on reading, it overrides the first JD row's start chainage.
            content.AppendLine($"StartMileage={this.RoadLineDesign.StartMileage.ToString("F5")}");

            return content.ToString();
        }

        public const string ConfigHeader = "[Config]";
    }

    /// <summary>
    /// 隧道单位管片姿态计算工具尺寸数据结构体
    /// </summary>
    public class SegmentToolSizes
    {
        /// <summary>
        /// 隧道半径
        /// </summary>
        public double TunnelRadius { get; set; }

        /// <summary>
        /// 尺子长度
        /// </summary>
        public double RulerLenght { get; set; }

        /// <summary>
        /// 尺子偏差量
        /// </summary>
        public double RulerOffset { get; set; }


    }
}
