/*
 * Product record whose property names are used directly as JSON keys. The price is text, while the
 * nutrition values are decimals that stay zero if missing.
 */
namespace LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs
{
    public class Products
    {
        public string guid { get; set; }
        public string type { get; set; }
        public string measuringUnitName { get; set; }
        public string price { get; set; }
        public string name { get; set; }
        public string category { get; set; }
        public decimal foodValueCaloricity { get; set; }
        public decimal foodValueCarbohydrate { get; set; }
        public decimal foodValueProtein { get; set; }
        public decimal foodValueFat { get; set; }
        public string descriptionForeign { get; set; }
        public string foreignName { get; set; }
        public string description { get; set; }
    }
}
