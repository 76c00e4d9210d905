/*
 * Drives the student's lesson list screen: a seven-day strip and a month calendar of OneDayLesson
 * objects, the lessons of the selected day, and navigation into classes, replays, homework,
 * preview, settings and feedback. Day objects live in the static DayLesson map keyed by date, so
 * the strip, the month grids cached in Months and SelectedData share one object per day. Selecting
 * a day calls GetStudentLessons. It fetches that day's lessons, attaches preview and homework
 * data, and restarts a one-minute timer whose handler refetches when a lesson's status is due to
 * change. Navigation methods such as EnterLesson and SetDevices stop that timer.
 */
using LanleNex.Configuration.Language;
using LanleNex.Controls;
using LanleNex.ViewModel.AppConfig;
using LanleNex.ViewModel.Login;
using System;
using System.Collections.Generic;
using System.Linq;
using Theme;
using Application = System.Windows.Application;

namespace LanleNex.ViewModel.Class
{
    public class ListViewModel : Stylet.Screen
    {
        /// <summary>
        /// Child screens injected through the constructor and reused; the navigation methods fill
        /// their properties before activating them in the shell.
        /// </summary>
        private LessonClassViewModel ClassLesson;
        private LessonSmallClassViewModel SmallClass;
        private LessonBigClassViewModel BigClass;
        private WebVideoFullWindowViewModel WebVideoFullWindow;
        private DeviceSettingViewModel DeviceSetting;
        private MediaPlayViewModel VideoPlayer;
        private UserInfoViewModel UserInfo;
        private HomeWorkViewModel HomeWork;
        private PreviewViewModel Preview;
        private FeedbackViewModel Feedback;

        /// <summary>
        /// 虚拟包房列表
        /// </summary>
        /// <param name="classLesson"></param>
        /// <param name="smallClass"></param>
        /// <param name="bigClass"></param>
        /// <param name="webVideoFullWindow"></param>
        /// <param name="deviceSetting"></param>
        /// <param name="videoPlayer"></param>
        /// <param name="userInfoViewModel"></param>
        /// <param name="homeWorkViewModel"></param>
        /// <param name="previewViewModel"></param>
        /// <param name="feedbackViewModel"></param>
        public ListViewModel(LessonClassViewModel classLesson, LessonSmallClassViewModel smallClass, LessonBigClassViewModel bigClass,
            WebVideoFullWindowViewModel webVideoFullWindow, DeviceSettingViewModel deviceSetting, MediaPlayViewModel videoPlayer, UserInfoViewModel userInfoViewModel, HomeWorkViewModel homeWorkViewModel, PreviewViewModel previewViewModel,FeedbackViewModel feedbackViewModel)
        {
            ClassLesson = classLesson;
            SmallClass = smallClass;
            BigClass = bigClass;
            WebVideoFullWindow = webVideoFullWindow;
            DeviceSetting = deviceSetting;
            VideoPlayer = videoPlayer;
            UserInfo = userInfoViewModel;
            HomeWork = homeWorkViewModel;
            Preview = previewViewModel;
            Feedback = feedbackViewModel;

            // Publishes this instance through the static VM; constructing another instance
            // replaces it.
            VM = this;
        }

        public static ListViewModel VM { get; private set; }

        /// <summary>
        /// Read live from LoginServer on every get, so bindings only refresh when
        /// NotifySessionsChanged or OnViewLoaded raises the change.
        /// </summary>
        public WebApiServer.Model.LoginSessions Sessions => WebApiServer.LoginServer.Sessions;

        public System.Windows.Media.Imaging.BitmapImage AvatarImage => LoginViewModel.AvatarImage;
        protected override void OnInitialActivate()
        {
            base.OnInitialActivate();

            // The timer is created here but not started; GetStudentLessons starts it after each
            // fetch, and AutoReset makes it fire every 60000 ms until stopped.
            MinuteTick = new System.Timers.Timer(60 * 1000) { AutoReset = true };
            MinuteTick.Elapsed += MinuteTick_Elapsed;
        }

