/*
 * Maps every product the host reports into a Products DTO and hands Sender.Post the "products"
 * route with a lambda. The list is built each time Sender invokes that lambda, not when this
 * method runs.
 */
using System.Globalization;
using System.Linq;
using LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs;
using Resto.Front.Api;

namespace LormeDor.Plugins.Front.Ixvania.SendingRequests
{
    /// <summary>
    /// Sends the host's products.
    /// </summary>
    public class SetAllProducts
    {
        public void SetAllProductsMethod()
        {
            Sender.Post("products", () => PluginContext.Operations.GetProducts()
                .Select(p => new Products
                {
                    guid = p.Id.ToString(),
                    type = p.Type,
                    measuringUnitName = p.MeasuringUnitName,
                    price = p.Price.ToString(CultureInfo.InvariantCulture),
                    name = p.Name,
                    category = p.Category,
                    foodValueCaloricity = p.FoodValueCaloricity,
                    foodValueCarbohydrate = p.FoodValueCarbohydrate,
                    foodValueProtein = p.FoodValueProtein,
                    foodValueFat = p.FoodValueFat,
                    descriptionForeign = p.DescriptionForeign,
                    foreignName = p.ForeignName,
                    description = p.Description
                }).ToList());
        }
    }
}
