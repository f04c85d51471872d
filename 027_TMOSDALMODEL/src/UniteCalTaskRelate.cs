/*
 * Records that a task depends on another task (RelayTaskId) for a combined calculation. It also
 * carries an unmapped TaskName and a selection flag that notifies listeners.
 */
using System;
using System.ComponentModel;
using FreeSql.DataAnnotations;
using TMOS_DAL.MODEL;
using QuariLor;
using TMOS_DAL;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_unitecaltaskrelate")]
    public class UniteCalTaskRelate : IDentity, INotifyPropertyChanged
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public Int64 ID { get; set; }

        public Int64 TaskId { get; set; }

        [Description("依赖哪个任务")]
        public Int64 RelayTaskId { get; set; }


        /// <summary>
        /// The backing field of IsChoosed. The property raises PropertyChanged on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        private bool isChoosed = false;

        [Column(IsIgnore = true)]
        public string TaskName { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsChoosed
        {
            get => isChoosed;
            set
            {
                isChoosed = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChoosed)));

            }
        }
    }
}
