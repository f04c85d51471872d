/*
 * Stores one video focus sample: an image position X, Y plus horizontal and vertical adjustment
 * values. It converts to and from a four-element array in the order X, Y, AdjustHar, AdjustVar.
 * Setting properties raises no notification; NotifyPropertiesChange must be called to announce the
 * two adjustment values.
 */
namespace TSUI
{
    using System.ComponentModel;
    /// <summary>
    /// 记录视频调焦采样品
    /// </summary>
    public class ImageSample : INotifyPropertyChanged
    {
        public ImageSample()
        {
        }

        /// <summary>
        /// Reads the first four elements in the order GetValues writes them; a shorter array throws
        /// an index exception, and extra elements are ignored.
        /// </summary>
        public ImageSample(double[] values)
        {
            X = values[0];
            Y = values[1];
            AdjustHar = values[2];
            AdjustVar = values[3];
        }

        public double[] GetValues()
        {
            return new double[]
            {
                X,Y,AdjustHar, AdjustVar
            };
        }


        public event PropertyChangedEventHandler PropertyChanged;

        public double X { get; set; }
        public double Y { get; set; }
        public double AdjustHar { get; set; }

        public double AdjustVar { get; set; }

        /// <summary>
        /// Shared by all instances, so no new event argument objects are created on each
        /// notification.
        /// </summary>
        static PropertyChangedEventArgs AdjustHarArgs = new PropertyChangedEventArgs(nameof(AdjustHar));
        static PropertyChangedEventArgs AdjustVarArgs = new PropertyChangedEventArgs(nameof(AdjustVar));

        public void NotifyPropertiesChange()
        {
            PropertyChanged?.Invoke(this, AdjustHarArgs);
            PropertyChanged?.Invoke(this, AdjustVarArgs);
        }
    }
}
