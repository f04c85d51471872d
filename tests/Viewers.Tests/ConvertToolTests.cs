/*
 * Checks the colour extensions between System.Drawing colours and VTK's 0-to-1 components. For
 * example, 255 becomes 1.0 and 51 becomes 0.2. Converting back multiplies by 255 and truncates, so
 * 0.5 gives 127.
 */
using Kitware.VTK;
using WPF.VTK;
using Xunit;

namespace Viewers.Tests
{
    public class ConvertToolTests
    {
        [Fact]
        public void ActorColourGoesToVtkScaleAndBackTruncated()
        {
            var actor = vtkActor.New();

            actor.SetColor(System.Drawing.Color.FromArgb(255, 51, 0));
            Assert.Equal(new[] { 1.0, 0.2, 0.0 }, actor.GetProperty().GetColor());
            Assert.Equal(System.Drawing.Color.FromArgb(255, 51, 0).ToArgb(), actor.GetColor().ToArgb());

            // 0.5 converts back by truncation to 127, not 128.
            actor.GetProperty().SetColor(0.5, 0.5, 0.5);
            Assert.Equal(127, actor.GetColor().R);
        }

        [Fact]
        public void ByteColourUsesTheFirstThreeEntries()
        {
            var actor = vtkActor.New();
            // Only the first three bytes are used, as red, green and blue; the fourth, 9, is
            // dropped. GetBytes likewise returns RGB without alpha.
            actor.SetColor(new byte[] { 0, 255, 51, 9 });
            Assert.Equal(new[] { 0.0, 1.0, 0.2 }, actor.GetProperty().GetColor());
            Assert.Equal(new byte[] { 0, 255, 51 }, System.Drawing.Color.FromArgb(9, 0, 255, 51).GetBytes());
        }
    }
}