        public void NotifySessionsChanged()
        {
            // Clearing the static caches and nulling MonthDays makes Load7DayLessons and
            // LoadMonthDays build new day objects and refetch. With MonthDays null, the early
            // return in LoadMonthDays for an unchanged grid start cannot fire.
            Months.Clear();
            MonthDays = null;
            DayLesson.Clear();
            Load7DayLessons();
            LoadMonthDays();
            GetStudentLessons();

            OnPropertyChanged(nameof(Sessions));
            OnPropertyChanged(nameof(AvatarImage));
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            // Setting MonthSelected first runs LoadMonthDays, whose part before its await fills
            // DayLesson for the current month's grid, today included. Load7DayLessons then finds
            // today in DayLesson and, while nothing is selected, selects it, which fetches its
            // lessons. If the setter sees the same date, it does nothing and the existing
            // DayLesson entries are used.
            MonthSelected = DateTime.Now.Date;
            Load7DayLessons();
            OnPropertyChanged(nameof(SelectedData));

            OnPropertyChanged(nameof(Sessions));
            OnPropertyChanged(nameof(AvatarImage));


            //加载课程数据
            GetStudentLessons();
        }

        private OneDayLesson selectedData = null;

        public OneDayLesson SelectedData
        {
            get { return selectedData; }
            set
            {
                // Compares day objects by reference, because OneDayLesson does not override
                // Equals; picking a different day runs GetStudentLessons for it.
                if (Equals(selectedData, value))
                    return;
                selectedData = value;
                OnPropertyChanged(nameof(SelectedData));
                GetStudentLessons();
            }
        }

        public void SelectedDay(OneDayLesson oneDayLesson)
        {
            // A null argument leaves the selection unchanged but still closes the date picker.
            if (oneDayLesson != null)
            {
                SelectedData = oneDayLesson;
            }
            if (IsDPOpen)
            {
                IsDPOpen = false;
            }
        }

        private List<OneDayLesson> day7Lessons;

        public List<OneDayLesson> Day7Lessons
        {
            get { return day7Lessons; }
            set
            {
                if (Equals(day7Lessons, value))
                    return;
                day7Lessons = value;
                OnPropertyChanged(nameof(Day7Lessons));
            }
        }

        /// <summary>
        /// 加载7天的课程
        /// </summary>
        public void Load7DayLessons()
        {
            // Covers today through today plus six days. It reuses the shared object from DayLesson
            // when one exists and registers a new one otherwise. Today is auto-selected only when
            // it was already in DayLesson and nothing is selected yet.
            var dayLessons = new List<OneDayLesson>();
            for (int i = 0; i < 7; i++)
            {
                var date = DateTime.Now.Date.AddDays(i);
                if (DayLesson.ContainsKey(date))
                {
                    dayLessons.Add(DayLesson[date]);
                    if (i == 0 && SelectedData == null)
                    {
                        //默认选中今天
                        SelectedData = DayLesson[date];
                    }
                }
                else
                {
                    var dayLesson = new OneDayLesson() { Date = date };
                    dayLessons.Add(dayLesson);
                    DayLesson[date] = dayLesson;
                }
            }
            this.Day7Lessons = dayLessons;
        }

