namespace TsControlor.Manager
{
    /// <summary>
    /// Hands out an IAllavoTs instance to callers that should not build one themselves.
    /// </summary>
    public interface IAllavoTsProvider
    {
        IAllavoTs ProvideAllavoTs();
    }
}
