/*
 * Carries horizontal and vertical speeds and rotation directions for a continuous turn, filled
 * through its settable properties.
 */
using TsControlor.Model;

namespace TsControlor.Manager
{
    public class KeepTurnParam
    {
        public int HorizontalSpeed { get; set; }
        public int VerticalSpeed { get; set; }
        public RotationDirection HRotDir { get; set; }
        public RotationDirection VRotDir { get; set; }
        public KeepTurnParam() { }
    }
}
