/*
 * Drives a Leica total station by chaining asynchronous commands: each call returns a
 * CommonExecuteResult for the send, and the instrument's reply comes back later through a
 * callback. Reflector setup first picks the target type. It then either defines and selects a user
 * prism or selects a built-in prism, and finally switches ATR on or off when asked. Any failed
 * step ends the chain, and its result is passed on. High-precision distance may fine-adjust on the
 * target first, then starts a distance program, reads the full measurement and clears the program
 * before reporting. The IsATROpen flag, set by SetUserAtrState, decides whether fine adjustment
 * runs.
 */
using QuariLor;
using AlveTix.GalrerenComunication;
using System;
using TsControlor.CMD;
using TsControlor.Model;

namespace TsControlor.Manager
{
    public class LeicaTMCMDSender : LeicaTCA2003CMDSender
    {

        /// <summary>
        /// Both arguments go unchanged to the base sender; the parameterless constructor below
        /// leaves setup to the base class.
        /// </summary>
        public LeicaTMCMDSender(ICommunicator Owner
   , BaseInstrument Setting): base(Owner, Setting)
        {
        }

        public LeicaTMCMDSender()
        {
        }

        /// <summary>
        /// The reflector's type picks the branch. Reflectorless sets that target type and, when
        /// autoSetATR is true, switches ATR off. Any other type sets the target type to reflector
        /// and then sets up the prism, switching ATR on when autoSetATR is true. The returned value
        /// belongs to the first command sent; callBack gets the last result of the chain, paired
        /// with the same reflector.
        /// </summary>
        public override CommonExecuteResult SetRefectorConst(ReflectorDefine reflector, bool autoSetATR, Action<ExecuteResult, ReflectorDefine> callBack)
        {
            // Only the user-defined prism path uses this value; for REFLECTORLESS it would be
            // BAP_REFL_UNDEF, and that branch never passes it on.
            BAP_REFLTYPE BAP_REFLTYPE = ConvertRefressTypeToBAP_REFLTYPE(reflector.RefressType);

            if (reflector.RefressType == ReflectorType.REFLECTORLESS)
            {
                return SetReflectLess(ER1 =>
                {
                    if (callBack != null)
                    {
                        callBack.Invoke(ER1, reflector);
                    }
                }, autoSetATR);
            }
            else
            {
                return SetTargetType(BAP_TARGET_TYPE.BAP_REFL_USE, ER2 =>
                {
                    if (ER2 != ExecuteResult.Sucess)
                    {
                        if (callBack != null)
                        {
                            callBack.Invoke(ER2, reflector);
                        }
                    }
                    else
                    {
                        // A user-defined prism must have its constant defined on the instrument
                        // before it is selected; any other prism type is selected directly by
                        // SetLeicaPrism.
                        if (reflector.PrismType == BAP_PRISMTYPE.User_Defined_Prism)
                        {
                            SetSelfDefinePrism(reflector, callBack, BAP_REFLTYPE, autoSetATR);
                        }
                        else
                        {
                            SetLeicaPrism(reflector.PrismType, er =>
                            {
                                if (callBack != null)
                                {
                                    callBack.Invoke(er, reflector);
                                }
                            }, autoSetATR);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Runs three steps in order, each only after the previous reply reports Sucess: define the
        /// user prism with the reflector's constant and type, select it with SetPrismType2, then
        /// switch ATR on if openATR is true. The first failure stops the chain and is reported;
        /// with openATR false, the successful selection result is reported.
        /// </summary>
        protected void SetSelfDefinePrism(ReflectorDefine reflector, Action<ExecuteResult, ReflectorDefine> callBack, BAP_REFLTYPE BAP_REFLTYPE, bool openATR)
        {
            // TSCSTR.APPNAME is passed as both string arguments here, and the same name is passed
            // again to SetPrismType2 below.
            SetUserPrismDef(TSCSTR.APPNAME, reflector.Prism_Constant, BAP_REFLTYPE, TSCSTR.APPNAME, ER3 =>
            {

                if (ER3 != ExecuteResult.Sucess)
                {
                    if (callBack != null)
                    {
                        callBack.Invoke(ER3, reflector);
                    }
                }
                else
                {
                    SetPrismType2(reflector.PrismType, TSCSTR.APPNAME, ER4 =>
                    {
                        if (ER4 != ExecuteResult.Sucess)
                        {
                            if (callBack != null)
                            {
                                callBack.Invoke(ER4, reflector);
                            }
                        }
                        else
                        {
                            if (!openATR)
                            {
                                if (callBack != null)
                                {
                                    callBack.Invoke(ER4, reflector);
                                }

                            }
                            else
                            {
                                SetUserAtrState(ON_OFF_TYPE.ON, ER5 =>
                                {
                                    if (callBack != null)
                                    {
                                        callBack.Invoke(ER5, reflector);
                                    }
                                });
                            }
                        }
                    });


                }
            });
        }

        /// <summary>
        /// As in the user-defined path, ATR is switched on only when SetPrismType succeeds;
        /// otherwise callBack reports the SetPrismType result.
        /// </summary>
        private void SetLeicaPrism(BAP_PRISMTYPE PrismType, Action<ExecuteResult> callBack, bool openATR)
        {
            SetPrismType(PrismType, ER3 =>
            {
                if (!openATR || ER3 != ExecuteResult.Sucess)
                {
                    if (callBack != null)
                    {

                        callBack.Invoke(ER3);
                    }

                }
                else
                {
                    SetUserAtrState(ON_OFF_TYPE.ON, ER4 =>
                    {
                        if (callBack != null)
                        {
                            callBack.Invoke(ER4);
                        }
                    });

                }


            });
        }



        /// <summary>
        /// TAPE and PRISM map to their counterparts and REFLECTORLESS maps to BAP_REFL_UNDEF. Any
        /// other value falls back to BAP_REFL_PRISM, so every input gets a result.
        /// </summary>
        public static BAP_REFLTYPE ConvertRefressTypeToBAP_REFLTYPE(ReflectorType refressType)
        {
            BAP_REFLTYPE result;
            switch (refressType)
            {
                case ReflectorType.TAPE:
                    result = BAP_REFLTYPE.BAP_REFL_TAPE;
                    break;
                case ReflectorType.PRISM:
                    result = BAP_REFLTYPE.BAP_REFL_PRISM;
                    break;
                case ReflectorType.REFLECTORLESS:
                    result = BAP_REFLTYPE.BAP_REFL_UNDEF;
                    break;
                default:
                    result = BAP_REFLTYPE.BAP_REFL_PRISM;
                    break;
            }

            return result;
        }

        /// <summary>
        /// When closeATR is true and the target type is set, the ATR-off result is reported; a
        /// failed target-type command is reported as it is.
        /// </summary>
        protected CommonExecuteResult SetReflectLess(Action<ExecuteResult> callBack, bool closeATR)
        {
            return SetTargetType(BAP_TARGET_TYPE.BAP_REFL_LESS, ER1 =>
            {
                if (closeATR && ER1 == ExecuteResult.Sucess)
                {
                    SetUserAtrState(ON_OFF_TYPE.OFF, ER5 =>
                    {
                        if (callBack != null)
                        {
                            callBack.Invoke(ER5);
                        }
                    });

                }
                else
                {
                    if (callBack != null)
                    {

                        callBack.Invoke(ER1);
                    }
                }
            });
        }

        /// <summary>
        /// Fine adjustment runs first only when a reflector is present and IsATROpen is true;
        /// otherwise the measurement starts at once. IsATROpen reflects the last ATR command sent
        /// through SetUserAtrState, not a state read back from the instrument.
        /// </summary>
        public override CommonExecuteResult GetHightPrecSD(bool haveRefl, Action<SDdata> callBack)
        {
            if (!haveRefl || !IsATROpen)
            {
                return Get_HightPrecSD(callBack);
            }
            else
            {
                return FineAdjust(D =>
                {
                    // A timeout, no target found or inadequate conditions end the measurement with
                    // an SDdata that carries only ER. Every other fine-adjust result goes on to
                    // measure.
                    switch (D)
                    {
                        case ExecuteResult.ExecutionTimeOut:
                        case ExecuteResult.No_Target_Found:
                        case ExecuteResult.Inadequate_environment_conditions:


                            if (callBack != null)
                            {
                                callBack(new SDdata() { ER = D });
                            }
                            break;
                        default:
                            // The returned send result is dropped here because the caller already
                            // received FineAdjust's result.
                            Get_HightPrecSD(callBack);
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Three commands run in sequence: start the default distance program, read the full
        /// measurement with a wait value of 7500 and the instrument's SdMode incline program, then
        /// clear the distance program. callBack fires only after the clear reply, with values taken
        /// from the full-measurement reply; the clear result itself is not reported.
        /// </summary>
        private CommonExecuteResult Get_HightPrecSD(Action<SDdata> callBack)
        {
            return DoMeasure(TMC_MEASURE_PRG.TMC_DEF_DIST, TMC_INCLINE_PRG.TMC_AUTO_INC, d =>
            {
                TMC_INCLINE_PRG theMode = Instrument.SdMode;
                // Taken before GetFullMea sends, so TimeSpent covers the send and the wait for the
                // reply, but not the clear step.
                var sendSdTime = DateTime.Now;
                GetFullMea(7500, theMode, GR =>
                {
                    var timeSpent = (DateTime.Now - sendSdTime).TotalMilliseconds;
                    var commonResult = DoMeasure(TMC_MEASURE_PRG.TMC_CLEAR, TMC_INCLINE_PRG.TMC_AUTO_INC, er =>
                     {
                         if (callBack != null)
                         {
                             // The three incline values are multiplied by 3600 and rounded to one
                             // decimal; for example, 0.00123 becomes 4.428 and then 4.4.
                             callBack(new SDdata()
                             {
                                 Har = GR.Har,
                                 Var = GR.Var,
                                 SD = GR.SD,
                                 ER = GR.SR,
                                 CrossIncl = Math.Round(GR.CrossIncl * 3600, 1),
                                 LenIncl = Math.Round(GR.LenIncl * 3600, 1),
                                 AngleAcc = Math.Round(GR.AngleAcc * 3600, 1),
                                 TimeSpent = timeSpent,
                                 Temperature = GR.Temperature
                             });
                         }
                     });
                    // Returned only to satisfy GetFullMea's Func callback signature.
                    return commonResult;
                });
            });
        }

        #region 仪器功能函数

        /// <summary>
        /// 设置需测量的目标类型
        /// </summary>
        /// <param name="eTargetType">BAP_REFL_LESS 设置电子测量模式为 Reflectorless
        /// BAP_REFL_USE 设置电子测量模式为 Reflector</param>
        /// <param name="callBack"></param>
        public CommonExecuteResult SetTargetType(BAP_TARGET_TYPE eTargetType, Action<ExecuteResult> callBack)
        {
            // The reply handler is registered before the command is written, so a fast reply finds
            // callBack already in place.
            Set_Default_OrginalDataReceive(callBack);
            return WriteLine(CmdProductor.CMD_SetTargetType(eTargetType), true);
        }

        /// <summary>
        ///     打开或关闭ATR功能
        /// </summary>
        /// <param name="ON_OFF_TYPE"></param>
        public override CommonExecuteResult SetUserAtrState(ON_OFF_TYPE ON_OFF_TYPE, Action<ExecuteResult> callBack)
        {
            // The flag changes as soon as the command is sent, whatever the instrument replies,
            // and GetHightPrecSD branches on it.
            IsATROpen = ON_OFF_TYPE == ON_OFF_TYPE.ON;
            Set_Default_OrginalDataReceive(callBack);
            return WriteLine(CmdProductor.CMD_SetUserAtrState(ON_OFF_TYPE), true);
        }

        /// <summary>
        /// 获取完整距离测量数据
        /// </summary>
        /// <returns></returns>
        protected virtual CommonExecuteResult GetFullMea(int time, TMC_INCLINE_PRG TMC_INCLINE_PRG, Func<GetMeasureResult, CommonExecuteResult> callBack)
        {
            // Every received string reaches this handler. Strings that Is_GetFullMeas rejects are
            // ignored, and the handler stays registered for the next one.
            Action<string> OrginalDataReceive = Data =>
               {
                   int I = 0;
                   double Hz = 0;
                   double V = 0;
                   double Hzinclination = 0;
                   double Vinclination = 0;
                   double Vinclination2 = 0;
                   double D2 = 0;
                   if (CmdProductor.Is_GetFullMeas(Data,
                       ref Hz, ref V, ref Hzinclination, ref Vinclination, ref Vinclination2, ref D2,
                       ref I))
                   {
                       // The handler is removed on the first matching reply, so later strings are
                       // not parsed as this measurement and callBack runs at most once.
                       SetCmdStringReceiveCallBack(null, false);
                       if (callBack != null)
                       {
                           // The integer status is cast directly to ExecuteResult. The three
                           // inclination values map in order to CrossIncl, LenIncl and AngleAcc,
                           // and D2 becomes SD.
                           callBack(new GetMeasureResult()
                           {
                               SR = (ExecuteResult)I,
                               Har = Hz,
                               Var = V,
                               SD = D2,
                               CrossIncl = Hzinclination,
                               LenIncl = Vinclination,
                               AngleAcc = Vinclination2
                           });
                       }
                   }
               };
            // Registered before the write, as in SetTargetType, so the reply cannot arrive before
            // the handler exists.
            SetCmdStringReceiveCallBack(OrginalDataReceive, false);
            return WriteLine(CmdProductor.CMD_GetFullMeas(time, TMC_INCLINE_PRG), true);
        }

        #endregion 仪器功能函数
    }
}
