/*
 * Lists and deletes send-data failure records for one task in the project held by Proj. Proj must
 * be set before Task, because assigning Task opens a SendDataFailRecordBLL on Proj.DBName and
 * loads that task's records into Records. Delete also relies on that handle.
 */
using AlveTix;
using AlveTix.OtherModel;
using System.Collections.Generic;
using TMOS_DAL.MODEL;
using System.Linq.Expressions;

namespace TMOS_BLL.OperationBLL.DataBrowse
{
    public class CycSendFailRecordBLL : MsgBroadcaster
    {
        public TMOSProject Proj { get; set; }

        private ObservableRangeCollection<SendDataFailRecord> records = new ObservableRangeCollection<SendDataFailRecord>();



        public ObservableRangeCollection<SendDataFailRecord> Records
        {
            get { return records; }
        }


        private SendDataFailRecord selectedRecord;

        public SendDataFailRecord SelectedRecord
        {
            get { return selectedRecord; }
            set { selectedRecord = value; }
        }

        private SendDataFailRecordBLL bll;

        private TMOSTask task;

        public TMOSTask Task
        {
            get { return task; }
            set
            {
                task = value;
                this.bll = new SendDataFailRecordBLL(Proj.DBName)
                {
                    MsgBroadCast = this.risMsgBroadCast
                };
                List<SendDataFailRecord> recs;
                // Loaded records are appended without clearing Records, so assigning a second task
                // adds its records to the first task's.
                if (bll.List(c => c.TaskId == value.ID, out recs))
                {
                    records.AddRange(recs);
                }
            }
        }

        public CycSendFailRecordBLL()
        {
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="records"></param>
        public void Delete(List<SendDataFailRecord> records)
        {
            foreach (var item in records)
            {
                // Each record is deleted by ID and removed from Records only when the delete
                // succeeds, so records that fail to delete stay listed.
                if (bll.Delete(c=>c.ID==item.ID))
                {
                    this.Records.Remove(item);
                }
            }
        }

    }
}
