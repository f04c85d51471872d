namespace TsControlor.CMD
{
    /// <summary>
    /// Hands out the sequence number of the next numbered request; false means no request may be
    /// sent now.
    /// </summary>
    public interface ISequenceNumberProvider
    {
        bool ProvideSequenceNumber(ref int sequenceNumber);
    }
}
