using System;

namespace LormeDor.Plugins.Front.Ixvania.WPFs.ViewOrderHistory.DTOs
{
    /// <summary>
    /// A dish of an order from the sales report.
    /// </summary>
    public class Item
    {
        public Guid DishId { get; set; }
        public string DishName { get; set; }
        public decimal DishAmountInt { get; set; }
        public string DishSize { get; set; }
    }
}
