/*
 * Lets the user pick a reflector from a list, with an optional entry for defining a new one. The
 * list is filled from the constructor argument. On load, one shared placeholder entry is appended
 * only if AddNewReflectorHandler is set. Picking a normal entry closes the dialog with success and
 * leaves the choice in SelectedReflector. Picking the placeholder opens the add-reflector dialog
 * and passes its values to the handler, whose result is inserted just before the placeholder.
 */
namespace TSUI
{
    using TsControlor.CMD;
    using TsControlor.Model;
    using QuariLor;
    using AlveTix;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;


    /// <summary>
    /// Frm_SelectReflector.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SelectReflector : Window
    {
        public Frm_SelectReflector(IEnumerable<ReflectorDefine> reflectors)
        {
            Reflectors.AddRange(reflectors);
            InitializeComponent();
            Loaded += Frm_SelectReflector_Loaded;
        }

        public Frm_SelectReflector()
        {
            InitializeComponent();
            Loaded += Frm_SelectReflector_Loaded;
        }

        private void Frm_SelectReflector_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler must be assigned after construction but before the window loads, or the
            // placeholder never appears.
            if (AddNewReflectorHandler != null)
                Reflectors.Add(selfDefineReflector);
        }

        public ReflectorDefine SelectedReflector { get; set; }
        public ObservableRangeCollection<ReflectorDefine> Reflectors { get; } = new ObservableRangeCollection<ReflectorDefine>();

        public Func<string, ReflectorType, double, ReflectorDefine> AddNewReflectorHandler { get; set; } = default;

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedReflector is null == false)
            {
                if (SelectedReflector != selfDefineReflector)
                {
                    DialogResult = true;
                }
                else
                {
                    // The placeholder is only added when the handler exists, but the check stops
                    // the add dialog if the handler was cleared later.
                    if (AddNewReflectorHandler is null) return;
                    var frm_AddReflector = new Frm_AddReflector();
                    if (frm_AddReflector.ShowDialog() == true)
                    {

                        // A null result from the handler adds nothing; the dialog stays open in
                        // both cases so the new entry can then be chosen.
                        AddNewReflectorHandler?.Invoke(frm_AddReflector.ReflectorName, frm_AddReflector.RefressType, frm_AddReflector.PrismConstant)?.Apply(it => Reflectors.Insert(Reflectors.IndexOf(selfDefineReflector), it));
                    }
                }
            }
        }

        /// <summary>
        /// Shared by all instances and recognised by reference in the selection handler, so it must
        /// stay the same object.
        /// </summary>
        static ReflectorDefine selfDefineReflector = new ReflectorDefine()
        {
            NAME = FormatHelper.GetWord(nameof(TWord.AddSelfDefine))
        };
    }
}
