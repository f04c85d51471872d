/*
 * Groups the parameters of an auto-study run: start and finish Har/Var values, the current Var and
 * a Var step, four callbacks that each receive a TSComunicationManager, and a list that collects
 * AngleData.
 */
using System;
using System.Collections.Generic;
using TsControlor;
using TsControlor.Manager;

namespace TsControl.Manager
{
    public class AutoStudyParmeter
    {
        public double StartHar { get; set; } = 0;
        public double StartVar { get; set; } = 20;

        /// <summary>
        /// The default 359.9999 stops just short of 360.
        /// </summary>
        public double FinishHar { get; set; } = 359.9999;
        public double FinishVar { get; set; } = 120;


        public double CurrentVar { get; set; }
        public double VarInterval { get; set; } = 5;

        public Action<TSComunicationManager, AutoStudyParmeter> OnFinish { get; set; }
        public Action<TSComunicationManager, AngleData> OnGetPosition { get; set; }
        public Action<TSComunicationManager> OnSendCmdFail { get; set; }
        public Action<TSComunicationManager, int, int> OnProcessChange { get; set; }

        public List<AngleData> Angledatas { get; } = new List<AngleData>();

    }

}
