/*
 * A named point group stored in fmos_team whose ordered member list lives only in memory.
 * SetPointMembers rebuilds that list from study points or from another team's members, stamping
 * each entry with this team's name and ID. IsDifferenceFrom compares point IDs position by
 * position, so the same points in a different order count as a difference. RisPropertyChanged
 * announces the name, the remark and the members.
 */
using System.Collections.Generic;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Linq;
using System.ComponentModel;

namespace TMOS_DAL.MODEL
{
    [FreeSql.DataAnnotations.Table(Name = "fmos_team")]
    public class Team:IDentity, INotifyPropertyChanged
    {
        [FreeSql.DataAnnotations.Column(IsPrimary = true, IsIdentity = true)]
        public long ID { get; set; }

        public string TEAM_NAME { get; set; } = string.Empty;

        public string REMARK { get; set; } = string.Empty;

        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public List<PointMember> PointMembers { get; } = new List<PointMember>();



        /// <summary>
        /// Idex comes from IndexOf, which returns the first equal element. A study point listed
        /// twice therefore gets the earlier index both times, and each lookup rescans the list.
        /// </summary>
        public void SetPointMembers(List<StudyPoint> sps)
        {
            // Clearing first makes a repeated call replace the members rather than append to them.
            PointMembers.Clear();
            foreach (StudyPoint s in sps)
            {
                PointMembers.Add(new PointMember()
                {
                    POINT_NAME = s.POINT_NAME,
                    PointId = s.ID,
                    TEAM_NAME = this.TEAM_NAME,
                    TeamId=this.ID, Idex= sps.IndexOf(s)
                });
            }
        }

        /// <summary>
        /// Members keep the other team's order and are relabelled with this team's name and ID
        /// after Clone.
        /// </summary>
        public void SetPointMembers(Team team)
        {
            PointMembers.Clear();
            foreach (PointMember s in team.PointMembers)
            {
                PointMember ss = s.Clone();
                ss.TEAM_NAME = this.TEAM_NAME;
                ss.TeamId = ID;
                PointMembers.Add(ss);
            }
        }

        public bool IsDifferenceFrom(List<StudyPoint> studyPoints)
        {
            if (this.PointMembers == null)
                return true;
            // Returning early on a count mismatch also keeps the index loop inside studyPoints.
            if (this.PointMembers.Count != studyPoints.Count)
                return true;
            for (int i = 0; i < PointMembers.Count; i++)
            {
                if (PointMembers[i].PointId != studyPoints[i].ID)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsDifferenceFrom(Team team)
        {
            if (this.PointMembers == null)
                return true;
            // The same early return keeps the loop inside team.PointMembers.
            if (this.PointMembers.Count != team.PointMembers.Count)
                return true;
            for (int i = 0; i < PointMembers.Count; i++)
            {
                if (PointMembers[i].PointId != team.PointMembers[i].PointId)
                {
                    return true;
                }
            }
            return false;
        }

        public void RisPropertyChanged()
        {
            risPropertyChanged(nameof(this.TEAM_NAME));
            risPropertyChanged(nameof(this.REMARK));
            risPropertyChanged(nameof(this.PointMembers));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void risPropertyChanged(string pro)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pro));
        }
    }
}
