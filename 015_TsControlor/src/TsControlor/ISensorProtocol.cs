namespace TsControlor
{
    /// <summary>Name and display name of a sensor protocol, as chosen in the settings.</summary>
    public interface ISensorProtocalDescription
    {
        string Name { get; }
        string Alias { get; }
    }

    /// <summary>
    /// A sensor's request/response protocol: the bytes that ask for a reading, and the parser that
    /// returns the reading once a whole answer has arrived (null until then).
    /// </summary>
    public interface ISensorProtocol<T> : ISensorProtocalDescription
    {
        byte[] ReadCmd { get; }

        T GetValue(byte[] bytes, int count);
    }

    /// <summary>Protocol of a temperature/pressure sensor; implementations are also loaded as plug-ins.</summary>
    public interface ITempPresureProtocol : ISensorProtocol<Model.TempPressure>
    {
    }

    /// <summary>Protocol of a protective cover: the raise/lower commands and how their answers look.</summary>
    public interface IProtectCoverProtocol : ISensorProtocalDescription
    {
        int MaxSendCmdCount { get; }

        /// <summary>Milliseconds the cover takes to open or close.</summary>
        int CoverOpationTimeuse { get; }

        byte[] GetRiseCoverCmd(int index);

        byte[] GetDeclineCoverCmd(int index);

        bool IsCoverRise(byte[] cmd, int count, byte[] lastSendCmd);

        bool IsCoverClose(byte[] cmd, int count, byte[] lastSendCmd);

        QuariLor.CommonExecuteResult SetUserData(string json);

        QuariLor.CommonExecuteResult<string> GetUserData();
    }
}
