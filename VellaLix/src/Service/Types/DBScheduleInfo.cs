/*
 * One calendar schedule entry: time range, title, owner, meeting number and password,
 * participants, and day and week fields for recurring entries. All fields have empty or zero
 * defaults except periodIndex at -1 and type at 1.
 */
namespace VellaLix.Service.Types
{
    public class DBScheduleInfo
    {
        public string id = "";
        /// <summary>
        /// startTime, endTime, createTime and owner are longs, and this class sets no time unit for
        /// them.
        /// </summary>
        public long startTime = 0;
        public long endTime = 0;
        public string title = "";
        public string address = "";
        public string details = "";
        public long owner = 0;
        public string ownerName = "";
        public string ownerAvatar = "";
        public int autoInvite = 0;//0 留空 1 自动邀请
        public string conferenceNumber = "";

        public long createTime = 0;
        public int week = 0;

        public string password = "";
        public string participants = "";//参会者

        /// <summary>
        /// beginDay, endDay and yearWeek are kept as preformatted text in the formats noted beside
        /// them.
        /// </summary>
        public string beginDay = ""; // “2018/07/01”
        public string endDay = ""; //“2018/07/30”
        public string yearWeek = ""; // “2018-27”
        public int dayOfWeek = 0;//1(周日) - 7（周六）
        public int meetingType = 0;
        public string periodDetail = "";
        public int periodIndex = -1;//周期性日程编号
        /**
         * type: 1 会议日程 2 大厅会议创建的非直播日程 3 直播会议创建的大厅会议直播日程
         */
        public int type = 1;

        public string liveUrl = string.Empty;
    }
}
