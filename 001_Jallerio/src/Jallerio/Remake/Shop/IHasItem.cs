namespace Jallerio.Remake.Shop
{
    /// <summary>
    /// Something that shows one item and keeps it.
    /// </summary>
    public interface IHasItem<T>
    {
        T Item { get; set; }
    }
}
