/*
 * Requests Settings with an ad config id and a user. The constructor creates an empty User, so
 * user is not null unless it is reassigned.
 */
using UnityEngine;
using Newtonsoft.Json;
using WingroveAudio;
using System.Linq;

namespace TorroVel
{
	[API("game/common/settings", description = "Gets the settings from the server.")]
    public class RequestSettings : Request<Settings>
    {
        public RequestSettings()
        {
            user = new User();
        }

        public string adConfigId{
            get; set;
        }

        public User user { get; set; }
    }
}
