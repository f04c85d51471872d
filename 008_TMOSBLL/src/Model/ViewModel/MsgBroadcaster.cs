/*
 * Maintains a user-selectable range of measurement cycles: AddSelectableCyc loads the available
 * cycle numbers, and SelectMinCyc and SelectMaxCyc bound which are offered. Every change of a
 * bound first sends OnItemsChanged(null) so the listener clears, then rebuilds the list of
 * SelectedCyc items, on a background task when the span is 100 or more. A version counter lets
 * only the most recently started rebuild publish SelectableCycs and raise OnItemsChanged.
 * SelectedCycs reads back the chosen cycles in ascending order, and SelectAll toggles the choice
 * on every item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.Model.ViewModel
{
    public class SelectCycBLL : AlveTix.OtherModel.MsgBroadcaster
    {
        private int selectMaxCyc;

        public int SelectMaxCyc
        {
            get { return selectMaxCyc; }
            set
            {
                selectMaxCyc = value;
                risPropertyChanged(nameof(SelectMaxCyc));
                SetSelectableCycs();
            }
        }

        private int selectMinCyc = 1;

        public int SelectMinCyc
        {
            get { return selectMinCyc; }
            set
            {
                selectMinCyc = value;
                risPropertyChanged(nameof(SelectMinCyc));
                SetSelectableCycs();
            }
        }
        private int theMaxCYC;

        public int TheMaxCYC
        {
            get { return theMaxCYC; }
            private set
            {
                theMaxCYC = value;
                risPropertyChanged(nameof(TheMaxCYC));
            }
        }

        private void SetSelectableCycs()
        {
            //发给外界，说明清空已有的
            OnItemsChanged?.Invoke(null);
            // A span under 100 is built inline; e.g. min 150 and max 250 give 100, which goes to
            // Task.Run, so OnItemsChanged is then raised from another thread.
            if (SelectMaxCyc - SelectMinCyc < 100)
            {
                addSelectedCycs();
            }
            else
            {
                Task.Run(() =>
                {
                    addSelectedCycs();
                });
            }
        }

        private int buildVersion;

        private void addSelectedCycs()
        {
            // Taken before the range check, so even a rebuild that publishes nothing makes older
            // ones still running discard their results.
            int version = Interlocked.Increment(ref buildVersion);
            // An inverted range publishes nothing, leaving the listener in the cleared state sent
            // by SetSelectableCycs.
            if (SelectMaxCyc < SelectMinCyc)
            {
                return;
            }
            //在最小和最大循环之间
            List<SelectedCyc> list = new List<SelectedCyc>(SelectMaxCyc - SelectMinCyc + 1);
            // Walking from the end gives reverse array order; with cycs 1..250 and range 150–250
            // the list holds 250 down to 150, 101 items.
            for (int i = Cycs.Length - 1; i >= 0; i--)
            {
                int cyc = Cycs[i];
                if (cyc >= SelectMinCyc && (cyc <= SelectMaxCyc))
                {
                    list.Add(new SelectedCyc()
                    {
                        CYC = cyc
                    });
                }
            }
            // A newer rebuild has started; its result is the one to publish.
            if (version != Volatile.Read(ref buildVersion))
            {
                return;
            }
            SelectableCycs = list;
            //发给外界
            OnItemsChanged?.Invoke(list);
        }

        public Action<List<SelectedCyc>> OnItemsChanged { get; set; }


        public List<SelectedCyc> SelectableCycs { get; set; }

        private int[] Cycs;
        /// <summary>
        /// Writes backing fields directly so setting the maximum triggers no rebuild of its own;
        /// one rebuild follows, through the SelectMinCyc setter or the explicit call.
        /// </summary>
        public void AddSelectableCyc(int[] cycs)
        {
            this.Cycs = cycs;
            if (cycs.Length != 0)
            {
                // The last element is taken as the largest cycle; an empty array keeps the
                // previous maximum.
                theMaxCYC = cycs[cycs.Length - 1];
            }
            risPropertyChanged(nameof(TheMaxCYC));
            selectMaxCyc = theMaxCYC;
            risPropertyChanged(nameof(SelectMaxCyc));
            //如果最大循环数大于100，那么起始循环数设置为最大循环数-100
            if (theMaxCYC > 100)
            {
                // e.g. a maximum of 250 sets the minimum to 150, offering the latest 101 cycles.
                SelectMinCyc = theMaxCYC - 100;
            }
            else
            {
                SetSelectableCycs();
            }
        }




        public List<int> SelectedCycs
        {
            get
            {
                if (this.SelectableCycs != null)
                {
                    // Sorted ascending regardless of the build order.
                    return SelectableCycs.Where(c => c.IsChoosed).Select((SelectedCyc c) =>c.CYC).OrderBy(t => t).ToList();
                }
                else
                    return new List<int>();
            }
        }

        private bool selectedAll = false;

        public bool IsSelectedAll
        {
            get { return selectedAll; }
           private set
            {
                selectedAll = value; 
            }
        }

        public void SelectAll()
        {
            // Flips the flag on each call and applies it to every current item; with no list only
            // the flag changes.
            IsSelectedAll = !IsSelectedAll;
            foreach (SelectedCyc cyc in SelectableCycs ?? new List<SelectedCyc>())
            {
                cyc.IsChoosed = (IsSelectedAll);
            }
        }
    }

    /// <summary>
    /// One offered cycle and whether it is chosen; IsChoosed raises PropertyChanged so a bound
    /// check box follows SelectAll.
    /// </summary>
    public class SelectedCyc : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void risPropertyChanged(string Prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Prop));
        }

        public int CYC{ get; set; }
        private bool isChoosed = false;

        public bool IsChoosed
        {
            get { return isChoosed; }
            set
            {
                isChoosed = value; risPropertyChanged(nameof(IsChoosed));
            }
        }
    }
}
