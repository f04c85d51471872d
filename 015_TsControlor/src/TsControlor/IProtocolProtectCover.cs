namespace TsControlor
{
    /// <summary>
    /// A protective cover driven through a chosen protocol (its commands and answers); the
    /// connection BLL sets the protocol, the settings window saves its user data.
    /// </summary>
    public interface IProtocolProtectCover
    {
        IProtectCoverProtocol ProtectCoverProtocol { get; set; }
    }
}
