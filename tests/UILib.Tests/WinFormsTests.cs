using TestSupport;
using System.Linq;
using System.Windows.Forms;
using MyUiLibrary;
using Xunit;

namespace UILib.Tests
{
    /// <summary>
    /// Frm_Select opened under X and read back. MicrosoftChartViewer cannot be opened under Mono:
    /// Mono's Chart throws NotImplementedException from BeginInit.
    /// </summary>
    public class WinFormsTests
    {
        public WinFormsTests()
        {
            XvfbDisplay.Ensure();
        }

        [Fact]
        public void Frm_Select_ListsTheValuesSnappedToTheIntervalAndReturnsTheChosenOne()
        {
            using (var frm = new Frm_Select(1, 20, 5))
            {
                frm.Show();
                Application.DoEvents();

                var list = frm.Controls.OfType<ListBox>().Single();
                // The maximum is a multiple of 5, so values after the first are snapped down to
                // the interval: 6 becomes 5, and so on.
                Assert.Equal(new[] { 1.0, 5, 10, 15, 20 }, list.Items.Cast<double>());

                list.SelectedIndex = 2;

                Assert.Equal(10, frm.SelectNum);
                Assert.Equal(DialogResult.OK, frm.DialogResult);
            }
        }

        [Fact]
        public void Frm_Select_ReturnsAFractionalEntryAsChosen()
        {
            using (var frm = new Frm_Select(0, 2, 0.5))
            {
                frm.Show();
                Application.DoEvents();

                var list = frm.Controls.OfType<ListBox>().Single();
                Assert.Equal(new[] { 0, 0.5, 1, 1.5, 2 }, list.Items.Cast<double>());

                list.SelectedIndex = 3;

                Assert.Equal(1.5, frm.SelectNum);
            }
        }
    }
}
