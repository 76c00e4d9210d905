/*
 * Common user profile for LoginSessions and UserSessions. avatar returns a packaged default photo
 * when nothing non-empty was stored, and birthday and last_login_time pass every assigned value
 * through ToLocalTime, so they are read back in the local zone.
 */
using System;

namespace WebApiServer.Model
{
    public class SessionsBase : BaseDataWithId
    {
        public string address { get; set; }
        public int age { get; set; }
        private string _avatar;

        public string avatar
        {
            get
            {
                if (!String.IsNullOrEmpty(_avatar))
                {
                    return _avatar;
                }

                return "pack://Application:,,,/Theme;component/Image/DefaultPhoto.png";
            }
            set { _avatar = value; }
        }

        private DateTime birthDay;
        /// <summary>
        /// Non-nullable, so an absent value arrives as the DateTime default and is still converted;
        /// a value already marked Local is kept.
        /// </summary>
        public DateTime birthday
        {
            get => birthDay;
            set { birthDay = value.ToLocalTime(); }
        }
        public string email { get; set; }
        public string id_card { get; set; }
        private DateTime lastLoginTime;
        public DateTime last_login_time
        {
            get => lastLoginTime;
            set { lastLoginTime = value.ToLocalTime(); }
        }
        public string mobile { get; set; }
        public string name { get; set; }
        public string nickname { get; set; }
        public string sex { get; set; }
        public bool status { get; set; }
        public string username { get; set; }
    }
}
