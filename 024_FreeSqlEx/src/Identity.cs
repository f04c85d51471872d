/*
 * Requires implementers to expose a read-write long Id property.
 */
namespace FreeSqlEx
{
    public interface Identity
    {
        long Id { get; set; }
    }
}
