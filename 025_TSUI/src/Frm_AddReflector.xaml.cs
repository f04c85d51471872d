/*
 * A dialog that collects a name, prism constant and type for a new reflector, and accepts only
 * when a name is given. Its static constructor fills the shared type descriptions once, through
 * DescriptionHelper, for all instances to bind to.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TsControlor.CMD;
using AlveTix.OtherModel.APPTool;
using QuariLor;

namespace TSUI
{
    /// <summary>
    /// Frm_AddReflector.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_AddReflector : Window
    {
        private string name;

        /// <summary>
        /// 反射目标名称
        /// </summary>
        public string ReflectorName { get => name; set => name = value; }
        private double prismConst;

        /// <summary>
        /// 棱镜常数
        /// </summary>
        public double PrismConstant { get => prismConst; set => prismConst = value; }
        private ReflectorType refressType;

        /// <summary>
        /// 反射目标类型
        /// </summary>
        public ReflectorType RefressType { get => refressType; set => refressType = value; }

        public Frm_AddReflector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static and filled once in the static constructor; all dialogs share this list through
        /// ReflectorTypies.
        /// </summary>
        private static List<string> reflectorTypies { get; } = new List<string>();

        public List<string> ReflectorTypies
        {
            get
            {
                return reflectorTypies;
            }
        }
        internal static Dictionary<ReflectorType, string> ReflectorTypiesDescriptions { get; } = new Dictionary<ReflectorType, string>();
        static Frm_AddReflector()
        {
            DescriptionHelper.GetDescription<ReflectorType, DescriptionAttribute>(ReflectorTypiesDescriptions, reflectorTypies);
        }
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Only the name is checked; the constant and type are accepted as they are. Setting
        /// DialogResult closes the window, so ShowDialog returns that value.
        /// </summary>
        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(ReflectorName))
            {
                msgBox.MessageShow(FormatHelper.GetWord("MustName586B5199"), 10);
                return;
            }
            this.DialogResult = true;
        }
    }
}
