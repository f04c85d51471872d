/*
 * Extension methods that convert the design enums to and from the numeric codes used in table
 * rows. TurnDirection uses 0 for None, 1 for Left and -1 for Right; HorLineType uses 0/1/2 for
 * straight line, circle and ease curve; VerLineType uses 0/1; TunnelSectionLineType uses 0 for
 * straight and 1 for circle. Unmatched values fall back to 0 or to the first member, except the
 * tunnel section type, which falls back to 1 and to Circle.
 */
namespace QuariLor.RoadDesign
{
    public static class EnumProperties
    {
		#region TurnDirection
		public static int ToNum(this TurnDirection dir)
		{
			switch (dir)
			{
				case TurnDirection.None:
					return 0;
				case TurnDirection.Left:
					return 1;
				case TurnDirection.Right:
					return -1;
				default:
					return 0;
			}
		}

		#endregion

		#region HorLineType
		public static int ToNum(this HorLineType lineType)
		{
			switch (lineType)
			{
				case HorLineType.StraightLine:
					return 0;
				case HorLineType.CircleCurve:
					return 1;
				case HorLineType.EaseCurve:
					return 2;
				default:
					return 0;
			}

		}
		#endregion

		/// <summary>
		/// 从数值转枚举
		/// </summary>
		/// <param name="turnDir"></param>
		/// <returns></returns>
		public static TurnDirection ToLRDirection(this double turnDir)
		{
			// A switch on a double compares exactly: 1.0 maps to Left, while 0.999 falls to the
			// default None.
			switch (turnDir)
			{
				case 0:
					return TurnDirection.None;
				case 1:
					return TurnDirection.Left;
				case -1:
					return TurnDirection.Right;
				default:
					return TurnDirection.None;
			}
		}

		public static HorLineType ToHorLineType(this double lineType)
		{
			switch (lineType)
			{
				case 0:
					return HorLineType.StraightLine;
				case 1:
					return HorLineType.CircleCurve;
				case 2:
					return HorLineType.EaseCurve;
				default:
					return HorLineType.StraightLine;
			}
		}


		public static VerLineType ToVerLineType(this double lineType)
		{

			switch (lineType)
			{
				case 0:
					return VerLineType.StraightLine;
				case 1:
					return VerLineType.Curve;
				default:
					return VerLineType.StraightLine;
			}
		}

		public static int ToNum(this VerLineType lineType)
		{
			switch (lineType)
			{
				case VerLineType.StraightLine:
					return 0;
				case VerLineType.Curve:
					return 1;
				default:
					break;
			}
			return 0;
		}

		public static int ToNum(this TunnelSectionLineType lineType)
		{
			switch (lineType)
			{
				case TunnelSectionLineType.StraightLine:
					return 0;
				case TunnelSectionLineType.Circle:
					return 1;
				default:
					return 1;
			}
		}
		public static TunnelSectionLineType ToTunnelSectionLineType(this double type)
		{
			// Only exact 0 gives StraightLine; any other value, such as 2 or 0.5, gives Circle.
			if (type == 0)
			{
				return TunnelSectionLineType.StraightLine;
			}
			else
			{
				return TunnelSectionLineType.Circle;
			}
		}

	}
}
