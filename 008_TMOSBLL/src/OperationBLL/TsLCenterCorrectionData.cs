/*
 * Holds per-station observation data and two correction calculators for traverse lines.
 * TsLineCenterCorrectionBLL gets study points and observation pairs through delegate properties
 * that its caller sets. It turns each pair's differences in horizontal angle, vertical distance
 * and horizontal distance into a TsLCenteringCoor entry. TsLineHdVdHarCorrectBLL loads stations
 * and existing corrections from its own providers and chains stations that share observed point
 * names. For each shared point that has a second nearby target on the later station, it adds a
 * coaxial prism correction. Its corrections can also be added by hand, removed, or written to and
 * read back from comma-separated text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlveTix;
using AlveTix.OtherModel;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System.ComponentModel;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TMOS_BLL.DataBrowseBLL.CenterCorrection;
namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 一个测站的数据
    /// </summary>
    [Description("一个测站的数据")]
    public class OneStationData : INotifyPropertyChanged
    {
        public string StationName { get; set; }
        /// <summary>
        /// Observations made from this station; the chaining and coaxial prism searches below match
        /// stations by the POINT_NAME values in this collection.
        /// </summary>
        public ObservableRangeCollection<InputData> Datas { get; } = new ObservableRangeCollection<InputData>();
        /// <summary>
        /// Links to neighbouring stations, each with the point names the two stations share.
        /// </summary>
        public List<ConnectStation> ConnectSts { get; } = new List<ConnectStation>();

        public string Remark { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;
        protected void risPropertyChanged(string pro)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pro));
        }

        /// <summary>
        /// Uses reflection to raise one PropertyChanged event for each public property of
        /// OneStationData (StationName, Datas, ConnectSts, Remark), so a bound view refreshes all
        /// of them with one call.
        /// </summary>
        public void RisPropertyChanged()
        {
            var proes = typeof(OneStationData).GetProperties();
            foreach (var p in proes)
            {
                risPropertyChanged(p.Name);
            }
        }
    }

    /// <summary>
    /// 与其他测站连接的信息
    /// </summary>
    [Description("与其他测站连接的信息")]
    public class ConnectStation
    {
        public OneStationData Station { get; set; }
        /// <summary>
        /// Names of the points observed from both this station and Station.
        /// </summary>
        public List<string> ConnectionPoints { get; } = new List<string>();
    }


    /// <summary>
    /// 测线的中间改正
    /// </summary>
    public class TsLCenteringCoor : BaseCenteringCorr
    {
        /// <summary>
        /// 距离
        /// </summary>
        [Description("距离")]
        public double Distance { get; set; }


        /// <summary>
        /// MemberwiseClone makes a shallow copy, so Distance and the inherited value fields are
        /// copied, while any reference-type members are shared with the original.
        /// </summary>
        public override BaseCenteringCorr Clone()
        {
            return MemberwiseClone() as BaseCenteringCorr;
        }
    }


    /// <summary>
    /// 测线的中间改正计算
    /// </summary>
    public class TsLineCenterCorrectionBLL : BaseCenterCorrectionBLL<TsLCenteringCoor>
    {
        /// <summary>
        /// Must be set before Refresh is called, because Refresh invokes it without a null check.
        /// </summary>
        public Func<IEnumerable<StudyPoint>> StudyPointProvider { get; set; }
        /// <summary>
        /// Takes a station name and a target point name and returns that observation, or null;
        /// SetCorrection stops without changing anything when either lookup is null.
        /// </summary>
        public Func<string, string, CulCyc> InputDataProvider { get; set; }
        /// <summary>
        /// Takes the match distance passed to AutoAdd and returns observation pairs; the Key side
        /// is used as the station and point, and the Value side as the target.
        /// </summary>
        public Func<double, IEnumerable<KeyValuePair<CulCyc, CulCyc>>> CenteringPairProvider { get; set; }
        /// <summary>
        /// Replaces StudyPoints with the provider's result, then rebuilds Stations as the subset
        /// whose IsStation flag is set, so Stations never holds points missing from StudyPoints.
        /// </summary>
        public void Refresh()
        {
            StudyPoints.Clear();
            StudyPoints.AddRange(StudyPointProvider());


            Stations.Clear();
            Stations.AddRange(StudyPoints.Where(t => t.IsStation));
        }


        /// <summary>
        /// 自动增加改正数
        /// </summary>
        /// <param name="matchDis"></param>
        public void AutoAdd(double matchDis)
        {
            var pairs = CenteringPairProvider(matchDis);

            foreach (var item in pairs)
            {
                // A pair is skipped when a correction with the same station, point and target
                // already exists, so repeated AutoAdd calls do not duplicate entries.
                if (CenteringCorrections.FirstOrDefault(t => t.StationName == item.Key.StationName&& t.POINT_NAME==item.Key.POINT_NAME&&
                t.ToTarget==item.Value.POINT_NAME) != null)
                    continue;
                // Each appended value is the target minus the key, scaled: for example, dAvgHar of
                // 10.0010 against 10.0000 gives 0.001 × 3600 = 3.6, and AvgVD of 1.234 against
                // 1.232 gives 0.002 × 1000 = 2.
                CenteringCorrections.Add(new TsLCenteringCoor()
                {
                    POINT_NAME = item.Key.POINT_NAME,
                    StationName = item.Key.StationName,
                    ToTarget = item.Value.POINT_NAME,
                    HarAppend = (item.Value.dAvgHar - item.Key.dAvgHar) * 3600,
                    VDAppend = (item.Value.AvgVD - item.Key.AvgVD) * 1000,
                    HdAppend = (item.Value.AvgHD - item.Key.AvgHD) * 1000,
                    IsHorCorr = true,
                    IsVerCorr = false,
                    Distance = AngCoordCaculater.GetHD(item.Key, item.Value)
                });
            }
           
        }



        #region implement
        protected override bool Delete(TsLCenteringCoor model)
        {
            return true;
        }

        protected override bool SaveToDB(TsLCenteringCoor model)
        {
            return true;
        }

        protected override bool Update(TsLCenteringCoor model)
        {
            return true;
        }

        /// <summary>
        /// Takes the difference between the station's observations to ToPoint and to FromPoint,
        /// using the same scale factors as AutoAdd.
        /// </summary>
        protected override void SetCorrection()
        {
            var input1 = InputDataProvider(Station.POINT_NAME, ToPoint.POINT_NAME);
            var input2 = InputDataProvider(Station.POINT_NAME, FromPoint.POINT_NAME);
            if (input1 == null || input2 == null)
                return;
            double ddHAr1 = input1.AdjustAngle;
            double HD1 = input1.AvgHD;
            double VD1 = input1.AvgVD;
            double ddHar2 = input2.AdjustAngle;
            double HD2 = input2.AvgHD;
            double VD2 = input2.AvgVD;
            // The angle uses AdjustAngle, not the dAvgHar field that AutoAdd uses.
            HarAppend = (ddHAr1 - ddHar2) * 3600;
            HdAppend = (HD1 - HD2) * 1000;
            VDAppend = (VD1 - VD2) * 1000;
        }
        #endregion

    }



    /// <summary>
    /// 测线H至H间对向观测的中间位置改正
    /// </summary>
    public class TsLineHdVdHarCorrectBLL : MsgBroadcaster
    {
        [Description("同轴棱镜杆长")]
        public double CoaxialPrismLenght { get; set; } = 0.3;
        /// <summary>
        /// The working list of coaxial prism corrections that AutoAddCoaxialPriamCoor, Add, Import,
        /// Output and Remove all act on.
        /// </summary>
        public ObservableRangeCollection<CoaxialPrismHdVdHarCorrection> HdVdHarCorrections { get; } = new ObservableRangeCollection<CoaxialPrismHdVdHarCorrection>();
        public ObservableRangeCollection<OneStationData> Stations { get; } = new ObservableRangeCollection<OneStationData>();
        /// <summary>
        /// Candidate public points for the selected station, rebuilt each time SelectedStation is
        /// set to a non-null value.
        /// </summary>
        public ObservableRangeCollection<InputData> PublicPoints { get; } = new ObservableRangeCollection<InputData>();
        public BaseHdVdHarCorrection SelectedHdVdHarCorrection { get; set; }

        private OneStationData selectedStation;
        public OneStationData SelectedStation
        {
            get { return selectedStation; }
            set
            {
                selectedStation = value;
                if (value == null)
                    return;

                // Compares every observation with every observation of the same station, including
                // itself and both orders of each pair. A point is kept when its distance to some
                // point is below CoaxialPrismLenght, and the Contains checks stop duplicates.
                PublicPoints.Clear();
                foreach (var pbH in SelectedStation.Datas)
                {
                    foreach (var pbH1 in SelectedStation.Datas)
                    {
                        var dis = VectorTool.GetTwoCoordinateDistance(pbH, pbH1);
                        if (dis < CoaxialPrismLenght)
                        {
                            if (!PublicPoints.Contains(pbH))
                            {
                                PublicPoints.Add(pbH);
                            }

                            if (!PublicPoints.Contains(pbH1))
                            {
                                PublicPoints.Add(pbH1);
                            }
                        }
                    }
                }
            }
        }
        private InputData publicPoint;
        public InputData PublicPoint
        {
            get { return publicPoint; }
            set
            {
                publicPoint = value;
                risPropertyChanged("PublicPoint");
            }
        }
        public CoaxialPrismHdVdHarCorrection SelectedCorr { get; set; }
        private InputData faceToStPrism;
        /// <summary>
        /// Typed-in values that Add uses only when no FaceToStPrism is chosen.
        /// </summary>
        public double HdAppend { get; set; }
        public double VDAppend { get; set; }
        public double HarAppend { get; set; }

        public InputData FaceToStPrism
        {
            get { return faceToStPrism; }
            set
            {
                faceToStPrism = value;
                risPropertyChanged("FaceToStPrism");
            }
        }

        public Func<IEnumerable<OneStationData>> OneStationDatasProvider { get; set; }
        public Func<IEnumerable<CoaxialPrismHdVdHarCorrection>> CoaxialPrismHdVdHarCorrectionsProvider { get; set; }
        /// <summary>
        /// Station that starts the chain in AutoAddCoaxialPriamCoor; when it is null that method
        /// does nothing.
        /// </summary>
        public OneStationData SelectedFirstSt { get; set; }

        /// <summary>
        /// 自动添加同轴棱镜改正
        /// </summary>
        public void AutoAddCoaxialPriamCoor()
        {
            if (SelectedFirstSt == null)
                return;

            // Both lists are reloaded from their providers first, so earlier manual or imported
            // corrections survive only if the provider returns them.
            Stations.Clear();
            Stations.AddRange(OneStationDatasProvider());
            HdVdHarCorrections.Clear();
            HdVdHarCorrections.AddRange(CoaxialPrismHdVdHarCorrectionsProvider());
            List<OneStationData> list = new List<OneStationData>() { SelectedFirstSt };

            // Grows a chain from SelectedFirstSt. Each pass takes the first station, other than
            // the last one in the chain, that is named by one of the last station's observations
            // or that shares a point name with it. The loop ends when the chain is as long as
            // Stations or no such station is found.
            while (list.Count < Stations.Count)
            {
                var lastSt = list[list.Count - 1];
                bool isfind = false;
                foreach (var station in Stations)
                {
                    if (lastSt == station)
                        continue;

                    int repeatNums = 0;
                    foreach (var pbHAr in lastSt.Datas)
                    {
                        // A station counts as linked if the last station observed it by name or if
                        // both stations observed a point with the same name.
                        if (pbHAr.POINT_NAME == station.StationName || station.Datas.FirstOrDefault(t => t.POINT_NAME == pbHAr.POINT_NAME) != null)
                        {
                            repeatNums++;
                        }
                    }

                    isfind = repeatNums > 0;
                    if (isfind)
                    {
                        list.Add(station);
                        break;
                    }
                }
                if (isfind == false)
                    break;
            }

            // For every ordered pair of chain stations i < j, each point name observed on both is
            // a candidate for a correction on the later station j.
            for (int i = 0; i < list.Count; i++)
            {
                var station = list[i];
                foreach (var lstPb in station.Datas)
                {
                    for (int j = i + 1; j < list.Count; j++)
                    {
                        var nextSt = list[j];
                        foreach (var nxtPb in nextSt.Datas)
                        {
                            if (lstPb.POINT_NAME != nxtPb.POINT_NAME)
                                continue;
                            // Skips the point when station j already has a correction for it.
                            if (HdVdHarCorrections.FirstOrDefault(t => t.StationName == nextSt.StationName && t.POINT_NAME == lstPb.POINT_NAME) != null)
                            {
                                continue;
                            }

                            //获取另外一个测站上的同轴棱镜
                            InputData coaxialPrism = null;
                            // Searches station j for another target lying more than 0.01 and less
                            // than CoaxialPrismLenght from the shared point; the first match is
                            // taken as its coaxial prism.
                            foreach (var pbHAr1 in nextSt.Datas)
                            {
                                if (pbHAr1.POINT_NAME == nxtPb.POINT_NAME)
                                    continue;
                                var dis = VectorTool.GetTwoCoordinateDistance(pbHAr1, nxtPb);
                                if (dis > 0.01 && dis < CoaxialPrismLenght)
                                {
                                    coaxialPrism = pbHAr1;
                                    break;
                                }
                            }
                            if (coaxialPrism == null)
                                continue;

                            //已有重复
                            if (isRepeat(nextSt.StationName, nxtPb, coaxialPrism))
                                continue;

                            // The correction is recorded against the later station, with the
                            // shared point as POINT_NAME and the nearby target as FaceToStPrism.
                            var model = GetCorrection(nextSt.StationName, nxtPb, coaxialPrism);
                            HdVdHarCorrections.Add(model);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the station already has a correction named after the public point, or
        /// after the coaxial prism when one is given.
        /// </summary>
        [Description("检查是否有重复")]
        private bool isRepeat(string stationName, InputData nxtPb, InputData coaxialPrism)
        {
            if (HdVdHarCorrections.FirstOrDefault(t => t.StationName == stationName && t.POINT_NAME == nxtPb.POINT_NAME) != null)
            {
                return true;
            }
            if (coaxialPrism != null && HdVdHarCorrections.FirstOrDefault(t => t.StationName == stationName && t.POINT_NAME == coaxialPrism.POINT_NAME) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Subtracts the coaxial prism's values from the public point's values. The horizontal and
        /// vertical differences come from AngCoordCaculater.GetHD and GetVD applied to each
        /// observation's dAvgSD and dAvgVar, scaled by 1000. The angle difference is scaled by
        /// 3600.
        /// </summary>
        private static CoaxialPrismHdVdHarCorrection GetCorrection(string stationName, InputData nxtPb, InputData coaxialPrism)
        {
            return new CoaxialPrismHdVdHarCorrection()
            {
                POINT_NAME = nxtPb.POINT_NAME,
                StationName = stationName,
                HarAppend = (nxtPb.dAvgHar - coaxialPrism.dAvgHar) * 3600,
                HdAppend = (AngCoordCaculater.GetHD(nxtPb.dAvgSD, nxtPb.dAvgVar) - AngCoordCaculater.GetHD(coaxialPrism.dAvgSD, coaxialPrism.dAvgVar)) * 1000,
                VDAppend = (AngCoordCaculater.GetVD(nxtPb.dAvgSD, nxtPb.dAvgVar) - AngCoordCaculater.GetVD(coaxialPrism.dAvgSD, coaxialPrism.dAvgVar)) * 1000,
                FaceToStPrism = coaxialPrism.POINT_NAME
            };
        }

        /// <summary>
        /// Adds one correction for the selected station and public point; it needs both to be
        /// selected and does nothing for a duplicate.
        /// </summary>
        public void Add()
        {
            if (SelectedStation == null)
                return;
            if (PublicPoint == null)
                return;
            if (isRepeat(SelectedStation.StationName, PublicPoint, FaceToStPrism))
                return;

            // With a face-to-station prism chosen, the values are computed from the two
            // observations. Without one, the typed-in HarAppend, HdAppend and VDAppend are used
            // and FaceToStPrism is left unset.
            if (FaceToStPrism != null)
            {
                var coaxialPrism = FaceToStPrism;

                var model = GetCorrection(SelectedStation.StationName, PublicPoint, coaxialPrism);
                HdVdHarCorrections.Add(model);
            }
            else
            {
                var cor = new CoaxialPrismHdVdHarCorrection()
                {
                    POINT_NAME = PublicPoint.POINT_NAME,
                    StationName = SelectedStation.StationName,
                    HarAppend = HarAppend,
                    HdAppend = HdAppend,
                    VDAppend = VDAppend
                };
                HdVdHarCorrections.Add(cor);
            }
        }

        public void Import(string fileName)
        {
            var str = System.IO.File.ReadAllText(fileName);
            // Splitting on both CR and LF with empty entries removed accepts Windows or Unix line
            // endings and skips blank lines.
            var strs = str.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in strs)
            {
                var strs1 = item.Split(new char[] { ',' });
                // Lines with fewer than six fields are skipped; fields after the sixth are
                // ignored.
                if (strs1.Length < 6)
                {
                    continue;
                }
                var cor = new CoaxialPrismHdVdHarCorrection()
                {
                    StationName = strs1[0],
                    FaceToStPrism = strs1[1],
                    POINT_NAME = strs1[2],
                    HdAppend = Convert.ToDouble(strs1[3]),
                    VDAppend = Convert.ToDouble(strs1[4]),
                    HarAppend = Convert.ToDouble(strs1[5])
                };
                HdVdHarCorrections.Add(cor);
            }
        }

        public void Output(string fileName)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(1024);
            foreach (var item in HdVdHarCorrections)
            {
                // Doubles are written with their default ToString in the current culture, so a
                // culture whose decimal separator is a comma would add extra fields and break the
                // column order that Import expects.
                builder.AppendLine(string.Join(",", new object[] { item.StationName, item.FaceToStPrism, item.POINT_NAME, item.HdAppend, item.VDAppend, item.HarAppend }));
            }
            AlveTix.FileHelper.WriteString(fileName, builder.ToString());
        }

        /// <summary>
        /// Removes SelectedCorr from the list; nothing happens when no correction is selected.
        /// </summary>
        public void Remove()
        {
            if (SelectedCorr == null)
                return;
            HdVdHarCorrections.Remove(SelectedCorr);
        }
    }
}
