/*
 * Measures up to three tunnel points with a connected instrument and derives a tunnel center line
 * from them. MeasurePoint1, MeasurePoint2 and MeasurePoint3 first pass Check, record which slot to
 * fill in measurePointIndex, and then call Measure. Measure registers callbacks on TMOSTS and
 * calls SetRefletorless(true). When that succeeds, a GetSD request follows, and its reading is
 * handed to SaveSp. SaveSp computes and stores the new point, then assigns it to the chosen slot
 * through AppDispatcher. CurrentProject must be set before measuring or refreshing, because its
 * setter creates spbll and the provider calls receive it.
 */
using System;
using System.Linq;
using AlveTix.OtherModel;
using QuariLor;
using QuariLor.TraverseNet;
using System.ComponentModel;
using System.Windows;
using TMOS_DAL.MODEL;
using TsControlor;
using TsControlor.Manager;
using TsControlor.CMD;
using AlveTix;

namespace TMOS_BLL.OperationBLL
{
    public class TunnelCenterLineMsBLL : MsgBroadcaster
    {
        public TunnelCenterLineMsBLL()
        {

        }

        /// <summary>
        /// Supplies the points loaded by Refresh and stores new points in SaveSp. When it is null,
        /// Refresh does nothing.
        /// </summary>
        public IStudyPointProvider StudyPointProvider { get; set; }


        /// <summary>
        /// Name given to the next measured point. Check rejects it when it is empty or when a point
        /// in StudyPoints already uses it.
        /// </summary>
        public string NewPointName { get; set; }
        private TMOSProject currentProject;
        public TMOSProject CurrentProject
        {
            get { return currentProject; }
            set
            {
                // The value must not be null, since its DBName is read to build a new spbll. That
                // object's broadcasts are forwarded through this object's broadcaster.
                currentProject = value;
                risPropertyChanged("CurrentProject");
                spbll = new StudyPointBLL(value.DBName);
                spbll.MsgBroadCast += base.risMsgBroadCast;
            }
        }



        private StudyPoint station;
        /// <summary>
        /// SaveSp copies this station's ID and name into each new point and passes the station as
        /// the origin of the coordinate calculation.
        /// </summary>
        public StudyPoint Station
        {
            get { return station; }
            set
            {
                station = value;
                risPropertyChanged("Station");
            }
        }


        /// <summary>
        /// Refresh fills these lists, putting points flagged IsStation in Stations and all other
        /// points in StudyPoints. SaveSp appends new measurements to StudyPoints.
        /// </summary>
        public ObservableRangeCollection<StudyPoint> Stations { get; } = new ObservableRangeCollection<StudyPoint>();
        public ObservableRangeCollection<StudyPoint> StudyPoints { get; } = new ObservableRangeCollection<StudyPoint>();


        /// <summary>
        /// SaveSp fills one of three slots according to measurePointIndex: 0 goes to SelectPoint1,
        /// 1 to SelectPoint2 and 2 to SelectPoint3. GetCenterLine needs all three.
        /// </summary>
        StudyPoint selectPoint1;
        [Description("腰线1")]
        public StudyPoint SelectPoint1
        {
            get => selectPoint1; set
            {
                selectPoint1 = value;
                this.risPropertyChanged("SelectPoint1");
            }
        }
        StudyPoint selectPoint2;
        [Description("腰线2")]
        public StudyPoint SelectPoint2
        {
            get => selectPoint2; set
            {
                selectPoint2 = value;
                this.risPropertyChanged("SelectPoint2");
            }
        }
        StudyPoint selectPoint3;
        [Description("顶点1")]
        public StudyPoint SelectPoint3
        {
            get => selectPoint3; set
            {
                selectPoint3 = value;
                this.risPropertyChanged("SelectPoint3");
            }
        }
        public TMOS_BLL.Model.TMOSTS TMOSTS { get; set; }

        /// <summary>
        /// Holds the slot chosen by the last MeasurePoint call. It is read only when the reading
        /// arrives, so a newer call made before then changes where the point lands.
        /// </summary>
        int measurePointIndex = 0;
        public void MeasurePoint1()
        {
            if (!Check())
                return;
            this.measurePointIndex = 0;
            Measure(SaveSp);
        }

        public System.Action<StudyPoint> OnMeausurePoint { get; set; }

        protected StudyPointBLL spbll;
        /// <summary>
        /// GetCenterLine subtracts this value from the height of SelectPoint3. It defaults to 2.5.
        /// </summary>
        private double tunnelRadius = 2.5;

        public double TunnelRadius
        {
            get { return tunnelRadius; }
            set { Set(ref tunnelRadius, value, nameof(TunnelRadius)); }
        }
        /// <summary>
        /// Passed as the length argument to VectorTool.GetCoordinatesAlongVector. It defaults to
        /// 100.
        /// </summary>
        private double tunnelLenght=100;

        public double TunnelLenght
        {
            get { return tunnelLenght; }
            set { Set(ref tunnelLenght, value, nameof(TunnelLenght)); }
        }

        void SaveSp(TSComunicationManager css, SDdata sd)
        {
            css.StopMeasureAndMotor();
            css.MaskSignal();
            StudyPoint sp = new StudyPoint() { POINT_NAME = NewPointName, StationId = Station.ID, StationName = Station.StationName };
            // Fills the coordinates of sp from the reading's SD, Har and Var values, taken
            // relative to the station.
            AngCoordCaculater.CulCoordinate(sp, 0, sd.SD, sd.Har, sd.Var, station);
            // The point is stored through the provider before the lists and slots change.
            StudyPointProvider.AddNewSP(CurrentProject, sp);
            // StudyPoints and the slot properties are updated inside AppDispatcher, not directly
            // in the instrument callback.
            AppDispatcher(() =>
            {
                StudyPoints.Add(sp);
                switch (measurePointIndex)
                {
                    case 0:
                        SelectPoint1 = sp;
                        break;
                    case 1:
                        SelectPoint2 = sp;
                        break;
                    case 2:
                        SelectPoint3 = sp;
                        break;
                    // For any other index the point is still saved and listed, but no slot
                    // changes.
                    default:
                        break;
                }
            });
        }

