namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// Implicit values 0 to 3 line up with System.IO.Ports.StopBits, so a numeric cast maps one to
    /// the other.
    /// </summary>
    public enum StopBits
    {
        None, One, Two, OnePointFive
    }

    /// <summary>
    /// Values 0 to 4 line up with System.IO.Ports.Parity in the same way.
    /// </summary>
    public enum Parity
    {
        None, Odd, Even, Mark, Space
    }

    /// <summary>
    /// com端口参数
    /// </summary>
    public interface IComParam 
    {
        string COM { get; set; }

        /// <summary>
        /// BaudRate
        /// </summary>
        int BaudRate { get; set; }

        /// <summary>
        /// DataBits
        /// </summary>
        int DataBits { get; set; }

        /// <summary>
        /// StopBits
        /// </summary>
        StopBits StopBits { get; set; }

        /// <summary>
        /// Parity
        /// </summary>
        Parity Parity { get; set; }
    }
}
