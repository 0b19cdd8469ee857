/*
 * Client balance payload: client and CRM identifiers, order and check sums and the bonus paid,
 * under snake_case JSON keys. Decimal keeps these money amounts exact in base ten.
 */
using Newtonsoft.Json;

namespace LormeDor.Plugins.Front.Ixvania.WPFs.PointsWindow.DTOs
{
    public class BalanceClientDTO
    {
        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        [JsonProperty("crm_id")] 
        public string CrmId { get; set; }

        [JsonProperty("sum_order")] 
        public decimal SumOrder { get; set; }

        [JsonProperty("sum_check")] 
        public decimal SumCheck { get; set; }
        
        [JsonProperty("payed_bonus")] 
        public decimal PayedBonus { get; set; }
    }
}
