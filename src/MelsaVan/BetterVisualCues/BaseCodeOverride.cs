/*
 * Empty virtual hooks for per-item behaviour. A subclass overrides only the events it needs, and
 * any hook left alone does nothing when called. Each hook receives the item name and the live
 * Item.
 */
namespace MelsaVan.BetterVisualCues;
public class BaseCodeOverride
{
    public virtual void Created(string ItemName, Item item)
    {
        
    }
    public virtual void BeingUsed(string ItemName, Item item, float progress)
    {
        
    }
    public virtual void UsedFinished(string ItemName, Item item)
    {
        
    }
    public virtual void SecondaryUsedFinished(string ItemName, Item item)
    {
        
    }
    public virtual void UseCanceled(string ItemName, Item item)
    {
        
    }
    public virtual void ItemDataUpdated(string ItemName, ItemInstanceData instanceData, Item item)
    {
        
    }
}
