/*
 * Gives an entity an identifier of key type TKey.
 */
namespace VBECS.Domain.Entities
{
    public interface IEntity<TKey>
    {
        TKey Id { get; }
    }
}
