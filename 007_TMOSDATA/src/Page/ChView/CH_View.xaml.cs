/*
 * Shows a CH result table supplied by a CHViewBLL and sends the user's table actions back to it.
 * The constructor picks one of two display paths from Config.OpenTMOSDataByCompatMode: a ChTable
 * control placed in ch_table, or a DevGridView hosted in Ch_View that colours rows for public,
 * control and deleted points. Each time the BLL raises PropertyChanged for ChTable, the table is
 * pushed into the active view. In grid mode, column formats, checkbox-driven column visibility and
 * grouping by CYC are applied again. Buttons toggle a choose mode, delete or ignore chosen rows,
 * mark control points and start recalculations through dialogs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using TMOS_DATA.Page;
using TMOS_DATA.Ctrl;
using TMOS_DATA.Frm;
using TMOS_BLL.Model;

namespace TMOS_DATA.Page.ChView
{
	/// <summary>
	/// CH_View.xaml 的交互逻辑
	/// </summary>
	public partial class CH_View : UserControl
	{
        /// <summary>
        /// Set only in compat mode and null otherwise, so every use sits behind a check of the same
        /// config flag.
        /// </summary>
        ChTable chTable;
		/// <summary>
		/// Created only when compat mode is off; each use is inside the non-compat branch or after
		/// an early return for compat mode.
		/// </summary>
		private DevGridView chGridView { get; set; }
        

        public TMOS_BLL.DataBrowseBLL.CHViewBLL CHViewBLL { get; set; }
		
		public CH_View(CHViewBLL cHViewBLL)

		{
			this.CHViewBLL = cHViewBLL;
			this.InitializeComponent();
			if (Config.OpenTMOSDataByCompatMode)
			{
				// Compat mode removes the grid host from the panel and puts a ChTable in its
				// place.
				this.ch_table.Children.Remove(this.Ch_View);
				this.ch_table.Children.Add(this.chTable = new ChTable());
			}
			else
			{
				this.chGridView = new DevGridView();
				// TopLevel is cleared so the grid can be set as the child of Ch_View below.
				this.chGridView.TopLevel = false;
				// Rows are highlighted by boolean columns: blue when IsPublicPoint is true, red
				// for IsControlPoint, orange for IsDeleted.
				this.chGridView.RegistHeightLightRowColditions(new HighLightCondition(System.Drawing.Color.Blue).SetCondition("IsPublicPoint",true));
				this.chGridView.RegistHeightLightRowColditions(new HighLightCondition(System.Drawing.Color.Red).SetCondition("IsControlPoint",true));
				this.chGridView.RegistHeightLightRowColditions(new HighLightCondition(System.Drawing.Color.Orange).SetCondition("IsDeleted",true));
				this.Ch_View.Child = this.chGridView;
			}

			//订阅ch更新事件
			CHViewBLL.PropertyChanged += CHViewBLL_PropertyChanged;
		}


        public CH_View()
		{
			this.InitializeComponent();
		}

	
        /// <summary>
        /// Only the ChTable property is handled and every other name is ignored; the caption is set
        /// on the table before either view receives it.
        /// </summary>
        private void CHViewBLL_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
			switch (e.PropertyName)
			{
				case "ChTable":
					//给数据表设置表头描述
					ColumnString.SetTableCaption(CHViewBLL.ChTable);
					if (Config.OpenTMOSDataByCompatMode)
						chTable.ItemSource = CHViewBLL.ChTable;
					else
					{
						// Grid mode passes CYC and the BLL's display column list, then fixes
						// decimal places: 2 for most numeric columns, 4 for dAvgSD and Azimuth.
						this.chGridView.DisplayDt(CHViewBLL.ChTable, "CYC", CHViewBLL.ChTableDisplayColumns);
						this.chGridView.SetNumericalColumnFormat("DoubleC", 2);
						this.chGridView.SetNumericalColumnFormat("IndexError", 2);
						this.chGridView.SetNumericalColumnFormat("dSD", 2);
						this.chGridView.SetNumericalColumnFormat("dAvgSD",4);
						this.chGridView.SetNumericalColumnFormat("Azimuth",4);
						this.chGridView.SetNumericalColumnFormat("dSdToSp", 2);
						this.chGridView.SetNumericalColumnFormat("CrossInclinationZero", 2);
						this.chGridView.SetNumericalColumnFormat("LengthInclinationZero", 2);
						//修改列可视性
						SetDevGridViewColumnVs();
						//根据cy分组
						if (CHViewBLL.ChTable.Rows.Count > 0)
						{
							// Reached only when the table has at least one row, so an empty table
							// is shown ungrouped.
							this.chGridView.GroupByColumn("CYC");
						}
					}
				break;
			}
        }
		/// <summary>
		/// Sets the starting checkbox states that SetDevGridViewColumnVs reads: the averaged and 2C
		/// column groups on, and the separate left and right columns off.
		/// </summary>
		private void TS_Loaded(object sender, RoutedEventArgs e)
		{
			ckb_displayLRAvg.IsChecked = true;
			ckb_display2C.IsChecked = true;
            ckb_displayLR.IsChecked = false;            
        }

		/// <summary>
		/// Toggled by btn_Choose_Click to decide whether the next click enters or leaves choose
		/// mode.
		/// </summary>
		bool isChooseMode = false;
		private void btn_Choose_Click(object sender, RoutedEventArgs e)
		{
			isChooseMode = !isChooseMode;
			if(isChooseMode)
			{
				EnterChooseMode();
			}
			else
			{
				ExistChooseMode();

			}
		}

		/// <summary>
		/// Shows the Choose column and both delete buttons. In grid mode it also makes the grid
		/// editable. ExistChooseMode reverses each of these steps.
		/// </summary>
		public void EnterChooseMode()
		{
			if (Config.OpenTMOSDataByCompatMode)
				chTable.SetChooseColumnVis = true;
			else
			{
				this.chGridView.SetEditable(true);
				this.chGridView.SetColumnVisibilty("Choose",true);
			}
			this.btn_DeleteChooseData.Visibility = Visibility.Visible;
			this.btn_DeleteChooseDataForever.Visibility = Visibility.Visible;
		}

		public void ExistChooseMode()
		{
			if (Config.OpenTMOSDataByCompatMode)
				chTable.SetChooseColumnVis = false;
			else
			{
				this.chGridView.SetEditable(false);
				this.chGridView.SetColumnVisibilty("Choose",false);
			}
			this.btn_DeleteChooseData.Visibility = Visibility.Collapsed;
			this.btn_DeleteChooseDataForever.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// In grid mode, FinishEdit runs and choose mode is left before the BLL deletes the
		/// selected data.
		/// </summary>
		private void btn_DeleteChooseData_Click(object sender, RoutedEventArgs e)
		{
			if (Config.OpenTMOSDataByCompatMode)
				chTable.SetChooseColumnVis = false;
			else
            {
				this.chGridView.FinishEdit();
				this.ExistChooseMode();
            }
			CHViewBLL.DeleteSelectData();
		}
		/// <summary>
		/// Does nothing without a selected project. Instead of deleting rows, it has the BLL add an
		/// ignore-data setting and opens the settings dialog for that setting and project.
		/// </summary>
		private void btn_DeleteChooseDataForever_Click(object sender, RoutedEventArgs e)
		{
			if (CHViewBLL.SelectProj == null)
				return;
			if (Config.OpenTMOSDataByCompatMode)
				chTable.SetChooseColumnVis = false;
			else
			{
				this.chGridView.FinishEdit();
				this.ExistChooseMode();
			}
			var cs = CHViewBLL.AddCalcalationIgnoreDataSetting();
			Frm_CalcalationIgnoreDataSettings frm = new Frm_CalcalationIgnoreDataSettings(cs, CHViewBLL.SelectProj);
			frm.ShowDialog();
		}
		/// <summary>
		/// Offers cycles 1 to TheMaxCYC, for example [1, 2, 3] for TheMaxCYC = 3, or an empty list
		/// for 0. Cancelling either the selection dialog or the confirmation dialog stops before
		/// any recalculation.
		/// </summary>
		private async void btn_Cal_Click(object sender, RoutedEventArgs e)
		{
            //弹出对话窗，选中需要重算的cyc
            var array = Enumerable.Range(1, CHViewBLL.TheMaxCYC).ToArray();
            Frm_SelectCyc frm = new Frm_SelectCyc(array);
			var re = frm.ShowDialog();
            if (!re.GetValueOrDefault())
                return ;
            Frm_ConfirmRecalCh confirmFrm = new Frm_ConfirmRecalCh();
			var confirmed = confirmFrm.ShowDialog();
			if (!confirmed.GetValueOrDefault())
				return;

            await CHViewBLL.ReCulCycAndReSearch(frm.SelectedCycs, confirmFrm.IsCleanCycData);
        }

		/// <summary>
		/// Only an explicit false result cancels, so a null dialog result goes on. The chosen cycle
		/// is stored on the BLL before UpdateSpHVSD runs on a worker thread, and the button stays
		/// disabled while it runs.
		/// </summary>
		private async void btn_UpdateSpHarVarSd_Click(object sender, RoutedEventArgs e)
		{
            Frm_SelectOneCyc frm = new Frm_SelectOneCyc(this.CHViewBLL.TheMaxCYC) { SelectedCyc = CHViewBLL.SelectUpdateSpCyc };
            var re=frm.ShowDialog();
			if (re == false) return;
			CHViewBLL.SelectUpdateSpCyc = frm.SelectedCyc;

			this.btn_UpdateSpHarVarSd.IsEnabled = false;
			await Task.Run(() =>{CHViewBLL.UpdateSpHVSD();});
			this.btn_UpdateSpHarVarSd.IsEnabled=true;
		}
		/// <summary>
		/// Skipped in compat mode or before any table has arrived. Otherwise it reorders columns
		/// from the display list, then applies visibility again.
		/// </summary>
		private void ckb_display2C_Checked(object sender, RoutedEventArgs e)
		{
			if (CHViewBLL.ChTable == null || Config.OpenTMOSDataByCompatMode)
				return;
			this.Dispatcher.Invoke(()=>{
				this.chGridView.SetColumnOrdinal(CHViewBLL.ChTableDisplayColumns);
			});
			this.SetDevGridViewColumnVs();
		}

		/// <summary>
		/// 2023.01.12 修改控制CH数据显示情况
		/// </summary>
		void SetDevGridViewColumnVs()
		{
			// Each checkbox drives one group: 2C shows DoubleC, IndexError and dSD; averaged shows
			// AvgHar, AvgVar and dAvgSD; LR shows the six left and right columns; others shows the
			// point flags and inclination zeros. An unset checkbox counts as unchecked.
			if(Config.OpenTMOSDataByCompatMode) return;
			this.Dispatcher.Invoke(() =>
			{
				var vin2C = ckb_display2C.IsChecked.GetValueOrDefault();
				this.chGridView.SetColumnVisibilty("DoubleC",vin2C);
				this.chGridView.SetColumnVisibilty("IndexError",vin2C);
				this.chGridView.SetColumnVisibilty("dSD",vin2C);
				var vinLRAvg= ckb_displayLRAvg.IsChecked.GetValueOrDefault();
				this.chGridView.SetColumnVisibilty("AvgHar",vinLRAvg);
				this.chGridView.SetColumnVisibilty("AvgVar",vinLRAvg);
				this.chGridView.SetColumnVisibilty("dAvgSD",vinLRAvg);
				
				var vinLR = ckb_displayLR.IsChecked.GetValueOrDefault();
				this.chGridView.SetColumnVisibilty("L_Har", vinLR);
				this.chGridView.SetColumnVisibilty("R_Har", vinLR);
				this.chGridView.SetColumnVisibilty("L_Var", vinLR);
				this.chGridView.SetColumnVisibilty("R_Var", vinLR);
				this.chGridView.SetColumnVisibilty("L_SD", vinLR);
				this.chGridView.SetColumnVisibilty("R_SD", vinLR);

				var vinOthers = ckb_displayOthersProperties.IsChecked.GetValueOrDefault();
				this.chGridView.SetColumnVisibilty("IsControlPoint",vinOthers);
				this.chGridView.SetColumnVisibilty("IsDeleted",vinOthers);
				this.chGridView.SetColumnVisibilty("CrossInclinationZero",vinOthers);
				this.chGridView.SetColumnVisibilty("LengthInclinationZero", vinOthers);

				// Choose is hidden on every call, whatever the choose mode.
				this.chGridView.SetColumnVisibilty("Choose", false);
			});
		}

		/// <summary>
		/// Needs a selected project. In grid mode, FinishEdit runs before the BLL's
		/// SetAsControlPoint.
		/// </summary>
		private void btn_SetAsControlPoint_Click(object sender, RoutedEventArgs e)
		{
            if (CHViewBLL.SelectProj == null)
				return;
            if (Config.OpenTMOSDataByCompatMode)
				chTable.SetChooseColumnVis = false;
			else
            {
				this.chGridView.FinishEdit();
            }
            CHViewBLL.SetAsControlPoint();
		}

		/// <summary>
		/// The report tools dialog gets this view's BLL instance rather than a copy of its table.
		/// </summary>
		private void btn_Tools_Click(object sender, RoutedEventArgs e)
		{
			Frm_ChReportTools frm = new Frm_ChReportTools(this.CHViewBLL);
			frm.ShowDialog();
		}
	}
}