        private bool _isRefreshing = false;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                    return;
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        /// <summary>
        /// 加载所选日期的课程数据
        /// </summary>
        public async void GetStudentLessons()
        {
            if (SelectedData == null)
                return;
            // IsRefreshing brackets the whole fetch. The timer is stopped so that Elapsed does not
            // trigger an overlapping fetch while this one awaits.
            IsRefreshing = true;
            MinuteTick?.Stop();
            // The day is captured before the await, so results are written to the day that was
            // requested even if SelectedData changes meanwhile.
            var day = SelectedData;
            var date = day.Date;
            WebApiServer.Model.Response<WebApiServer.Model.PageData<WebApiServer.Model.Lesson>> response = await WebApiServer.LessonServer.Server.StudentLessons(date);
            if (response != null && response.code == 1)
            {
                List<string> ids = new List<string>();
                foreach (var v in response.data.records)
                {
                    ids.Add(v.id);
                    // A not-started lesson whose begin time is 15 minutes away or less, including
                    // one already past, is marked ready_go in the fetched record. For example, a
                    // lesson beginning in 10 minutes gives 10 <= 15 and is switched, while one
                    // beginning in 20 minutes stays not_start_class.
                    if ("not_start_class".Equals(v.status))
                    {
                        if (v.begin_time.HasValue)
                        {
                            if ((v.begin_time.Value - DateTime.Now).TotalMinutes <= 15)
                            {
                                v.status = "ready_go";
                            }
                        }
                    }
                }

                #region 预习
                if (ids.Count > 0)
                {
                    // Previews are matched by comparing each lesson's string id with lessonId
                    // converted to text; a preview with no matching lesson is dropped.
                    var previewResponse = await WebApiServer.LearnServer.Server.GetPreviewResourcesByLessonIdsV2(ids.ToArray());
                    if (previewResponse != null && previewResponse.code == 1 && previewResponse.data != null && previewResponse.data.records.Count > 0)
                    {
                        foreach (var preview in previewResponse.data.records)
                        {
                            var lesson = response.data.records.FirstOrDefault(p => !string.IsNullOrEmpty(p.id) && p.id.Equals(preview.lessonId.ToString()));
                            if (lesson != null)
                                lesson.Preview = preview;
                        }
                    }
                }
                #endregion

                #region 作业
                if (ids.Count > 0)
                {
                    // One request covers all of the day's lesson ids, with pageSize equal to their
                    // count so that page 1 can hold one record per lesson. Each work goes to the
                    // lesson whose id equals its workLessonRelation.meetingId, and works without
                    // that relation are skipped.
                    var workResponse = await WebApiServer.LearnServer.Server.GetStudentWork(new WebApiServer.Model.ClientWorkQuery()
                    {
                        meetingIds = ids,
                        organizationId = WebApiServer.LoginServer.Sessions.organization.id,
                        pageNum = 1,
                        pageSize = ids.Count,
                        userId = WebApiServer.LoginServer.Sessions.id
                    });
                    if (workResponse != null && workResponse.code == 1 && workResponse.data != null && workResponse.data.records != null && workResponse.data.records.Count>0)
                    {
                        foreach(var work in workResponse.data.records)
                        {
                            if (work.workLessonRelation != null)
                            {
                                var lesson = response.data.records.FirstOrDefault(p => !string.IsNullOrEmpty(p.id) && p.id.Equals(work.workLessonRelation.meetingId));
                                if (lesson != null)
                                    lesson.HomeWork = work;
                            }
                        }
                    }
                }
                #endregion
                // Assigning Lessons raises Count and Lessons on the day; the extra SelectedData
                // notification refreshes bindings that reach the day through SelectedData.
                day.Lessons = response.data.records;
                OnPropertyChanged(nameof(SelectedData));
            }
            else if (response == null || response.code != 1)
            {
                // The error and relogin prompt appear only while this screen is the shell's active
                // item, so a failed fetch that completes after navigating away shows nothing.
                if (ShellViewModel.Shell.ActiveItem == this)
                {
                    ShellViewModel.Shell.ShowErrorMessageNeedRelogin(response == null ? LanguageConfiguration.GetStringResource("StrSysServerError") : response.msg);
                }
            }
            // Runs after success and failure alike, resuming the minute checks for the current
            // selection.
            MinuteTick?.Start();
            IsRefreshing = false;
        }

        public async void EnterLesson(WebApiServer.Model.Lesson lesson)
        {
            if (lesson == null) return;
            // Interactive lessons open the small-class screen with Bootstrapper.XYServer, and
            // lessons without an hls address go to GoMirivanBigClass. Otherwise, the hls address
            // and the address built from VideoWebPath go to IsWebVideoExisted. Only a result
            // exactly equal to the built address leads to GoMirivanBigClass; an empty or different
            // result opens the hls stream through GoXYBigClass.
            if (lesson.is_interactive)
            {
                SmallClass.Server = Bootstrapper.XYServer;
                SmallClass.Lesson = lesson;
                ShellViewModel.Shell.ActivateItem(SmallClass);
            }
            else
            {
                if (string.IsNullOrEmpty(lesson.hls))
                {
                    GoMirivanBigClass(lesson);
                }
                else
                {
                    // IsLoading covers only the awaited probe.
                    ShellViewModel.Shell.IsLoading = true;
                    var requesturl = string.Format(VideoWebPath, lesson.id);
                    var url = await CommonUtility.WebClientUtility.IsWebVideoExisted(lesson.hls, requesturl);
                    ShellViewModel.Shell.IsLoading = false;
                    if (!string.IsNullOrEmpty(url) && requesturl.Equals(url))
                    {
                        GoMirivanBigClass(lesson);
                    }
                    else
                    {
                        GoXYBigClass(lesson);
                    }
                }
            }
            // Reached after every branch, so the list's timer is stopped once the class view is
            // opened.
            MinuteTick?.Stop();
        }

