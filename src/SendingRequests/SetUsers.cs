/*
 * Posts the host's users to the "users" route as Users DTOs holding only the id string and the
 * name; the list is built when Sender invokes the lambda.
 */
using System.Linq;
using LormeDor.Plugins.Front.Ixvania.ProcessingRequests.DTOs;
using Resto.Front.Api;

namespace LormeDor.Plugins.Front.Ixvania.SendingRequests
{
    /// <summary>
    /// Sends the host's users.
    /// </summary>
    public class SetUsers
    {
        public void SetUsersMethod()
        {
            Sender.Post("users", () => PluginContext.Operations.GetUsers()
                .Select(u => new Users { guid = u.Id.ToString(), name = u.Name }).ToList());
        }
    }
}
