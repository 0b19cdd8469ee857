/*
 * Flattens every section's tables into one list of Tables DTOs. Each keeps its section's id in
 * hallGuid, since the flat list no longer nests tables under halls. The list is sent as
 * "SetTables" through Sender.Send over the WebSocketClient given to the constructor.
 */
using System.Linq;
using LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs;
using Resto.Front.Api;

namespace LormeDor.Plugins.Front.Ixvania.SendingRequests
{
    /// <summary>
    /// Sends the tables of every hall over the websocket.
    /// </summary>
    public class SetTables
    {
        private readonly WebSocketClient _webSocket;

        public SetTables(WebSocketClient webSocket)
        {
            _webSocket = webSocket;
        }

        public void SetTablesMethod()
        {
            Sender.Send(_webSocket, "SetTables", () => PluginContext.Operations.GetRestaurantSections()
                .SelectMany(hall => hall.Tables.Select(t => new Tables { guid = t.Id.ToString(), name = t.Name, hallGuid = hall.Id.ToString() }))
                .ToList());
        }
    }
}
