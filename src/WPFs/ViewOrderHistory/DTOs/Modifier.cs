using System;

namespace LormeDor.Plugins.Front.Ixvania.WPFs.ViewOrderHistory.DTOs
{
    /// <summary>
    /// A modifier sold on its own, from the sales report.
    /// </summary>
    public class Modifier
    {
        public Guid ModifierId { get; set; }
        public string ModifierName { get; set; }
        public decimal ModifierAmountInt { get; set; }
        public string ModifierSize { get; set; }
    }
}
