namespace Zenlevel.HOG.Inventory
{
    /// <summary>
    /// Quantity is a long, so counts may exceed the int range.
    /// </summary>
    public interface IItem
    {
        int Id { get; set; }           // PriceItemId
        bool Dirty { get; set; }       // Gets dirty when changed
        string ItemName { get; set; }  // used in item editor
        ItemType Type { get; set; }     // used in item editor        
        long Quantity { get; set; }    // Runtime property 
        bool Unavailable { get; set; } // Runtime property, Purchase can't be achieved as item is not available
    }
}