        /// <summary>
        /// Format string whose {0} receives the lesson id; EnterLesson compares the probe's answer
        /// against the formatted result.
        /// </summary>
        private const string VideoWebPath = "http://hls.video.example/Lessons/{0}_540P/playlist.m3u8";

        public async void GoMirivanBigClass(WebApiServer.Model.Lesson lesson)
        {
            // Activates the big-class screen first, then records the student as an observer unless
            // the session id is already in spectator_student_id_list.
            BigClass.Server = Bootstrapper.MirivanServer;
            BigClass.Lesson = lesson;
            ShellViewModel.Shell.ActivateItem(BigClass);
            if (lesson == null || lesson.spectator_student_id_list == null || !lesson.spectator_student_id_list.Contains(Sessions.id))
            {
                await WebApiServer.LearnServer.Server.SaveLessonObserver(lesson.id, Sessions.id);
            }
        }
        public async void GoXYBigClass(WebApiServer.Model.Lesson lesson)
        {
            // ShowDialog is modal, so the awaited observer save runs after the full-window player
            // closes.
            WebVideoFullWindow.WebVideoPath = lesson.hls;
            ShellViewModel.WindowManager.ShowDialog(WebVideoFullWindow);
            if (lesson == null || lesson.spectator_student_id_list == null || !lesson.spectator_student_id_list.Contains(Sessions.id))
            {
                await WebApiServer.LearnServer.Server.SaveLessonObserver(lesson.id, Sessions.id);
            }
        }

        public void EnterBack(WebApiServer.Model.Lesson lesson)
        {
            // Turns each recorded video into a playable entry that carries the lesson's name;
            // duration in seconds becomes a TimeSpan, for example 1800 becomes 30 minutes.
            VideoPlayer.Files = Enumerable.Select<WebApiServer.Model.Video, MediaOnLineFile>(lesson.video_list, p => new MediaOnLineFile()
            {
                Name = lesson.name,
                Duration = TimeSpan.FromSeconds(p.duration.Value),
                Url = p.video_url,
                Definition = p.definition
            }).ToList();
            ShellViewModel.Shell.ActivateItem(VideoPlayer);
            MinuteTick?.Stop();
        }

        private System.Timers.Timer minuteTick;
        /// <summary>
        /// Private and assigned once in OnInitialActivate; callers use ?. because it is null until
        /// the screen is first activated.
        /// </summary>
        private System.Timers.Timer MinuteTick
        {
            get => minuteTick;
            set
            {
                if (Equals(minuteTick, value)) return;
                minuteTick = value;
                OnPropertyChanged(nameof(MinuteTick));
            }
        }
        private void MinuteTick_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Only today's selection is watched, because every check compares against the current
            // time. A refetch happens when any lesson with both times is due to move on. That
            // means not_start_class within 15 minutes of begin (a threshold crossed since the last
            // fetch), ready_go at or past begin, or in_class at or past end. For example, a
            // ready_go lesson 0.5 minutes before begin waits another minute; at -0.5 it triggers
            // GetStudentLessons.
            if (SelectedData != null && SelectedData.IsToday)
            {
                if (SelectedData.Lessons != null && SelectedData.Lessons.Count > 0)
                {
                    if (SelectedData.Lessons.Where(p => p.begin_time.HasValue && p.end_time.HasValue).Any(p =>
                    {
                        if ("not_start_class".Equals(p.status))
                        {
                            if ((p.begin_time.Value - DateTime.Now).TotalMinutes <= 15)
                                return true;
                        }
                        else if ("ready_go".Equals(p.status))
                        {
                            if ((p.begin_time.Value - DateTime.Now).TotalMinutes <= 0)
                                return true;
                        }
                        else if ("in_class".Equals(p.status))
                        {
                            if ((p.end_time.Value - DateTime.Now).TotalMinutes <= 0)
                                return true;
                        }
                        return false;
                    }))
                    {
                        GetStudentLessons();
                    }
                }
            }
        }