        void Measure(Action<TSComunicationManager, SDdata> onGetSd)
        {
            // Without an instrument, no handlers are registered and nothing is started.
            if (TMOSTS == null)
                return;
            // Each call replaces the previous handlers, so only the latest requested measurement
            // receives the reading. Reflector errors and timeouts only broadcast a message, and no
            // point is saved.
            TMOSTS.DoAfterSetReflectorAbnormal = (TSComunicationManager css, ExecuteResult er) => {
                base.risMsgBroadCast(FormatHelper.GetWord("Failed_to_set_reflector_format", ExecuteResultToString.ToFullExplainString(er)));
            };
            TMOSTS.DoAfterSetReflectorTimeOut = (TSComunicationManager css) => {
                base.risMsgBroadCast(FormatHelper.GetWord("ReflectorSetTimeout"));
            };
            // Success here requests GetSD, and its result arrives in DoAfterGetSD below.
            TMOSTS.DoAfterSetReflectorSuccess = (TSComunicationManager css) => {
                css.GetSD(false, true);
            };

            TMOSTS.DoAfterGetSDAbnormal = (TSComunicationManager csss, ExecuteResult er) =>
            {
                base.risMsgBroadCast(FormatHelper.GetWord("MeasureSDErrorFormat", er.ToFullExplainString()));
            };
            TMOSTS.DoAfterGetSDTimeOut = (TSComunicationManager csss) =>
            {
                base.risMsgBroadCast(FormatHelper.GetWord("GetSdTimeOut"));
            };
            TMOSTS.DoAfterGetSD = (TSComunicationManager csss, SDdata sd) =>
            {
                onGetSd?.Invoke(csss, sd);
            };
            // Starts the chain; every later step happens in the callbacks registered above.
            TMOSTS.SetRefletorless(true);
        }

        public virtual void Refresh()
        {
            if (StudyPointProvider == null)
                return;
            // Clears both lists before loading, so calling Refresh again replaces the points.
            StudyPoints.Clear();
            Stations.Clear();
            // ProvideStudyPoints is called once for each list, and the result is split by the
            // IsStation flag.
            StudyPoints.AddRange(StudyPointProvider.ProvideStudyPoints(CurrentProject, false).Where(t => t.IsStation == false));
            Stations.AddRange(StudyPointProvider.ProvideStudyPoints(CurrentProject, false).Where(t => t.IsStation == true));
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, broadcasting its message. They
        /// require a name, a name unused in StudyPoints, a chosen station and an instrument.
        /// </summary>
        protected bool Check()
        {
            if (string.IsNullOrEmpty(NewPointName))
            {
                risMsgBroadCast(FormatHelper.GetWord("PointNameMustBeSet"));
                return false;
            }
            if (StudyPoints.FirstOrDefault(t => t.POINT_NAME == this.NewPointName) != null)
            {
                risMsgBroadCast(FormatHelper.GetWord("CannotUseThisName"));
                return false;
            }

            if (Station == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("Please_return_to_set_station"));
                return false;
            }
            if (TMOSTS == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("InstrumentOfStationUnConnectFormat", Station.POINT_NAME, this.Station.Instrument_Name));
                return false;

            }

            return true;
        }

        public void MeasurePoint2()
        {
            if (!Check())
                return;
            this.measurePointIndex = 1;
            Measure(SaveSp);
        }

        public void MeasurePoint3()
        {
            if (!Check())
                return;
            this.measurePointIndex = 2;
            Measure(SaveSp);
        }

        /// <summary>
        /// When a slot is empty, the result carries the message for the first empty slot in
        /// InnerException. IsSuccess is set only on the full path.
        /// </summary>
        [Description("返回起点，终点")]
        public CommonExecuteResult<Coordinate[]> GetCenterLine()
        {
            CommonExecuteResult<Coordinate[]> result = new CommonExecuteResult<Coordinate[]>();
            if (SelectPoint1 == null)
            {
                result.InnerException = new Exception(FormatHelper.GetWord("The_starting_point_must_be_measured"));
                return result;
            }
            if (SelectPoint2 == null)
            {
                result.InnerException = new Exception(FormatHelper.GetWord("Must_measure_endPoint"));
                return result;
            }
            if (SelectPoint3 == null)
            {
                result.InnerException = new Exception(FormatHelper.GetWord("It_is_necessary_to_measure_the_vertex_of_the_tunnel"));
                return result;
            }
            // c1 is the direction from SelectPoint1 to SelectPoint2, found by subtracting their
            // coordinates.
            Coordinate c1 = (BaseCsPoint)SelectPoint2 - (BaseCsPoint)SelectPoint1;

            // c2 keeps the N and E of SelectPoint3 and lowers its Z by TunnelRadius. For example,
            // Z 10.0 with radius 2.5 gives Z 7.5.
            Coordinate c2 = new Coordinate(SelectPoint3.N, SelectPoint3.E, SelectPoint3.Z - TunnelRadius);
            Coordinate[] waitResult= VectorTool.GetCoordinatesAlongVector(c1, c2, TunnelLenght);
            // Content lists the two returned coordinates in reverse order, with element 1 first
            // and element 0 second.
            result.Content = new Coordinate[] { waitResult[1],waitResult[0]};
            result.IsSuccess = true;
            return result;
        }
    }
}
