// Stand-in for SocialConnector (native share sheet): the share is logged.
using UnityEngine;

namespace SocialConnector
{
    public static class SocialConnector
    {
        public static void Share(string text, string url)
        {
            Debug.Log("[SocialConnector] Share: " + text + " " + url);
        }
    }
}
