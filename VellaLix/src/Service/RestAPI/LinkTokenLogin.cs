/*
 * Holds login-by-token settings as plain settable properties: token, path, type, access server and
 * an MCU detect flag.
 */
using System;

namespace VellaLix.Service.RestAPI
{
    public class LinkTokenLogin
    {
        public string loginToken { get; set; }

        public string loginPath {get; set;} 
  
        public Boolean withMcuDetect { get; set; }

        public string loginType { get; set; }

        public string accessServer { get; set; }
    }
}
