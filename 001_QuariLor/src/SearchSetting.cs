/*
 * Describes an instrument search window by its start and end azimuths and a vertical angle range,
 * and turns it into a center direction plus horizontal and vertical widths. VerSearchArea replaces
 * only the vertical band of a parent area and reuses the parent's horizontal part.
 */
using MathNet.Numerics.LinearAlgebra;
using System.ComponentModel;

namespace QuariLor
{
    public class BaseHorSearchArea
    {
        public double SearchStartAz { get; set; }
        public double SearchEndAz { get; set; }
    }

    public class SearchAreaDefine : BaseHorSearchArea
    {

        public double SearchMinVar { get; set; }
        public double SearchMaxVar { get; set; }

        public int VerSplitCount { get; set; }

        public bool IsUserVerSplit { get; set; }



        /// <summary>
        /// 获取搜索区域角度
        /// </summary>
        /// <returns></returns>
        public SearchAreaPosition GetSearchAreaPosition()
        {
            SearchAreaPosition searchAreaPosition = new SearchAreaPosition();

            // A start above the end means the window crosses north, so 360 is added to the end
            // before averaging. For start 350 and end 10, the midpoint input is 360 and the range
            // input is -340, and both go through CastAzimuth.
            if (this.SearchStartAz > this.SearchEndAz)
            {
                searchAreaPosition.Har = AngCoordCaculater.CastAzimuth((this.SearchStartAz + (this.SearchEndAz + 360)) / 2);
                searchAreaPosition.HorRange = AngCoordCaculater.CastAzimuth(this.SearchEndAz - this.SearchStartAz);
            }
            else
            {
                // Without wrapping, start 30 and end 90 give center 60 and width 60.
                searchAreaPosition.Har = (this.SearchStartAz + this.SearchEndAz) / 2;
                searchAreaPosition.HorRange = this.SearchEndAz - this.SearchStartAz;
            }

            searchAreaPosition.Var = (this.SearchMinVar + this.SearchMaxVar) / 2;
            searchAreaPosition.VerRange = this.SearchMaxVar - this.SearchMinVar;

            return searchAreaPosition;

        }
    }


    public class VerSearchArea
    {
        public double SearchMinVar { get; set; }
        public double SearchMaxVar { get; set; }

        public SearchAreaDefine BelongSearchArea { get; set; }
        public SearchAreaPosition GetSearchAreaPosition()
        {
            // BelongSearchArea must be set, or this throws NullReferenceException; the parent's
            // vertical values are then replaced with this band.
            SearchAreaPosition searchAreaPosition = this.BelongSearchArea.GetSearchAreaPosition();
            searchAreaPosition.Var = (this.SearchMinVar + this.SearchMaxVar) / 2;
            searchAreaPosition.VerRange = this.SearchMaxVar - this.SearchMinVar;

            return searchAreaPosition;
        }
    }
    public class SearchAreaPosition
    {
        /// <summary>
        /// 转到相应的Har
        /// </summary>
        [Description("转到相应的Har")]
        public double Har { get; set; }
        public double Var { get; set; }
        /// <summary>
        /// 水平搜索范围
        /// </summary>
        [Description("水平搜索范围")]
        public double HorRange { get; set; }
        public double VerRange { get; set; }


    }
}
