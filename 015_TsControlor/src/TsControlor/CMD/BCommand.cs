/*
 * Holds a set of instrument setting choices, each starting from a fixed default.
 * MeasureDistanceUnit and PrismConst have no initializer, so they start at the enum's zero value
 * and 0.
 */
using System.Xml.Serialization;
namespace TsControlor.CMD
{
	public class BCommand
	{
	
		public TempAndAirUnit tempAndAirUnit{get;set;} = TempAndAirUnit.C_hPa;//距离，温度，气压单位选择
		public MeasureDistanceUnit MeasureDistanceUnit{get;set;}//距离的单位
		public CRcorrect  CRcorrect{get;set;}=CRcorrect.NONE;//改正模式
		public AngleMesUnit AngleMesUnit{get;set;}=AngleMesUnit.degree;//角度显示的模式
		public AngleResol AngleResol{get;set;} = AngleResol.high;//角度解析度
		public VangleDis VangleDis{get;set;}=VangleDis.Zenith ;//设定竖直角变换角度设定天顶距或倾斜角
		public VcircelIndex VcircelIndex{get;set;}= VcircelIndex.Auto ;//设定竖直盘指标处理方式
		public TiltAngCmp TiltAngCmp{get;set;}=TiltAngCmp.Yes ;//是否启用倾斜改正
		public HcircleIndex HcircleIndex{get;set;}=HcircleIndex.Auto ;//设定水平盘指标
		public CoorFormat CoorFormat{get;set;}=CoorFormat.NEZ ;//设定坐标格式
		public double PrismConst{get;set;}//棱镜系数

        public BCommand()
        {
        }
    }
}
