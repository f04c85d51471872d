/*
 * Adapts the inherited Leica-style request and reply strings to an instrument that carries a
 * sequence number in each message. Every overridden command or format getter asks the injected
 * provider for a number, kept in the shared sequenceNumber field, and rewrites the base string so
 * each colon becomes ",n:". When the provider declines, the getter returns an empty string
 * instead. The overridden reply patterns expect the echoed number as an SNUM group between
 * "%R1P,0," and the return code. Section-id and authentication helpers add their own request text
 * and reply patterns, which require the number 0.
 */
using System.Text.RegularExpressions;

namespace TsControlor.CMD
{
	public class CMD_Zhongwei : CMD_Leica
	{
		/// <summary>
		/// Read on every getter call, so replacing it takes effect on the next command read. If it
		/// is null, any command getter throws NullReferenceException before the base string is
		/// touched.
		/// </summary>
		public ISequenceNumberProvider numProvider { get; set; }       
		/// <summary>
		/// Kept as a plain constant: no getter in this class adds a sequence number to it, and
		/// isSectionId's reply pattern expects the number 0.
		/// </summary>
		public const string CMD_GetSectionId = "%R1Q,5105:";
		private const string gp = "SNUM";
		public override string CMDStopMeasureAndMotor
		{
			get
			{
				// Replace rewrites every colon in the base string, not only the first. For a base
				// string shaped like "%R1Q,5105:" and a provided number 7, the result is
				// "%R1Q,5105,7:". The provider receives the field by reference, so whatever value
				// it leaves there is both inserted here and kept for the next call.
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDStopMeasureAndMotor.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDPowerOff
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDPowerOff.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetStation
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetStation.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetAtmCorr
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetAtmCorr.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDQuickDist
		{
			get
			{
				// Reading this property twice, for example once to log and once to send, calls the
				// provider twice, so the two strings may carry different numbers.
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDQuickDist.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetUserAtrState
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetUserAtrState.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetFineAdjustMode
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetFineAdjustMode.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetUserSpiral
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetUserSpiral.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetReadTimeout
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetReadTimeout.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDReadTol
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDReadTol.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetPrismType
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetPrismType.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetPrismType_
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetPrismType_.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetTargetType
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetTargetType.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetIntTemp
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetIntTemp.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetEglIntensity
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetEglIntensity.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDReadLockStatus
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDReadLockStatus.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetAngSwitch
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetAngSwitch.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetEdmMode
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetEdmMode.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetHeight
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetHeight.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetInclineSwitch
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetInclineSwitch.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetPrismCorr
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetPrismCorr.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetAtmPpm
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetAtmPpm.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetSlopeDistCorr
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetSlopeDistCorr.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetFace
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetFace.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}

		public override string CMDGetInstrumentName
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetInstrumentName.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDGetIntrumentID
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetIntrumentID.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDSearchTarget
		{
			get
			{
				// Nothing is cached: each read evaluates the base getter and the provider again
				// and builds a new string.
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDSearchTarget.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}

		public override string CMDGetATRCorr
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetATRCorr.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDAtuoTrackingOn
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDAtuoTrackingOn.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMD_AUT_LockIn
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMD_AUT_LockIn.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDAtuoTrackingOff
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDAtuoTrackingOff.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}

		protected override string SetStationNEZFormat
		{
			get
			{
				// For format templates the rewrite runs on the template text itself, so the number
				// is fixed when the template is read, before any values are placed into it. Every
				// colon in the template is rewritten, including one that might sit inside a
				// placeholder's format specifier, so the header colon has to be the template's
				// only one.
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.SetStationNEZFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string SetPrismTypeFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.SetPrismTypeFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string SetTargetTypeFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.SetTargetTypeFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string SetUserPrismDefFormat
		{
			get
			{
				// As with every format getter, a declined provider yields an empty template, so
				// anything built from it afterwards starts from an empty string.
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.SetUserPrismDefFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;

			}
		}
		protected override string SetPrismType2Format
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.SetPrismType2Format.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string SetOrientationFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.SetOrientationFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string SetHeightFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.SetHeightFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		public override string CMDCheckPower
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDCheckPower.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string SetAtmPpmFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.SetAtmPpmFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDSearchFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDSearchFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDFineAdjustFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDFineAdjustFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDSetTolFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDSetTolFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDMakePositioningFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDMakePositioningFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDSetUserSpiralFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDSetUserSpiralFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDSetUserAtrStateFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDSetUserAtrStateFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;

			}
		}
		protected override string CMDMeasDistanceAngleFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDMeasDistanceAngleFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDSetMeasPrgFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDSetMeasPrgFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDSetInclineSwitchFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDSetInclineSwitchFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDSetEdmModeFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDSetEdmModeFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDGetSimpleMeaFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetSimpleMeaFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDGetFullMeasFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetFullMeasFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDGetAngle5Format
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetAngle5Format.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDGetAngle1Format
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetAngle1Format.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDSetVelocityFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDSetVelocityFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDChangeFaceFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDChangeFaceFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDSetFineAdjustModeFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDSetFineAdjustModeFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDPowerSearchSetEnableRangeFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDPowerSearchSetEnableRangeFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDPowerSearchSetRangeFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDPowerSearchSetRangeFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDSetTimeoutFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDSetTimeoutFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDGetUserPrismDefFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDGetUserPrismDefFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDSetEglIntensityFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDSetEglIntensityFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDStartControllerFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDStartControllerFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDStopControllerFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDStopControllerFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDDoMeasureFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDDoMeasureFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDSetPrismCorrFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDSetPrismCorrFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDSetAngSwitchFormat
		{
			get
			{
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDSetAngSwitchFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDSetLaserpointerFormat
		{
			get
			{

				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDSetLaserpointerFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}
		}
		protected override string CMDSetAtmCorrFormat
		{
			get
			{
				// Last of the wrapped getters. Any CMD_Leica string not overridden here is
				// inherited unchanged and carries no sequence number.
				return numProvider.ProvideSequenceNumber(ref sequenceNumber) ? base.CMDSetAtmCorrFormat.Replace(":", string.Format(",{0}:", sequenceNumber)) : string.Empty;
			}

		}
		/// <summary>
		/// Shared by every getter and changed only through the provider's ref parameter. It starts
		/// at 0, the same number the section-id and authentication reply patterns expect.
		/// </summary>
		private int sequenceNumber = 0;
		/// <summary>
		/// Reply patterns are unanchored, so Regex.Match finds them anywhere in the received text.
		/// Station values arrive east first: "%R1P,0,3:0,100.5,200.25,10,1.6" gives SNUM 3, RC 0,
		/// STE 100.5, STN 200.25, STZ 10, STH 1.6. Numbers must be plain decimals. A value in
		/// exponent form breaks the match unless it is the last field, where only its leading
		/// digits are captured.
		/// </summary>
		protected override string MatchCmdIsStationFormat { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<STE>\\-?\\d+(\\.\\d+)?),(?<STN>\\-?\\d+(\\.\\d+)?),(?<STZ>\\-?\\d+(\\.\\d+)?),(?<STH>\\-?\\d+(\\.\\d+)?)";
		/// <summary>
		/// Captures Lambda, Pressure, DryTemperature and WetTemperature in that order, each
		/// optionally negative.
		/// </summary>
		protected override string MatchAtmCorrFormat { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<Lambda>\\-?\\d+(\\.\\d+)?),(?<Pressure>\\-?\\d+(\\.\\d+)?),(?<DryTemperature>\\-?\\d+(\\.\\d+)?),(?<WetTemperature>\\-?\\d+(\\.\\d+)?)";
		/// <summary>
		/// Matches any numbered reply by its header alone, so it also matches replies meant for the
		/// richer patterns. It serves as the fallback in Is_GetAngle1 and isSectionId.
		/// </summary>
		protected override string MatchIsExecuteResult { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+)";
		protected override string MatchGetSimpleMea { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<har>\\-?\\d+(\\.\\d+)?),(?<var>\\-?\\d+(\\.\\d+)?),(?<sd>\\-?\\d+(\\.\\d+)?)";
		/// <summary>
		/// All three trailing fields are unsigned integers.
		/// </summary>
		protected override string MatchIsCheckPower { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<capacity>\\d+),(?<activepower>\\d+),(?<powersuggest>\\d+)";
		protected override string MatchIsGetFullMeas { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<har>\\-?\\d+(\\.\\d+)?),(?<var>\\-?\\d+(\\.\\d+)?),(?<angleacc>\\-?\\d+(\\.\\d+)?),(?<crossincl>\\-?\\d+(\\.\\d+)?),(?<lenincl>\\-?\\d+(\\.\\d+)?),(?<incl>\\-?\\d+(\\.\\d+)?),(?<sd>\\-?\\d+(\\.\\d+)?)";
		protected override string MatchIsQuickDist { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<Har>\\-?\\d+(\\.\\d+)?),(?<Var>\\-?\\d+(\\.\\d+)?),(?<Sd>\\-?\\d+(\\.\\d+)?)";
		protected override string MatchIsGetAngle5 { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<Har>\\-?\\d+(\\.\\d+)?),(?<Var>\\-?\\d+(\\.\\d+)?)";
		/// <summary>
		/// Traced on the string used in TestIsGetAngle1: SNUM 7, RC 0, har 3.824428110571876, var
		/// 2.397311990075614, angleacc 0.00000471238898, Time 649558, CrossIncline
		/// -0.000026555692414, LengthIncline 0.000060847248507, InclineAcc 0.000004848136811,
		/// TimeHeader 649558, Panwei 0. Time and TimeHeader take integers only, and Panwei takes a
		/// single digit.
		/// </summary>
		protected override string MatchIsGetAngle1 { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<har>\\-?\\d+(\\.\\d+)?),(?<var>\\-?\\d+(\\.\\d+)?),(?<angleacc>\\-?\\d+(\\.\\d+)?),(?<Time>\\-?\\d+),(?<CrossIncline>\\-?\\d+(\\.\\d+)?),(?<LengthIncline>\\-?\\d+(\\.\\d+)?),(?<InclineAcc>\\-?\\d+(\\.\\d+)?),(?<TimeHeader>\\-?\\d+),(?<Panwei>\\d)";
		protected override string MatchIsUserAtrState { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<ONF>\\d+)";
		protected override string MatchIsFineAdjustMode { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<MODE>\\d+)";
		protected override string MatchIsUserSpiral { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<Har>\\-?\\d+(\\.\\d+)?),(?<Var>\\-?\\d+(\\.\\d+)?)";
		protected override string MatchIsReadTimeout { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<TimeoutHz>\\d+),(?<TimeoutV>\\d+)";
		protected override string MatchIsReadTol { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<horTurnningAcc>\\-?\\d+(\\.\\d+)?),(?<verTurnningAcc>\\-?\\d+(\\.\\d+)?)";
		protected override string MatchIsGetPrismType { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<PrismType>\\d+)";
		protected override string MatchIsGetTargetType { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<TargetType>\\d+)";
		/// <summary>
		/// The final field is captured only as an unnamed group of word characters.
		/// </summary>
		protected override string MatchIsGetUserPrismDef { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<PC>\\d+),(?<PT>\\d+),(\\w+)";
		/// <summary>
		/// IntTemp accepts digits only. A negative temperature does not match, and a decimal one
		/// yields only its integer part.
		/// </summary>
		protected override string MatchIsGetIntTemp { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<IntTemp>\\d+)";
		protected override string MatchIsGetEglIntensity { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<EG>\\d+)";
		protected override string MatchIsReadLockStatus { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<LS>\\d+)";
		protected override string MatchIsAngSwitch { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<InclineCorr>\\d+),(?<StandAxisCorr>\\d+),(?<CollimationCorr>\\d+),(?<TiltAxisCorr>\\d+)";
		protected override string MatchIsEdmMode { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<EDM>\\d+)";
		/// <summary>
		/// TargetHeight allows no minus sign, so a negative height does not match.
		/// </summary>
		protected override string MatchIsTargetHeight { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<TargetHeight>\\d+(\\.\\d+)?)";
		protected override string MatchIsInclineSwitch { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<ONF>\\d+)";
		protected override string MatchIsPrismCorr { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<PrismCorr>\\-?\\d+(\\.\\d+)?)";
		protected override string MatchIsAtmPpm { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<AtmPpm>\\-?\\d+(\\.\\d+)?)";
		protected override string MatchIsSlopeDistCorr { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<PpmCorr>\\-?\\d+(\\.\\d+)?),(?<PrismCorr>\\-?\\d+(\\.\\d+)?)";
		protected override string MatchIsGetFace { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<FACE>\\d+)";
		/// <summary>
		/// Exactly six digits are required after the return code. A longer digit run still matches,
		/// capturing its first six.
		/// </summary>
		protected override string MatchIsGetIntrumentID { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),(?<ID>\\d{6})";
		/// <summary>
		/// Stops at the comma after the return code, so it confirms the reply header but captures
		/// no name text.
		/// </summary>
		protected override string MatchIsGetInstrumentName { get; } = "%R1P,0,(?<SNUM>\\d+):(?<RC>\\d+),";
		/// <summary>
		/// Unlike the other patterns, the sequence number here is the literal 0. A section-id reply
		/// echoing any other number falls through to MatchIsExecuteResult in isSectionId.
		/// </summary>
		private string MatchIsSectionId { get; } = "%R1P,0,0:(?<RC>\\d+),(?<SID>\\-?\\d+)";
		/// <summary>
		/// The provider is stored as given; nothing here checks it for null.
		/// </summary>
		public CMD_Zhongwei(ISequenceNumberProvider sequenceNumberProvider)
		{
			numProvider = sequenceNumberProvider;
		}
		/// <summary>
		/// Tries the full angle pattern first and then the bare return-code pattern. True therefore
		/// means the reply was recognised, not that fresh angles were read. SR is handed to both
		/// attempts and is the value to check. Any other reply returns false.
		/// </summary>
		public override bool Is_GetAngle1(string Receive, ref double Har, ref double Var, ref double CrossIncline, ref double LengthIncline, ref int SR)
		{
			Match match = isGetAngle1(Receive, ref Har, ref Var, ref CrossIncline, ref LengthIncline, ref SR);
			if (!match.Success)
			{
				match = isExecuteResult(Receive, ref SR);
				if (!match.Success)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Builds the command object with a null provider, which is enough for parsing but would
		/// make any command getter throw. It parses one sample reply and discards the results
		/// without asserting anything.
		/// </summary>
		public static void TestIsGetAngle1()
		{
			var test = new CMD_Zhongwei(null);
			double Har = 0;
			double Var = 0;
			double CrossIncline = 0;
			double LengthIncline = 0;
			int SR = 0;
			test.isGetAngle1("%R1P,0,7:0,3.824428110571876,2.397311990075614,0.00000471238898,649558,-0.000026555692414,0.000060847248507,0.000004848136811,649558,0", ref Har, ref Var, ref CrossIncline, ref LengthIncline, ref SR);
		}
		/// <summary>
		/// Tries the numbered-0 section-id pattern first. If that fails, it falls back to the
		/// generic return-code pattern, which sets er but leaves sectionId unchanged. The returned
		/// Match is whichever attempt ran last, so its Success is also true for a bare return-code
		/// reply. A return code too long for Int32 makes Convert.ToInt32 throw OverflowException.
		/// </summary>
		private Match isSectionId(string receive, ref ExecuteResult er, ref string sectionId)
		{
			Match match = Regex.Match(receive, this.MatchIsSectionId);
			if (match.Success)
			{
				er = (ExecuteResult)System.Convert.ToInt32(match.Groups["RC"].Value);
				// SID is kept as text, optionally negative.
				sectionId = match.Groups["SID"].Value;
			}
			else
			{
				match = Regex.Match(receive, this.MatchIsExecuteResult);
				if (match.Success)
				{
					er = (ExecuteResult)System.Convert.ToInt32(match.Groups["RC"].Value);
				}
			}
			return match;
		}

		/// <summary>
		/// Returns true for a section-id reply and also for a reply carrying only a return code, so
		/// sectionId is only fresh when the first pattern matched.
		/// </summary>
		public bool IsSectionId(string receive, ref ExecuteResult er, ref string sectionId)
		{
			return this.isSectionId(receive, ref er, ref sectionId).Success;
		}

		/// <summary>
		/// Builds the authentication request without the sequence-number rewrite. The key is placed
		/// verbatim between double quotes and the session id follows unquoted: key K and session 12
		/// give %R1Q,5106:"K",12.
		/// </summary>
		public string CMD_Authenticate(string sKey,string iSessionId)
		{
			return string.Format("%R1Q,5106:\"{0}\",{1}", sKey, iSessionId);
		}

		/// <summary>
		/// Accepts only a reply whose sequence number is the literal 0, and sets er from its return
		/// code. A reply with any other number leaves er unchanged and fails.
		/// </summary>
		private Match isAuthenticate(string receive, ref ExecuteResult er)
		{
			Match match = Regex.Match(receive, @"%R1P,0,0:(?<RC>\d+)");
			if (match.Success)
			{
				er = (ExecuteResult)System.Convert.ToInt32(match.Groups["RC"].Value);
			}
			return match;
		}

		/// <summary>
		/// Reports only whether the reply pattern matched. Matching says nothing about the return
		/// code itself, so er has to be checked separately.
		/// </summary>
		public bool IsAuthenticate(string receive, ref ExecuteResult er)
		{
			return this.isAuthenticate(receive, ref er).Success;
		}

	}
}
