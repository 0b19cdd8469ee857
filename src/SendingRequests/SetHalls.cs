/*
 * Builds a list of anonymous {guid, name} objects, one per restaurant section, whenever Sender
 * invokes the lambda. Sender.Send receives that list, the WebSocketClient given to the
 * constructor, and the name "SetHalls".
 */
using System.Linq;
using Resto.Front.Api;

namespace LormeDor.Plugins.Front.Ixvania.SendingRequests
{
    /// <summary>
    /// Sends the halls over the websocket.
    /// </summary>
    public class SetHalls
    {
        private readonly WebSocketClient _webSocket;

        public SetHalls(WebSocketClient webSocket)
        {
            _webSocket = webSocket;
        }

        public void SetHallsMethod()
        {
            Sender.Send(_webSocket, "SetHalls", () => PluginContext.Operations.GetRestaurantSections()
                .Select(hall => new { guid = hall.Id.ToString(), name = hall.Name }).ToList());
        }
    }
}