        /// <summary>
        /// Static caches shared by every instance. Months maps the Sunday that starts a month grid
        /// to that grid's day list. DayLesson maps a date to its single OneDayLesson, so a day
        /// shown in two adjacent grids, or in the strip, is the same object.
        /// </summary>
        private static Dictionary<DateTime, List<OneDayLesson>> Months { get; } = new Dictionary<DateTime, List<OneDayLesson>>();
        private static Dictionary<DateTime, OneDayLesson> DayLesson { get; } = new Dictionary<DateTime, OneDayLesson>();

        private List<OneDayLesson> monthDays;

        public List<OneDayLesson> MonthDays
        {
            get { return monthDays; }
            set
            {
                if (Equals(monthDays, value))
                    return;
                monthDays = value;
                OnPropertyChanged(nameof(MonthDays));
            }
        }

        private bool isDPOpen = false;

        /// <summary>
        /// 日期选择控件是否打开
        /// </summary>
        public bool IsDPOpen
        {
            get { return isDPOpen; }
            set
            {
                if (isDPOpen == value) return;
                isDPOpen = value;
                OnPropertyChanged(nameof(IsDPOpen));
                // Opening or closing the picker resets the shown month to the selected day's
                // month, which reloads MonthDays through the MonthSelected setter.
                MonthSelected = SelectedData.Date;
            }
        }

        private DateTime monthSelected;

        public DateTime MonthSelected
        {
            get { return monthSelected; }
            set
            {
                if (DateTime.Equals(monthSelected, value))
                    return;
                monthSelected = value;
                OnPropertyChanged(nameof(MonthSelected));
                // Any change, even to another day in the same month, calls LoadMonthDays; its own
                // check skips rework when the grid start is unchanged.
                LoadMonthDays();
            }
        }

        public void PreviousMonth()
        {
            // AddMonths clamps the day of month when needed, for example the 31st moved into a
            // 30-day month becomes the 30th; LoadMonthDays only uses the month.
            MonthSelected = monthSelected.AddMonths(-1);
        }

        public void NextMonth()
        {
            MonthSelected = monthSelected.AddMonths(1);
        }

        /// <summary>
        /// 加载一个月的天
        /// </summary>
        private async void LoadMonthDays()
        {
            // The grid runs from the Sunday on or before the 1st to the Saturday on or after the
            // month's last day. Example: in a 31-day month whose 1st is a Wednesday, firstday
            // steps back 3 days to Sunday. The 31st is then a Friday (DayOfWeek 5), so lastday
            // moves 2 days on to the next Sunday. The loop stops before lastday and builds 35 days
            // ending on Saturday.
            var date = MonthSelected.Date;
            // Subtracting Day steps to the last day of the previous month, and adding one gives
            // the 1st.
            var firstday = date.AddDays(-date.Day).AddDays(1);
            var lastday = firstday.AddMonths(1).AddDays(-1);
            firstday = firstday.AddDays(-(int)firstday.DayOfWeek);
            lastday = lastday.AddDays(7 - (int)lastday.DayOfWeek);

            if (MonthDays != null && MonthDays.Count > 0 && MonthDays[0].Date == firstday)
            {
                //和上次的数据一样,就不用加载了
                return;
            }

            // A cached grid is reused as is. Only IsInactive is recomputed, because shared day
            // objects may have been flagged by a neighbouring month's grid.
            if (Months.ContainsKey(firstday))
            {
                MonthDays = Months[firstday];
                foreach (var v in MonthDays)
                {
                    v.IsInactive = v.Date.Month != date.Month;
                }
                return;
            }
            var num = (lastday - firstday).TotalDays;
            var list = new List<OneDayLesson>();
            for (int i = 0; i < num; i++)
            {
                var day = firstday.AddDays((double)i).Date;
                if (DayLesson.ContainsKey(day))
                {
                    var oneday = DayLesson[day];
                    oneday.IsInactive = day.Month != date.Month;
                    list.Add(oneday);
                }
                else
                {
                    var oneday = new OneDayLesson()
                    {
                        Date = day,
                        IsSelected = day == (SelectedData == null ? date : SelectedData.Date),
                        IsInactive = day.Month != date.Month
                    };
                    // New days go into DayLesson so the strip and later grids reuse the same
                    // object.
                    DayLesson[day] = oneday;
                    list.Add(oneday);
                }
            }
            // The grid is shown before the network call; lessons are filled in once the range
            // request returns.
            MonthDays = list;
            var lessonResponse = await WebApiServer.LessonServer.Server.StudentLessons(firstday, lastday);
            if (lessonResponse != null && lessonResponse.code == 1 && lessonResponse.data != null && lessonResponse.data.records != null)
            {
                List<WebApiServer.Model.Lesson> lessons = lessonResponse.data.records;
                foreach (var v in list)
                {
                    // The selected day is skipped so it keeps the list GetStudentLessons built,
                    // with ready_go statuses and preview and homework attached. Every other day
                    // gets the lessons whose begin_time falls from its midnight up to the next;
                    // lessons without begin_time land on no day.
                    if (v != SelectedData)
                        v.Lessons = lessons.Where(p =>
                        {
                            if (p.begin_time.HasValue)
                            {
                                return p.begin_time.Value >= v.Date && p.begin_time.Value < v.Date.AddDays(1);
                            }
                            return false;
                        }).ToList();
                }
                // The grid is cached only after a successful fetch, so a month whose request
                // failed is rebuilt and refetched next time.
                Months[firstday] = list;
            }
        }

