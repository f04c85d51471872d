/*
 * Gives a Helix viewport a camera that orbits the origin on a sphere, driven by keys.
 * CammeraCenterRotation changes elevation, azimuth or distance by fixed steps, and PositionCamera
 * then turns them into camera position and direction, with Y as the world up axis.
 */
using HelixToolkit.Wpf;
using QuariLor;
using System;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace JalvoNo
{
    public class MyHelixViewport3D:HelixViewport3D
    {


        /// <summary>
        /// These fields hold the orbit distance, elevation (Phi) and azimuth (Theta) in radians,
        /// starting at 50 and at 45 degrees for both angles; the D constants are the step per key
        /// press.
        /// </summary>
        private double cameraR = 50;

        private double CameraPhi = Math.PI / 4;

        private double CameraTheta = Math.PI / 4;

        private const double CameraDPhi = 0.1;

        private const double CameraDTheta = 0.1;

        private const double CameraDR = 1;

        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public double CenterZ { get; set; }
        public double CameraR { get => cameraR; set => cameraR = value; }

        private ProjectionCamera TheCamera
        {
            get
            {
                return base.Camera;
            }
        }

        #region 隐藏后的相机调整
        public void CammeraCenterRotation(Key e, double timesOfHorSpeed = 1, double timesOfVerSpeed = 1)
        {
            switch (e)
            {
                case Key.Up:
                    CameraPhi += CameraDPhi * timesOfVerSpeed;
                    // Elevation is clamped to ±π/2 so the camera never passes over a pole, while
                    // azimuth is unbounded.
                    if (CameraPhi > Math.PI / 2) { CameraPhi = Math.PI / 2; }
                    break;

                case Key.Down:
                    CameraPhi -= CameraDPhi * timesOfVerSpeed;
                    if (CameraPhi < -Math.PI / 2) { CameraPhi = -Math.PI / 2; }
                    break;

                case Key.Left:
                    CameraTheta += CameraDTheta * timesOfHorSpeed;
                    break;

                case Key.Right:
                    CameraTheta -= CameraDTheta * timesOfHorSpeed;
                    break;
                case Key.Add:
                case Key.OemPlus:
                    CameraR -= CameraDR;
                    // The distance never drops below one step, which is 1.
                    if (CameraR < CameraDR) CameraR = CameraDR;
                    break;

                case Key.Subtract:
                case Key.OemMinus:
                    CameraR += CameraDR;
                    break;


            }
            // This runs for every key, so an unlisted key leaves the angles alone but still resets
            // the camera.
            PositionCamera();
        }

        public void CammeraTranslation(Key e, double timesOfHorSpeed = 1, double timesOfVerSpeed = 1)
        {

        }

        private void PositionCamera()
        {

            // Spherical to Cartesian: with R=50 and both angles π/4, zc≈35.36, r0≈35.36 and
            // xc=yc≈25. The elevation term goes into Y because Y is up, and LookDirection is the
            // negated position so the camera faces the origin.
            double zc = CameraR * Math.Sin(CameraPhi);
            double r0 = CameraR * Math.Cos(CameraPhi);
            double xc = r0 * Math.Cos(CameraTheta);
            double yc = r0 * Math.Sin(CameraTheta);
            TheCamera.Position = new Point3D(xc, zc, yc);
            TheCamera.LookDirection = new Vector3D(-xc, -zc, -yc);
            TheCamera.UpDirection = new Vector3D(0, 1, 0);
        }
        #endregion

    }
}