        #region 切换界面

        /// <summary>
        /// Each switch activates an injected screen and stops the minute timer; the next
        /// GetStudentLessons restarts it.
        /// </summary>
        public void SetDevices()
        {
            ShellViewModel.Shell.ActivateItem(DeviceSetting);
            MinuteTick?.Stop();
        }

        public void GoUserInfo()
        {
            ShellViewModel.Shell.ActivateItem(UserInfo);
            MinuteTick?.Stop();
        }

        public void GoFeedback()
        {
            ShellViewModel.Shell.ActivateItem(Feedback);
            MinuteTick?.Stop();
        }


        private bool _CanLessonHomeWork = true;
        /// <summary>
        /// Stylet guard for LessonHomeWork, following the Can-plus-method-name convention; it is
        /// false while the detail request runs, which disables the bound action.
        /// </summary>
        public bool CanLessonHomeWork
        {
            get => _CanLessonHomeWork;
            set
            {
                if (_CanLessonHomeWork == value)
                    return;
                _CanLessonHomeWork = value;
                OnPropertyChanged(nameof(CanLessonHomeWork));
            }
        }
        /// <summary>
        /// 查看作业
        /// </summary>
        /// <param name="lesson"></param>
        public async void LessonHomeWork(WebApiServer.Model.Lesson lesson)
        {
            // Needs the summary work that GetStudentLessons attached. It is replaced by the
            // fetched detail before the homework screen opens, and on failure the screen stays and
            // the error prompt is shown.
            if (lesson == null || lesson.HomeWork == null)
                return;
            CanLessonHomeWork = false;
            var res = await WebApiServer.LearnServer.Server.GetStudentWorkDetail(lesson.HomeWork.id, WebApiServer.LoginServer.Sessions.id);
            CanLessonHomeWork = true;
            if (res == null || res.code != 1)
            {
                ShellViewModel.Shell.ShowErrorMessageNeedRelogin(res == null ? LanguageConfiguration.GetStringResource("StrSysServerError") : res.msg);
            }
            else
            {
                lesson.HomeWork = res.data;
                HomeWork.Lesson = lesson;
                ShellViewModel.Shell.ActivateItem(HomeWork);
                MinuteTick?.Stop();
            }
        }

        /// <summary>
        /// 查看预习资料
        /// </summary>
        /// <param name="lesson"></param>
        public void LessonPreview(WebApiServer.Model.Lesson lesson)
        {
            // Lessons with no preview attached by GetStudentLessons are ignored.
            if (lesson.Preview == null)
                return;
            Preview.Lesson = lesson;
            ShellViewModel.Shell.ActivateItem(Preview);
            MinuteTick?.Stop();
        }

        #endregion
    }
}
