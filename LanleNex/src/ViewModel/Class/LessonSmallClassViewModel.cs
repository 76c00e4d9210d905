/*
 * Runs the in-lesson screen of a small class. It logs the local user into a video server, places
 * the teacher camera, a teacher screen share, the local camera and up to four other participants
 * into view slots, and reacts to room events from a shared socket. OnViewLoaded subscribes the
 * socket handlers and creates DeviceUsers; Init fetches room info and cup records; InitServer then
 * logs in, wires the server callbacks and connects the socket. Server join, leave and stream
 * callbacks funnel into PlayVideos and StreamReceived, which share DeviceUsers, the slot
 * properties and the small view or full window as video hosts. Socket messages drive the on-stage
 * seat, hand raising, cups, countdowns, questions and HTML pages, and Dispose logs out and
 * detaches from the socket.
 */
using LanleNex.Configuration.AppConfiguration;
using LanleNex.Configuration.Language;
using LanleNex.Controls;
using LanleNex.View.Class;
using CommonUtility;
using IMSocket;
using IMSocket.Model;
using IStreamCommunication;
using Stylet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using WebApiServer;
using WebApiServer.Model;

namespace LanleNex.ViewModel.Class
{
    /// <summary>
    /// Stylet's Screen lifecycle drives setup in OnViewLoaded and per-activation work in OnActivate
    /// and OnDeactivate. Logging out of the server, dropping the socket handlers and disposing the
    /// socket happen only in Dispose, not in OnClose.
    /// </summary>
    public class LessonSmallClassViewModel : Screen, IDisposable
    {
        #region 基础
        private IServer _server;
        /// <summary>
        /// The three mute properties read straight through to the server, so replacing the server
        /// raises change notices for them; bindings then re-read the new instance.
        /// </summary>
        public IServer Server
        {
            get => _server;
            set
            {
                if (Equals(_server, value))
                {
                    return;
                }
                _server = value;
                OnPropertyChanged("AudioMute");
                OnPropertyChanged("CameraMute");
                OnPropertyChanged("SpeakerMute");
                OnPropertyChanged(nameof(Server));
            }
        }

        private Lesson _lesson;
        public Lesson Lesson
        {
            get => _lesson;
            set
            {
                if (Equals(_lesson, value))
                {
                    return;
                }
                _lesson = value;
                OnPropertyChanged(nameof(Lesson));
            }
        }

        #region 设备，摄像头参与人
        private Dictionary<string, Participant> _deviceUsers;
        /// <summary>
        /// Participants keyed by video-server user Id, which socket messages also carry as PlayId.
        /// Entries are added on server join, and for the teacher in PlayVideos. A leave only clears
        /// IsOnLine, so a returning user gets back the same Participant with its SocketUser and
        /// CupCount. The map is created in OnViewLoaded before Init and set to null in Dispose.
        /// </summary>
        protected Dictionary<string, Participant> DeviceUsers
        {
            get => _deviceUsers;
            set
            {
                if (Equals(_deviceUsers, value))
                {
                    return;
                }
                _deviceUsers = value;
                OnPropertyChanged(nameof(CanNextStudent));
                OnPropertyChanged(nameof(DeviceUsers));
            }
        }

        private Participant _teacher;
        public Participant Teacher
        {
            get => _teacher;
            set
            {
                if (Equals(_teacher, value))
                {
                    return;
                }
                _teacher = value;
                OnPropertyChanged(nameof(TeacherHasTwoVideos));
                OnPropertyChanged(nameof(CanNextStudent));
                OnPropertyChanged(nameof(Teacher));
            }
        }

        private IUser _teacherContent;
        public IUser TeacherContent
        {
            get => _teacherContent;
            set
            {
                if (Equals(_teacherContent, value))
                {
                    return;
                }
                _teacherContent = value;
                OnPropertyChanged(nameof(TeacherHasTwoVideos));
                OnPropertyChanged(nameof(CanNextStudent));
                OnPropertyChanged(nameof(TeacherContent));
            }
        }

        /// <summary>
        /// True only when both the teacher camera and the screen-share user have a stream and
        /// neither is video-muted. For example, if the teacher mutes the camera while sharing, this
        /// turns false and StreamReceived falls back to a single teacher host. The value is
        /// computed, so code that changes its inputs raises the notice by hand.
        /// </summary>
        public bool TeacherHasTwoVideos => Teacher != null && Teacher.IMUser != null && Teacher.IMUser.HaveStream && !Teacher.IMUser.IsVideoMute && TeacherContent != null && TeacherContent.HaveStream && !TeacherContent.IsVideoMute;

        private bool reversalTeacherVideos;
        /// <summary>
        /// Swaps which of the teacher's two videos fills the main teacher host. False puts the
        /// screen share there and the camera in the secondary host; true reverses them. The swap
        /// only runs while both users have a stream.
        /// </summary>
        public bool ReversalTeacherVideos
        {
            get => reversalTeacherVideos;
            set
            {
                if (reversalTeacherVideos == value)
                {
                    return;
                }
                reversalTeacherVideos = value;
                OnPropertyChanged(nameof(ReversalTeacherVideos));
                if (Teacher != null && Teacher.IMUser != null && Teacher.IMUser.HaveStream && TeacherContent != null && TeacherContent.HaveStream)
                {
                    // Both hosts are emptied before either is refilled, because each video element
                    // is about to move to the other host and a WPF element can only sit under one
                    // parent at a time.
                    SetTeacherVideo(null);
                    SmallClassView.SetTeacherContentVideo(null);
                    SetTeacherVideo(value ? Teacher.IMUser.Video : TeacherContent.Video);
                    SmallClassView.SetTeacherContentVideo(value ? TeacherContent.Video : Teacher.IMUser.Video);
                }
            }
        }

        #region 教师画面切换
        /// <summary>
        /// Reconciles the slots with the server's current user list. It finds the teacher and the
        /// screen share, pins the on-stage participant into UserOne, rebinds each filled slot to
        /// the live IUser, drops slots whose user is gone, and fills or compacts empty slots from
        /// the remaining known users. Video requests go out through StartPlay only when something
        /// changed; StreamReceived later attaches the elements.
        /// </summary>
        private void PlayVideos()
        {
            // Server join events can arrive before login, view load or lesson setup completes.
            // Until all are set, the call does nothing, and InitServer calls this again once Me
            // exists.
            if (Server == null || Server.UserList == null || DeviceUsers == null || Lesson == null || SmallClassView == null)
            {
                // 提前加载，说明还没初始化完
                return;
            }
            Trace.WriteLine("重置视频画面");

            // 上台的人是我
            if (Me != null && Me.IMUser != null && Me.IMUser.Video != null)
            {
                // The local camera is placed directly on each call, in the on-stage host or at
                // view index 0, rather than through the StartPlay request built below.
                if (Me.IsOnStage)
                {
                    SetOnStageVideo(Me.IMUser.Video);
                }
                else
                {
                    SmallClassView.SetStudentVideo(Me.IMUser.Video, 0);
                }
            }

            bool changed = false;
            // The list is read many times below. Holding its monitor only excludes other code that
            // also locks on this same list object.
            lock (Server.UserList) // 按公告改老师或用户的画面，优先老师，公告是唯一或最先进入的人
            {
                IUser teacher = null;
                // 最先判断老师是否变化
                if (!string.IsNullOrWhiteSpace(Lesson.call_number))
                {
                    // The call_number user wins. teacher_call_number is tried only when
                    // call_number is blank or not present among the server users.
                    teacher = Server.FindUser(Lesson.call_number.Trim());
                }
                if (teacher == null && !string.IsNullOrWhiteSpace(Lesson.teacher_call_number))
                {
                    teacher = Server.FindUser(Lesson.teacher_call_number.Trim());
                }
                // Three teacher transitions follow: the teacher left, a teacher appeared, or the
                // teacher is now a different IUser object. The last check compares references, so
                // a reconnect that yields a new IUser with the same Id also takes that branch and
                // rebinds the existing Participant.
                if (teacher == null && Teacher != null) // 老师下线
                {
                    SetTeacherVideo(null);
                    SmallClassView.SetTeacherContentVideo(null);

                    Teacher = null;
                    TeacherContent = null;
                    changed = true;
                    Trace.WriteLine("教师画面变化1");
                }
                else if (teacher != null && Teacher == null)
                {
                    // Reusing the DeviceUsers entry keeps any socket data already attached to it.
                    // Otherwise a Participant is built with the lesson's teacher name, so the
                    // teacher has a display name before any socket message arrives.
                    if (DeviceUsers.ContainsKey(teacher.Id))
                    {
                        Teacher = DeviceUsers[teacher.Id];
                    }
                    else
                    {
                        Teacher = new Participant() { IMUser = teacher, SocketUser = new InitResponse() { UserName = Lesson.teacher_name } };
                        DeviceUsers[teacher.Id] = Teacher;
                    }

                    Teacher.IMUser.HighQualityVideo = true;
                    changed = true;
                    Trace.WriteLine("教师画面变化2");
                }
                else if (teacher != null && Teacher != null && teacher != Teacher.IMUser) // 特殊情况 不变
                {
                    SetTeacherVideo(null);
                    SmallClassView.SetTeacherContentVideo(null);
                    if (DeviceUsers.ContainsKey(teacher.Id))
                    {
                        Teacher = DeviceUsers[teacher.Id];
                        Teacher.IMUser = teacher;
                    }
                    else
                    {
                        Teacher = new Participant() { IMUser = teacher, SocketUser = new InitResponse() { UserName = Lesson.teacher_name } };
                        DeviceUsers[teacher.Id] = Teacher;
                    }
                    Teacher.IMUser.HighQualityVideo = true;
                    // The screen share is dropped here and found again just below from the user
                    // list. That lookup also empties the secondary host whenever the result
                    // differs.
                    TeacherContent = null; // 特殊情况
                    changed = true;
                    Trace.WriteLine("教师画面变化3");
                }

                // The screen share is the first user whose Name is exactly "Screen". When it
                // differs from the current one, the secondary host is emptied before the swap so
                // the old element is not left on show.
                var screen = Server.UserList.FirstOrDefault(p => p != null && "Screen".Equals(p.Name)); // 老师外接屏幕
                if (TeacherContent != screen)
                {
                    SmallClassView.SetTeacherContentVideo(null);
                    TeacherContent = screen;
                    changed = true;
                }

                // 最后先判断是否有上台的学生
                if (OnStageUser != null && Me != OnStageUser && UserOne != OnStageUser && UserTwo != OnStageUser && UserThree != OnStageUser && UserFour != OnStageUser)
                {
                    // An on-stage participant that holds no slot takes UserOne. Whoever was there
                    // loses the slot and may come back through the fill step below if still
                    // present.
                    UserOne = OnStageUser;
                    changed = true;
                    Trace.WriteLine("上台画面变化");
                }

                // 开始播放视频
                List<IUser> users = Server.UserList.ToList();
                // users is a private copy of the server list and serves as the pool of unassigned
                // people. Taking out the teacher and the screen share keeps them out of the
                // participant slots.
                if (teacher != null)
                {
                    users.Remove(teacher);
                }
                if (TeacherContent != null)
                {
                    users.Remove(TeacherContent);
                }

                // Each slot is re-matched against the pool by socket PlayId once socket data has
                // arrived, otherwise by its previous IMUser Id, so the slot holds the server's
                // current IUser object. A slot whose user is no longer in the pool is emptied. A
                // matched user leaves the pool, so no one fills two slots.
                if (UserOne != null)
                {
                    if (UserOne.SocketUser != null || UserOne.IMUser != null)
                    {
                        UserOne.IMUser = users.FirstOrDefault(p => (UserOne.SocketUser == null ? UserOne.IMUser.Id : UserOne.SocketUser.PlayId).Equals(p.Id));
                    }

                    if (UserOne.IMUser == null)
                    {
                        UserOne = null;
                    }
                    else
                    {
                        users.Remove(UserOne.IMUser);
                        // A muted user keeps no video element. Once unmuted, the null Video marks
                        // a change, so StartPlay requests the stream again and StreamReceived
                        // rebuilds the element.
                        if (UserOne.IMUser.IsVideoMute && UserOne.IMUser.Video != null)
                        {
                            UserOne.IMUser.Video = null;
                        }
                        else if (!UserOne.IMUser.IsVideoMute && UserOne.IMUser.Video == null)
                        {
                            changed = true;
                        }
                    }
                }

                // UserTwo through UserFour repeat the UserOne rebinding in order. Each matches
                // against a pool that has already lost the users of earlier slots.
                if (UserTwo != null)
                {
                    if (UserTwo.SocketUser != null || UserTwo.IMUser != null)
                    {
                        UserTwo.IMUser = users.FirstOrDefault(p => (UserTwo.SocketUser == null ? UserTwo.IMUser.Id : UserTwo.SocketUser.PlayId).Equals(p.Id));
                    }

                    if (UserTwo.IMUser == null)
                    {
                        UserTwo = null;
                    }
                    else
                    {
                        users.Remove(UserTwo.IMUser);
                        if (UserTwo.IMUser.IsVideoMute && UserTwo.IMUser.Video != null)
                        {
                            UserTwo.IMUser.Video = null;
                        }
                        else if (!UserTwo.IMUser.IsVideoMute && UserTwo.IMUser.Video == null)
                        {
                            changed = true;
                        }
                    }
                }

                if (UserThree != null)
                {
                    if (UserThree.SocketUser != null || UserThree.IMUser != null)
                    {
                        UserThree.IMUser = users.FirstOrDefault(p => (UserThree.SocketUser == null ? UserThree.IMUser.Id : UserThree.SocketUser.PlayId).Equals(p.Id));
                    }
                    if (UserThree.IMUser == null)
                    {
                        UserThree = null;
                    }
                    else
                    {
                        users.Remove(UserThree.IMUser);
                        if (UserThree.IMUser.IsVideoMute && UserThree.IMUser.Video != null)
                        {
                            UserThree.IMUser.Video = null;
                        }
                        else if (!UserThree.IMUser.IsVideoMute && UserThree.IMUser.Video == null)
                        {
                            changed = true;
                        }
                    }
                }

                if (UserFour != null)
                {
                    if (UserFour.SocketUser != null || UserFour.IMUser != null)
                    {
                        UserFour.IMUser = users.FirstOrDefault(p => (UserFour.SocketUser == null ? UserFour.IMUser.Id : UserFour.SocketUser.PlayId).Equals(p.Id));
                    }

                    if (UserFour.IMUser == null)
                    {
                        UserFour = null;
                    }
                    else
                    {
                        users.Remove(UserFour.IMUser);
                        if (UserFour.IMUser.IsVideoMute && UserFour.IMUser.Video != null)
                        {
                            UserFour.IMUser.Video = null;
                        }
                        else if (!UserFour.IMUser.IsVideoMute && UserFour.IMUser.Video == null)
                        {
                            changed = true;
                        }
                    }
                }

                // Runs backwards so that removals do not skip entries. Users with no Id or no
                // DeviceUsers entry are dropped, which also ensures the DeviceUsers lookups in the
                // fill step below succeed.
                for (int i = users.Count - 1; i >= 0; i--)
                {
                    if (users[i] == null || string.IsNullOrEmpty(users[i].Id) || !DeviceUsers.ContainsKey(users[i].Id))
                    {
                        users.Remove(users[i]); // 不在线的人过滤掉
                    }
                }

                // In the fill step, an empty slot takes the next pool user and marks a change.
                // With the pool empty, the next slot's participant moves up instead, and its
                // element is moved between view indices directly, without a new StartPlay. The
                // shift goes one step per slot per call. Example: with UserOne and UserTwo empty,
                // UserThree C and UserFour D, this call ends with UserTwo C, UserThree D and
                // UserOne still empty.
                if (UserOne == null)
                {
                    if (users.Count > 0)
                    {
                        var newOne = users[0];
                        UserOne = DeviceUsers[newOne.Id];
                        UserOne.IMUser = newOne;
                        changed = true;

                        users.RemoveAt(0);
                    }
                    else
                    {
                        if (UserTwo != null)
                        {
                            UserOne = UserTwo;
                            // Index 2 is cleared before the element is placed at index 1, so the
                            // element is detached from its old host before being attached to the
                            // new one.
                            SmallClassView.SetStudentVideo(null, 2);
                            SmallClassView.SetStudentVideo(UserOne.IMUser.Video, 1);
                            UserTwo = null;
                        }
                    }
                }
                if (UserTwo == null)
                {
                    if (users.Count > 0)
                    {
                        var newTwo = users[0];
                        UserTwo = DeviceUsers[newTwo.Id];
                        UserTwo.IMUser = newTwo;
                        changed = true;

                        users.RemoveAt(0);
                    }
                    else
                    {
                        if (UserThree != null)
                        {
                            UserTwo = UserThree;
                            SmallClassView.SetStudentVideo(null, 3);
                            SmallClassView.SetStudentVideo(UserTwo.IMUser.Video, 2);
                            UserThree = null;
                        }
                    }
                }
                if (UserThree == null)
                {
                    if (users.Count > 0)
                    {
                        var newThree = users[0];
                        UserThree = DeviceUsers[newThree.Id];
                        UserThree.IMUser = newThree;
                        changed = true;

                        users.RemoveAt(0);
                    }
                    else
                    {
                        if (UserFour != null)
                        {
                            UserThree = UserFour;
                            SmallClassView.SetStudentVideo(null, 4);
                            SmallClassView.SetStudentVideo(UserThree.IMUser.Video, 3);
                            UserFour = null;
                        }
                    }
                }
                if (UserFour == null)
                {
                    if (users.Count > 0)
                    {
                        var newFour = users[0];
                        UserFour = DeviceUsers[newFour.Id];
                        UserFour.IMUser = newFour;
                        changed = true;

                        users.RemoveAt(0);
                    }
                }
            }

            if (changed)
            {
                // Only the screen share, the teacher camera and the users of slots one to four, in
                // that order, are passed to StartPlay. Nothing is sent when all of them are empty.
                var mustPlay = new List<IUser>();
                if (TeacherContent != null)
                {
                    mustPlay.Add(TeacherContent);
                }
                if (Teacher != null && Teacher.IMUser != null)
                {
                    mustPlay.Add(Teacher.IMUser);
                }
                if (UserOne != null && UserOne.IMUser != null)
                {
                    mustPlay.Add(UserOne.IMUser);
                }
                if (UserTwo != null && UserTwo.IMUser != null)
                {
                    mustPlay.Add(UserTwo.IMUser);
                }
                if (UserThree != null && UserThree.IMUser != null)
                {
                    mustPlay.Add(UserThree.IMUser);
                }
                if (UserFour != null && UserFour.IMUser != null)
                {
                    mustPlay.Add(UserFour.IMUser);
                }
                Trace.WriteLine($"重置视频画面-用户数量：{mustPlay.Count}");
                if (mustPlay.Count <= 0)
                {
                    return;
                }

                Server.StartPlay(false, mustPlay.ToArray()); // 视频加载前调用下  先处理操作似乎还可以
            }
        }

        /// <summary>
        /// Runs when the server reports streams. For the teacher, the screen share and each filled
        /// slot, it asks the server for the user's stream, wraps it in a video element, places that
        /// element and starts playback. A user without a stream keeps whatever element it had. The
        /// teacher part also brings the main window forward.
        /// </summary>
        private void StreamReceived()
        {
            if (Teacher != null || TeacherContent != null) // 监听流，如果老师有媒体流，显示
            {
                ShellViewModel.Shell.TryActiveWindowView();
                if (Teacher != null && Teacher.IMUser != null)
                {
                    var stream = Server.GetStream(Teacher.IMUser);
                    if (stream != null)
                    {
                        Teacher.IMUser.Video = Server.GetVideoControl(stream);
                        Server.StartPlayStream(stream);
                    }
                }
                if (TeacherContent != null)
                {
                    var stream = Server.GetStream(TeacherContent);
                    if (stream != null)
                    {
                        TeacherContent.Video = Server.GetVideoControl(stream);
                        Server.StartPlayStream(stream);
                    }
                }

                // 重置下显示情况
                OnPropertyChanged(nameof(TeacherHasTwoVideos));
                // With two teacher videos, the reversal flag decides which host gets which,
                // matching the ReversalTeacherVideos setter.
                if (TeacherHasTwoVideos)
                {
                    Trace.WriteLine("教师有两个视频流");
                    // 特殊情况
                    SetTeacherVideo(ReversalTeacherVideos ? Teacher.IMUser.Video : TeacherContent.Video);

                    // 演示画面用两次创建还是会导致闪动
                    SmallClassView.SetTeacherContentVideo(ReversalTeacherVideos ? TeacherContent.Video : Teacher.IMUser.Video);
                }
                else
                {
                    Trace.WriteLine("教师有一个视频流");
                    SmallClassView.SetTeacherContentVideo(null);
                    // With a single host, the choice goes to the screen share when it has an
                    // unmuted stream, otherwise to the teacher camera unless it is missing or
                    // muted, otherwise to nothing. For example, a muted teacher camera and no
                    // screen share leave the main teacher host empty.
                    SetTeacherVideo(TeacherContent != null && TeacherContent.HaveStream && !TeacherContent.IsVideoMute ? TeacherContent.Video : Teacher == null || Teacher.IMUser == null || Teacher.IMUser.IsVideoMute ? null : Teacher.IMUser.Video);
                }
            }

            // A slot participant that is on stage gets its element in the on-stage host rather
            // than at its grid index, so each element has only one host.
            if (UserOne != null)
            {
                var stream = Server.GetStream(UserOne.IMUser);
                if (stream != null)
                {
                    UserOne.IMUser.Video = Server.GetVideoControl(stream);
                    if (UserOne.IsOnStage)
                    {
                        SetOnStageVideo(UserOne.IMUser.Video);
                    }
                    else
                    {
                        SmallClassView.SetStudentVideo(UserOne.IMUser.Video, 1);
                    }
                    Server.StartPlayStream(stream);
                }
            }
            if (UserTwo != null)
            {
                var stream = Server.GetStream(UserTwo.IMUser);
                if (stream != null)
                {
                    UserTwo.IMUser.Video = Server.GetVideoControl(stream);
                    if (UserTwo.IsOnStage)
                    {
                        SetOnStageVideo(UserTwo.IMUser.Video);
                    }
                    else
                    {
                        SmallClassView.SetStudentVideo(UserTwo.IMUser.Video, 2);
                    }
                    Server.StartPlayStream(stream);
                }
            }
            if (UserThree != null)
            {
                var stream = Server.GetStream(UserThree.IMUser);
                if (stream != null)
                {
                    UserThree.IMUser.Video = Server.GetVideoControl(stream);
                    if (UserThree.IsOnStage)
                    {
                        SetOnStageVideo(UserThree.IMUser.Video);
                    }
                    else
                    {
                        SmallClassView.SetStudentVideo(UserThree.IMUser.Video, 3);
                    }
                    Server.StartPlayStream(stream);
                }
            }
            if (UserFour != null)
            {
                var stream = Server.GetStream(UserFour.IMUser);
                if (stream != null)
                {
                    UserFour.IMUser.Video = Server.GetVideoControl(stream);
                    if (UserFour.IsOnStage)
                    {
                        SetOnStageVideo(UserFour.IMUser.Video);
                    }
                    else
                    {
                        SmallClassView.SetStudentVideo(UserFour.IMUser.Video, 4);
                    }
                    Server.StartPlayStream(stream);
                }
            }
        }

        /// <summary>
        /// Guard for NextStudent under Stylet's Can-prefix convention. It counts online DeviceUsers
        /// other than the teacher camera and the screen share, and is true only when there are more
        /// than the four slots: five such users enable it, four do not.
        /// </summary>
        public bool CanNextStudent => DeviceUsers != null && DeviceUsers.Count(p => p.Value.IsOnLine && (Teacher == null || Teacher.IMUser == null || !Teacher.IMUser.Id.Equals(p.Key)) && (TeacherContent == null || !TeacherContent.Id.Equals(p.Key))) > 4;

        /// <summary>
        /// Rotates the visible participants by one. Slot contents move up, except that an on-stage
        /// UserOne stays put, and a new UserFour is taken from the server list. Candidates come
        /// after the highest list index among the current slots; when none remain, the search wraps
        /// to the start and skips users already in slots. PlayVideos then rebinds the slots and
        /// requests video.
        /// </summary>
        public void NextStudent()
        {
            var users = Server.UserList.ToList();
            if (Teacher != null && Teacher.IMUser != null && users.Contains(Teacher.IMUser))
            {
                users.Remove(Teacher.IMUser);
            }
            if (TeacherContent != null && users.Contains(TeacherContent))
            {
                users.Remove(TeacherContent);
            }
            // Indices are positions in the server list after removing the teacher and the screen
            // share. Example with pool A,B,C,D,E,F and slots A to D: the largest index is 3, so E
            // becomes UserFour. With slots C to F, the largest is 5, nothing follows it, and the
            // wrap finds A.
            int index1 = users.IndexOf(UserOne.IMUser);
            int index2 = users.IndexOf(UserTwo.IMUser);
            int index3 = users.IndexOf(UserThree.IMUser);
            int index4 = users.IndexOf(UserFour.IMUser);
            int maxIndex = Math.Max(Math.Max(index1, index2), Math.Max(index3, index4));
            if (!UserOne.IsOnStage)
            {
                UserOne = UserTwo;
                SmallClassView.SetStudentVideo(null, 2);
                if (UserOne != null && UserOne.IMUser != null && UserOne.IMUser.Video != null)
                {
                    SmallClassView.SetStudentVideo(UserOne.IMUser.Video, 1);
                }
            }
            UserTwo = UserThree;
            SmallClassView.SetStudentVideo(null, 3);
            if (UserTwo != null && UserTwo.IMUser != null && UserTwo.IMUser.Video != null)
            {
                SmallClassView.SetStudentVideo(UserTwo.IMUser.Video, 2);
            }
            UserThree = UserFour;
            SmallClassView.SetStudentVideo(null, 4);
            if (UserThree != null && UserThree.IMUser != null && UserThree.IMUser.Video != null)
            {
                SmallClassView.SetStudentVideo(UserThree.IMUser.Video, 3);
            }

            UserFour = null;
            if (users.Count > maxIndex + 1) // 还有多出来的人
            {
                for (int i = maxIndex + 1; i < users.Count; i++)
                {
                    if (DeviceUsers.ContainsKey(users[i].Id))
                    {
                        UserFour = DeviceUsers[users[i].Id];
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < users.Count; i++)
                {
                    if (i != index1 && i != index2 && i != index3 && i != index4 && DeviceUsers.ContainsKey(users[i].Id))
                    {
                        UserFour = DeviceUsers[users[i].Id];
                        break;
                    }
                }
            }
            // The new UserFour's element is dropped, so PlayVideos sees an unmuted user with no
            // video, marks a change and requests its stream.
            if (UserFour != null && UserFour.IMUser != null && UserFour.IMUser.Video != null)
            {
                UserFour.IMUser.Video = null;
            }

            PlayVideos();
        }

        #endregion
        /// <summary>
        /// 我是老师，播放的方式
        /// </summary>
        /// <param name="users"></param>
        private void ServerUserEnter(IEnumerable<IUser> users)
        {
            // An existing Participant keeps its socket data and cup count but takes the new IUser
            // object. A user seen for the first time gets a bare Participant, which socket
            // messages fill in later.
            foreach (var u in users)
            {
                if (DeviceUsers.ContainsKey(u.Id))
                {
                    DeviceUsers[u.Id].IMUser = u;
                }
                else
                {
                    DeviceUsers[u.Id] = new Participant() { IMUser = u };
                }
                DeviceUsers[u.Id].IsOnLine = true;
            }

            // The online count behind CanNextStudent changed, so the guard is re-evaluated before
            // the slots are rebuilt.
            OnPropertyChanged(nameof(CanNextStudent));

            PlayVideos();
        }

        private void ServerUserLeave(IEnumerable<IUser> users)
        {
            // Leaving users keep their DeviceUsers entries and are only marked offline. PlayVideos
            // later empties their slots because they are gone from the server list.
            foreach (var u in users)
            {
                if (DeviceUsers.ContainsKey(u.Id))
                {
                    DeviceUsers[u.Id].IsOnLine = false;
                }
            }
            // The on-stage seat is released before the slots are rebuilt, so its element moves
            // back to the grid and the IsOnStage flag is cleared.
            if (OnStageUser != null && OnStageUser.IMUser != null && users.Contains(OnStageUser.IMUser))
            {
                DownStage();
            }
            OnPropertyChanged(nameof(CanNextStudent));

            PlayVideos();
        }

        #region 成员

        private Participant _onStageUser;
        /// <summary>
        /// Keeps IsOnStage true only on the Participant held here: the old holder's flag is cleared
        /// before the new one is set. An open full window is told about the change as well.
        /// </summary>
        public Participant OnStageUser
        {
            get => _onStageUser;
            set
            {
                if (Equals(_onStageUser, value))
                {
                    return;
                }
                if (_onStageUser != null) { _onStageUser.IsOnStage = false; }
                _onStageUser = value;
                OnPropertyChanged(nameof(OnStageUser));
                if (value != null) { value.IsOnStage = true; }
                if (FullWindow != null) { FullWindow.OnStageUser = value; }
            }
        }

        private Participant _me;
        public Participant Me
        {
            get => _me;
            set
            {
                if (Equals(_me, value))
                {
                    return;
                }
                _me = value;
                OnPropertyChanged(nameof(Me));
            }
        }

        private Participant _userOne;
        public Participant UserOne
        {
            get => _userOne;
            set
            {
                if (Equals(_userOne, value))
                {
                    return;
                }
                _userOne = value;
                OnPropertyChanged(nameof(UserOne));
            }
        }

        private Participant _userTwo;
        public Participant UserTwo
        {
            get => _userTwo;
            set
            {
                if (Equals(_userTwo, value))
                {
                    return;
                }
                _userTwo = value;
                OnPropertyChanged(nameof(UserTwo));
            }
        }

        private Participant _userThree;
        public Participant UserThree
        {
            get => _userThree;
            set
            {
                if (Equals(_userThree, value))
                {
                    return;
                }
                _userThree = value;
                OnPropertyChanged(nameof(UserThree));
            }
        }

        private Participant _userFour;
        public Participant UserFour
        {
            get => _userFour;
            set
            {
                if (Equals(_userFour, value))
                {
                    return;
                }
                _userFour = value;
                OnPropertyChanged(nameof(UserFour));
            }
        }
        #endregion

        #region 教师大屏展示处理
        private FullPantallaCamera _fullWindow;
        /// <summary>
        /// Set only while the full-screen window is open. While it is non-null, SetOnStageVideo and
        /// SetTeacherVideo route elements there instead of to the small view.
        /// </summary>
        private FullPantallaCamera FullWindow
        {
            get => _fullWindow;
            set
            {
                if (Equals(_fullWindow, value))
                {
                    return;
                }
                _fullWindow = value;
                OnPropertyChanged(nameof(CanFullPantallaTeacherCamera));
                OnPropertyChanged(nameof(FullWindow));
            }
        }

        /// <summary>
        /// Stylet guard for FullPantallaTeacherCamera, allowing only one full window at a time.
        /// </summary>
        public bool CanFullPantallaTeacherCamera => FullWindow == null;

        /// <summary>
        /// Opens the full window and moves the teacher and on-stage elements into it, emptying the
        /// small view's hosts first so each element has one host. The teacher choice mirrors
        /// StreamReceived, but tests for an existing element rather than for a stream.
        /// </summary>
        public void FullPantallaTeacherCamera()
        {
            FullWindow = new FullPantallaCamera(Lesson.name) { OnStageUser = OnStageUser, Owner = ShellViewModel.Shell.View as Window };
            FullWindow.Closed += FullWindow_Closed;
            FullWindow.Show();

            // 屏幕应该只有一个VideoControl对象
            SmallClassView.SetTeacherVideo(null);
            if (Teacher != null && Teacher.IMUser != null)
            {
                if (TeacherHasTwoVideos)
                {
                    FullWindow.SetTeacherVideo(ReversalTeacherVideos ? Teacher.IMUser.Video : TeacherContent.Video);
                }
                else
                {
                    FullWindow.SetTeacherVideo(TeacherContent != null && TeacherContent.Video != null ? TeacherContent.Video : Teacher.IMUser.Video);
                }
            }
            if (OnStageUser != null)
            {
                SmallClassView.SetOnStageVideo(null);
                FullWindow.SetOnStageVideo(OnStageUser.IMUser.Video);
            }
            OnPropertyChanged(nameof(CanFullPantallaTeacherCamera));
        }

        /// <summary>
        /// Reverses FullPantallaTeacherCamera whenever the window closes. The window's hosts are
        /// emptied first, then the same elements go back into the small view. Clearing FullWindow
        /// re-enables the open command and routes later placements to the small view.
        /// </summary>
        private void FullWindow_Closed(object sender, EventArgs e)
        {
            // 释放
            FullWindow.SetOnStageVideo(null);
            FullWindow.SetTeacherVideo(null);

            if (Teacher != null && Teacher.IMUser != null)
            {
                if (TeacherHasTwoVideos)
                {
                    SmallClassView.SetTeacherVideo(ReversalTeacherVideos ? Teacher.IMUser.Video : TeacherContent.Video);
                }
                else
                {
                    SmallClassView.SetTeacherVideo(TeacherContent != null && TeacherContent.Video != null ? TeacherContent.Video : Teacher.IMUser.Video);
                }
            }

            if (OnStageUser != null)
            {
                SmallClassView.SetOnStageVideo(OnStageUser.IMUser.Video);
            }
            FullWindow = null;
            OnPropertyChanged(nameof(CanFullPantallaTeacherCamera));
        }

        /// <summary>
        /// 强制关闭
        /// </summary>
        private void CloseFullWindow()
        {
            // Closing goes through the UI dispatcher so that socket and timer handlers can call
            // this from any thread; the Closed handler then moves the videos back. Nothing happens
            // when no window is open or it is already hidden.
            if (FullWindow != null && FullWindow.IsVisible)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    FullWindow.Close();
                }));
            }
        }
        #endregion
        #endregion

        #region 操作区

        #region 举手
        private bool _canHandUp = false;
        /// <summary>
        /// When the server withdraws permission while the hand is raised, the hand is lowered
        /// first. HandUp then sends the lowering request, because it reads IsHandUp to decide what
        /// to send.
        /// </summary>
        public bool CanHandUp
        {
            get => _canHandUp;
            set
            {
                if (_canHandUp == value)
                {
                    return;
                }
                _canHandUp = value;
                OnPropertyChanged(nameof(CanHandUp));

                if (!value && IsHandUp)
                {
                    IsHandUp = false;
                    HandUp();
                }
            }
        }

        private bool _ishandUp = false;
        public bool IsHandUp
        {
            get => _ishandUp;
            set
            {
                if (_ishandUp == value)
                {
                    return;
                }
                _ishandUp = value;
                OnPropertyChanged(nameof(IsHandUp));
            }
        }

        /// <summary>
        /// Sends the current IsHandUp state, so callers must set IsHandUp before calling. The
        /// socket request carries one instruct value for raised and another for lowered. The web
        /// API then either inserts a raise-hand record or marks it offline. A null response or a
        /// code other than 1 shows an error, and the local state is not rolled back.
        /// </summary>
        public async void HandUp()
        {
            if (Server != null && Server.MySelf != null && Lesson != null && LoginServer.Sessions != null) // 先保证不死掉吧
            {
                var socket = LanleNexSocket.Socket;

                HandUpRequest request = new HandUpRequest();
                request.playerid = Server.MySelf.Id;
                request.roomid = Lesson.id;
                request.instruct = IsHandUp ? 10001 : 10002;
                socket.HandUp(request);

                WebApiServer.Model.BaseResponse response;
                if (IsHandUp)
                {
                    response = await WebApiServer.LearnServer.Server.InsertRaiseHandRecord(new RaiseHandRecordInsterRequest()
                    {
                        lessonId = Lesson.id,
                        userId = LoginServer.Sessions.id,
                        userName = LoginServer.Sessions.nickname
                    });
                }
                else
                {
                    response = await WebApiServer.LearnServer.Server.OfflineRaiseHandRecord(Lesson.id, LoginServer.Sessions.id.ToString());
                }
                if (response == null || response.code != 1)
                {
                    await ShellViewModel.Shell.ShowErrorMessage(response == null ? LanguageConfiguration.GetStringResource("StrSysServerError") : response.msg);
                }
            }
        }
        #endregion

        #region 反馈
        /// <summary>
        /// Forwards the given feedback type to the room over the socket. Before login, or before
        /// the lesson is set, nothing is sent.
        /// </summary>
        public void FeedBack(int param)
        {
            if (Server != null && Server.MySelf != null && Lesson != null)
            {
                var socket = LanleNexSocket.Socket;

                FeedBackRequest request = new FeedBackRequest();
                request.playerid = Server.MySelf.Id;
                request.roomid = Lesson.id;
                request.feedbacktype = param;
                socket.FeedBack(request);
            }
        }
        #endregion

        #region 各种开关
        /// <summary>
        /// The getter reads the server directly; the setter mutes locally and then tells the room
        /// over the socket. Server_PropertyChanged raises the same notice, so changes made on the
        /// server side also reach bindings.
        /// </summary>
        public bool AudioMute
        {
            get { return Server.IsMicrophoneMute; }
            set
            {
                if (AudioMute == value)
                {
                    return;
                }

                Server.MuteMicrophone(value);
                var socket = LanleNexSocket.Socket;

                AudioMuteRequest request = new AudioMuteRequest();
                request.IsMute = value;
                request.playerid = Server.MySelf.Id;
                request.roomid = Lesson.id;
                socket.MuteAudio(request);

                OnPropertyChanged(nameof(AudioMute));
            }
        }

        /// <summary>
        /// Muting drops the local video element. Unmuting builds a new element from the server and
        /// places it in the on-stage host or at view index 0, matching PlayVideos.
        /// </summary>
        public bool CameraMute
        {
            get { return Server.IsMyCameraMute; }
            set
            {
                if (CameraMute == value)
                {
                    return;
                }

                Server.MuteMyVideo(value);

                if (Me != null && Me.IMUser != null)
                {
                    if (value && Me.IMUser.Video != null)
                    {
                        // 释放
                        Me.IMUser.Video = null;
                    }
                    else if (!value && Me.IMUser.Video == null)
                    {
                        Me.IMUser.Video = Server.GetMyVideoControl();
                        if (Me.IsOnStage)
                        {
                            SetOnStageVideo(Me.IMUser.Video);
                        }
                        else
                        {
                            SmallClassView.SetStudentVideo(Me.IMUser.Video, 0);
                        }
                    }
                }

                OnPropertyChanged(nameof(CameraMute));
            }
        }

        public bool SpeakerMute
        {
            get { return Server.IsSpeakerMute; }
            set
            {
                if (SpeakerMute == value)
                {
                    return;
                }

                Server.MuteSpeaker(value);

                OnPropertyChanged(nameof(SpeakerMute));
            }
        }
        #endregion
        #endregion

        #region 抢答
        /// <summary>
        /// Joins the room socket with the video-server Id as player id, so it must run after login
        /// has set MySelf; InitServer calls it last. Failures are logged, and the lesson continues
        /// without socket events.
        /// </summary>
        private void ConnectSocket()
        {
            try
            {
                var socket = LanleNexSocket.Socket;

                InitRequest init = new InitRequest();
                init.playerid = Server.MySelf.Id;
                init.roomid = Lesson.id;
                init.userid = LoginServer.Sessions.id.ToString();
                init.username = LoginServer.Sessions.nickname;
                init.usertype = 0; // 学生
                init.playerdevice = 5;
                socket.ConnectAsync(init);
            }
            catch (Exception ex)
            {
                LogUtility.Error("LessonSmallClassViewModel.ConnectSocket Error", ex);
            }
        }

        /// <summary>
        /// True subscribes and false unsubscribes the same set of handlers on the shared socket.
        /// The two lists must stay matched so that Dispose removes every handler added in
        /// OnViewLoaded.
        /// </summary>
        private void InitScoketEvent(bool submit = true)
        {
            if (submit)
            {
                LanleNexSocket.Socket.PlaysEvent += PlaysAction;
                LanleNexSocket.Socket.JoinEvent += JoinAction;
                LanleNexSocket.Socket.LeaveEvent += LeaveAction;
                LanleNexSocket.Socket.CUPEvent += CupAction;
                LanleNexSocket.Socket.CountDownEvent += CountDownAction;
                LanleNexSocket.Socket.HandUpEvent += HandUpAction;
                LanleNexSocket.Socket.PlatFormEvent += PlatFormAction;
                LanleNexSocket.Socket.QuestionEvent += QuestionAction;
                LanleNexSocket.Socket.HtmlEvent += HtmlAction;
            }
            else
            {
                LanleNexSocket.Socket.PlaysEvent -= PlaysAction;
                LanleNexSocket.Socket.JoinEvent -= JoinAction;
                LanleNexSocket.Socket.LeaveEvent -= LeaveAction;
                LanleNexSocket.Socket.CUPEvent -= CupAction;
                LanleNexSocket.Socket.CountDownEvent -= CountDownAction;
                LanleNexSocket.Socket.HandUpEvent -= HandUpAction;
                LanleNexSocket.Socket.PlatFormEvent -= PlatFormAction;
                LanleNexSocket.Socket.QuestionEvent -= QuestionAction;
                LanleNexSocket.Socket.HtmlEvent -= HtmlAction;
            }
        }

        /// <summary>
        /// Handles the socket's player list. Each entry is matched by PlayId to the local user or
        /// to a known DeviceUsers entry, which then gets its socket data, cup count and
        /// socket-online flag; unknown PlayIds are skipped. Afterwards the room state fetched in
        /// Init is replayed, so a question, on-stage seat or HTML page that was already running is
        /// shown.
        /// </summary>
        private async void PlaysAction(List<InitResponse> data)
        {
            foreach (var item in data)
            {
                // 这段代码存在并发情况 student.SocketUser属性突然被删除了
                if (string.IsNullOrEmpty(item.PlayId))
                {
                    continue;
                }
                Participant student;
                if (Me != null && Me.IMUser != null && item.PlayId.Equals(Me.IMUser.Id))
                {
                    Me.SocketUser = item;
                    if (Cups != null)
                    {
                        var cup = Cups.FirstOrDefault(p => Me.IMUser.Id.Equals(p.userId.ToString()));
                        if (cup != null)
                        {
                            Me.CupCount = cup.cupCount;
                        }
                    }
                }
                else
                {
                    if (!DeviceUsers.ContainsKey(item.PlayId))
                    {
                        continue;
                    }
                }

                // Entries that are neither the local user nor in DeviceUsers were skipped above,
                // so this lookup finds an entry.
                student = Me.IMUser.Id.Equals(item.PlayId) ? Me : DeviceUsers[item.PlayId];

                // For the local user the cup count can be set twice: first by video Id above, then
                // by socket UserId here. The second wins when both match.
                if (Cups != null)
                {
                    var cup = Cups.FirstOrDefault(p => p.userId.ToString().Equals(item.UserId));
                    if (cup != null)
                    {
                        student.CupCount = cup.cupCount;
                    }
                }

                student.SocketUser = item;
                student.IsSocketOnLine = true;
            }

            // 最后再调整抢答情况，更细节的信息建议zego服务器
            if (RoomInfo != null)
            {
                // Only statuses 1, 3 and 5 lead to any action; any other value leaves the room as
                // the socket entries set it.
                switch (RoomInfo.status)
                {
                    case 1: // 发布问题
                        if (RoomInfo.startQuestionRecord != null && RoomInfo.startQuestionRecord.question != null && !RoomInfo.startQuestionRecord.question.hasAnswer && RoomInfo.startQuestionRecord.question.optionList != null)
                        {
                            // 还没回答或还未超时
                            if (RoomInfo.startQuestionRecord.question.limitTime <= 0 || (RoomInfo.startQuestionRecord.createTime.HasValue && DateTime.Now < RoomInfo.startQuestionRecord.createTime.Value.AddSeconds(RoomInfo.startQuestionRecord.question.limitTime)))
                            {
                                // Rebuilds the message a live question would send, where time is
                                // the seconds left. With a 60-second limit created 20 seconds ago,
                                // time is 40. When limitTime is 0 or createTime is missing, time
                                // is -100, which QuestionAction and AfterAnswer treat as having no
                                // countdown. The open check above lets any question with limitTime
                                // at or below 0 through.
                                QuestionResponse responseData = new QuestionResponse() { IsBegin = true, questionid = RoomInfo.startQuestionRecord.questionId.ToString(), time = RoomInfo.startQuestionRecord.question.limitTime != 0 && RoomInfo.startQuestionRecord.createTime.HasValue ? RoomInfo.startQuestionRecord.question.limitTime - Convert.ToInt32((DateTime.Now - RoomInfo.startQuestionRecord.createTime.Value).TotalSeconds) : -100, lessonid = RoomInfo.startQuestionRecord.lessonId.ToString() };
                                // Question types map to answer types: 0 and 2 to 30001, 1 to
                                // 30002, 3 to 30003. Other types set no answer type here.
                                switch (RoomInfo.startQuestionRecord.question.type)
                                {
                                    case 0: // 学生无法判断是单选还是判断
                                    case 2:
                                        responseData.answertype = 30001;
                                        break;
                                    case 1:
                                        responseData.answertype = 30002;
                                        break;
                                    case 3:
                                        responseData.answertype = 30003;
                                        break;
                                }
                                List<string> ids = new List<string>();
                                // Every option id goes into optionids. Correct options are
                                // appended with a leading comma, which is trimmed afterwards:
                                // correct options 11 and 14 give ",11,14" and then "11,14". Type 3
                                // uses the option description instead of its id.
                                foreach (var o in RoomInfo.startQuestionRecord.question.optionList)
                                {
                                    ids.Add(o.id.ToString());
                                    if (o.correctStatus == 1)
                                    {
                                        responseData.correctanswer += "," + (RoomInfo.startQuestionRecord.question.type == 3 ? o.description : o.id.ToString());
                                    }
                                }
                                responseData.optionids = ids;
                                responseData.correctanswer = responseData.correctanswer.Trim(',');

                                // Feeds the rebuilt message through the same handler as a live
                                // one, so the countdown and answer panels behave alike.
                                QuestionAction(responseData);
                            }
                        }
                        break;
                    // Relies on the loop above having attached socket data, since the on-stage
                    // record is matched by socket UserId. When no DeviceUsers entry matches and
                    // the record names the local user, the seat is cleared and the server is told
                    // the stage ended. Failures in those calls are only logged.
                    case 3: // 学生抢答
                        if (RoomInfo.onStageRecordDO != null)
                        {
                            string onStageUserId = RoomInfo.onStageRecordDO.userId.ToString();

                            var kv = DeviceUsers.FirstOrDefault(p => p.Value != null && p.Value.SocketUser != null && onStageUserId.Equals(p.Value.SocketUser.UserId));
                            if (kv.Value != null)
                            {
                                OnStageUser = kv.Value;
                            }
                            else
                            {
                                if (Me.SocketUser.UserId.Equals(onStageUserId))
                                {
                                    OnStageUser = null;
                                    //自主下台不出错调用服务器
                                    try
                                    {
                                        await WebApiServer.LearnServer.Server.StopStageRecord(Lesson.id);

                                        await WebApiServer.LessonServer.Server.StepStage(Convert.ToInt64(Lesson.id));
                                    }
                                    catch (Exception ex)
                                    {
                                        LogUtility.Error("自主下台调用服务器失败", ex);
                                    }
                                }
                            }
                        }
                        break;
                    case 5: // 互动h5
                        // An open HTML page is replayed only when a URL was recorded for it.
                        if (RoomInfo.startHtmlRecordDO != null && !string.IsNullOrEmpty(RoomInfo.startHtmlRecordDO.htmlUrl))
                        {
                            HtmlAction(new HtmlResponse() { IsBegin = true, key = RoomInfo.startHtmlRecordDO.htmlUrl });
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Only PlayIds already known from the video server are tracked. The cup count from Init is
        /// applied only while the participant has no socket data yet, so a rejoin keeps counts that
        /// CupAction has since raised.
        /// </summary>
        private void JoinAction(InitResponse data)
        {
            if (!DeviceUsers.ContainsKey(data.PlayId))
            {
                return;
            }
            var student = DeviceUsers[data.PlayId];
            if (student.SocketUser == null && Cups != null)
            {
                var cup = Cups.FirstOrDefault(p => p.userId.ToString().Equals(data.UserId));
                if (cup != null)
                {
                    student.CupCount = cup.cupCount;
                }
            }
            student.SocketUser = data;
            student.IsSocketOnLine = true;
        }

        /// <summary>
        /// data is a PlayId. Only the socket flag is cleared; video presence is tracked separately
        /// by ServerUserLeave.
        /// </summary>
        private void LeaveAction(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            if (DeviceUsers.ContainsKey(data))
            {
                DeviceUsers[data].IsSocketOnLine = false;
            }
        }

        #region 抢答显示
        private bool _newCupShow;
        public bool NewCupShow
        {
            get => _newCupShow;
            set
            {
                if (_newCupShow == value)
                {
                    return;
                }
                _newCupShow = value;
                OnPropertyChanged(nameof(NewCupShow));
            }
        }

        private string _newCupName;
        /// <summary>
        /// Name and avatar for the cup banner, set once in OnViewLoaded from the login session.
        /// They are passed on to the full window when it shows the banner.
        /// </summary>
        public string NewCupName
        {
            get => _newCupName;
            set
            {
                if (string.Equals(_newCupName, value))
                {
                    return;
                }
                _newCupName = value;
                OnPropertyChanged(nameof(NewCupName));
            }
        }

        private System.Windows.Media.Imaging.BitmapImage _newCupAvatar;
        public System.Windows.Media.Imaging.BitmapImage NewCupAvatar
        {
            get => _newCupAvatar;
            set
            {
                if (Equals(_newCupAvatar, value))
                {
                    return;
                }
                _newCupAvatar = value;
                OnPropertyChanged(nameof(NewCupAvatar));
            }
        }

        /// <summary>
        /// A cup for the local user plays a sound, raises the local count and shows a banner: in
        /// the full window when one is open, otherwise in this screen for two seconds while it is
        /// active. A cup for anyone else only raises that DeviceUsers entry's count, and unknown
        /// player ids are ignored.
        /// </summary>
        private async void CupAction(CupResponse data)
        {
            if (data == null || string.IsNullOrEmpty(data.playerid))
            {
                return;
            }
            if (Server != null && Server.IsLogined && Server.MySelf != null && data.playerid.Equals(Server.MySelf.Id))
            {
                if (LoginServer.Sessions != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        SoundPlayerUtility.SounePlayer.PlayWavAsync("Music\\Cup.mp3");
                    }));
                }
                if (Me != null)
                {
                    Me.CupCount += 1;
                }
                if (FullWindow != null)
                {
                    FullWindow.ShowNewCup(NewCupName, NewCupAvatar);
                }
                else if (IsActive)
                {
                    ShellViewModel.Shell.TryActiveWindowView(); // 抢答提示
                    NewCupShow = true;
                    await Task.Delay(2000);
                    NewCupShow = false;
                }
            }
            else
            {
                if (DeviceUsers != null && DeviceUsers.ContainsKey(data.playerid))
                {
                    DeviceUsers[data.playerid].CupCount += 1;
                }
            }
        }
        #endregion

        #region 倒计时
        private bool _beginCountDown = false;
        /// <summary>
        /// Whether a countdown timer is running. CountDownAction only starts a countdown on a
        /// false-to-true change and only stops one on a true-to-false change.
        /// </summary>
        public bool BeginCountDown
        {
            get => _beginCountDown;
            set
            {
                if (_beginCountDown == value)
                {
                    return;
                }
                _beginCountDown = value;
                OnPropertyChanged(nameof(BeginCountDown));
            }
        }

        private TimeSpan _countDownTime = new TimeSpan();
        public TimeSpan CountDownTime
        {
            get => _countDownTime;
            set
            {
                if (TimeSpan.Equals(_countDownTime, value))
                {
                    return;
                }

                _countDownTime = value;
                OnPropertyChanged(nameof(CountDownTime));
            }
        }

        private System.Timers.Timer _countDownTimer;
        private System.Timers.Timer CountDownTimer
        {
            get => _countDownTimer;
            set
            {
                if (Equals(_countDownTimer, value))
                {
                    return;
                }

                _countDownTimer = value;
                OnPropertyChanged(nameof(CountDownTimer));
            }
        }

        /// <summary>
        /// A begin message while a countdown is already running is ignored, so the remaining time
        /// is not reset. A begin with time at or below 0 sets the time and closes the full window,
        /// but returns before BeginCountDown is set, so no timer runs and the countdown stays off.
        /// </summary>
        private void CountDownAction(CountDownResponse data)
        {
            if (data.IsBegin && !BeginCountDown)
            {
                CountDownTime = TimeSpan.FromSeconds(data.time);
                CloseFullWindow(); // 强制关闭前台界面

                if (data.time <= 0) { return; }

                // 亮瞬间直接运行方法！
                CountDownTimer = new System.Timers.Timer(1000);
                CountDownTimer.Elapsed += CountDownTimer_Elapsed;
                CountDownTimer.Start();
                // The five-second sound plays at start when the countdown begins at 5 or less,
                // because the tick handler only plays it when exactly 5 seconds remain after a
                // tick. Starting at 5, the first tick gives 4 and stays silent; starting at 6, the
                // first tick gives 5 and plays it.
                if (data.time <= 5)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        SoundPlayerUtility.SounePlayer.PlayWavAsync("Music\\FiveSecondsLeft.mp3");
                    }));
                }
            }
            else if (!data.IsBegin && BeginCountDown)
            {
                // The timer is stopped and disposed before the reference is cleared, so no more
                // ticks arrive for an ended countdown.
                CountDownTimer?.Stop();
                CountDownTimer?.Dispose();
                CountDownTimer = null;
            }
            BeginCountDown = data.IsBegin;
        }

        /// <summary>
        /// The one-second step taken off CountDownTime on each tick.
        /// </summary>
        private TimeSpan OneS = TimeSpan.FromSeconds(1);
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the sound is played
        /// through the UI dispatcher. At zero the question is closed along with the countdown,
        /// which ends answering when time runs out.
        /// </summary>
        private void CountDownTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            CountDownTime = CountDownTime.Subtract(OneS);
            if (CountDownTime.TotalSeconds == 5)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SoundPlayerUtility.SounePlayer.PlayWavAsync("Music\\FiveSecondsLeft.mp3");
                }));
            }
            if (CountDownTime.TotalSeconds <= 0)
            {
                HasQuestion = BeginCountDown = false; // 倒计时解除回答
                CountDownTimer?.Stop();
                CountDownTimer?.Dispose();
                CountDownTimer = null;
            }
        }

        #endregion

        /// <summary>
        /// Only a message whose playerid is "-100" changes the permission: instruct 10001 enables
        /// it and any other value disables it. After any hand-up message, an enabled state closes
        /// the full window.
        /// </summary>
        private void HandUpAction(HandUpResponse data)
        {
            if ("-100".Equals(data.playerid))
            {
                CanHandUp = data.instruct == 10001;
            }

            if (CanHandUp)
            {
                CloseFullWindow();
            }
        }

        /// <summary>
        /// The current on-stage participant is always taken down first, so a stage message replaces
        /// the seat. The new holder is found in DeviceUsers or is the local user, and its element
        /// moves from its slot to the on-stage host. A holder in UserTwo to UserFour is swapped
        /// into UserOne; one in no slot makes PlayVideos pin it into UserOne. An empty playerid
        /// just clears the seat.
        /// </summary>
        private void PlatFormAction(PlatFormResponse data)
        {
            if (data.IsOnStage)
            {
                DownStage();

                if (string.IsNullOrEmpty(data.playerid))
                {
                    return;
                }
                if (DeviceUsers.ContainsKey(data.playerid) || data.playerid.Equals(Me.IMUser.Id))
                {
                    OnStageUser = DeviceUsers.ContainsKey(data.playerid) ? DeviceUsers[data.playerid] : Me;

                    // 移动起来  本来Zego上台就有个移动过程，这里竟然没有统一
                    if (Me == OnStageUser)
                    {
                        SmallClassView.SetStudentVideo(null, 0);
                        if (!Me.IsVideoMute)
                        {
                            SetOnStageVideo(Me.IMUser.Video);
                        }
                    }
                    else if (UserOne == OnStageUser)
                    {
                        SmallClassView.SetStudentVideo(null, 1);
                        if (!UserOne.IsVideoMute)
                        {
                            SetOnStageVideo(UserOne.IMUser.Video);
                        }
                    }
                    else if (UserTwo == OnStageUser)
                    {
                        MoveOnStageUserToUserOneAndShow(2);
                    }
                    else if (UserThree == OnStageUser)
                    {
                        MoveOnStageUserToUserOneAndShow(3);
                    }
                    else if (UserFour == OnStageUser)
                    {
                        MoveOnStageUserToUserOneAndShow(4);
                    }
                    else
                    {
                        PlayVideos();
                    }
                }
            }
            else
            {
                DownStage();
            }
        }

        /// <summary>
        /// Swaps slot i with UserOne so that the on-stage participant always ends up in UserOne.
        /// Example with i = 3, UserOne A and UserThree C on stage: C's element goes to the on-stage
        /// host, A moves into UserThree with its element moved from index 1 to index 3, and UserOne
        /// becomes C.
        /// </summary>
        private void MoveOnStageUserToUserOneAndShow(int i)
        {
            SmallClassView.SetStudentVideo(null, i);
            if (!OnStageUser.IsVideoMute)
            {
                SetOnStageVideo(OnStageUser.IMUser.Video);
            }
            Participant temp = null;
            switch (i)
            {
                case 2:
                    temp = UserTwo;
                    UserTwo = UserOne;
                    break;
                case 3:
                    temp = UserThree;
                    UserThree = UserOne;
                    break;
                case 4:
                    temp = UserFour;
                    UserFour = UserOne;
                    break;
            }
            SmallClassView.SetStudentVideo(null, 1);
            if (!UserOne.IsVideoMute)
            {
                SmallClassView.SetStudentVideo(UserOne.IMUser.Video, i);
            }
            UserOne = temp;
        }

        /// <summary>
        /// 屏幕应该只有一个VideoControl对象
        /// </summary>
        /// <param name="frameworkElement"></param>
        private void SetOnStageVideo(FrameworkElement frameworkElement)
        {
            // Both routing helpers send elements to the full window while it is open and to the
            // small view otherwise, so callers need not track which one is showing.
            if (FullWindow != null)
            {
                FullWindow.SetOnStageVideo(frameworkElement);
            }
            else
            {
                SmallClassView.SetOnStageVideo(frameworkElement);
            }
        }

        private void SetTeacherVideo(FrameworkElement frameworkElement)
        {
            if (FullWindow != null)
            {
                FullWindow.SetTeacherVideo(frameworkElement);
            }
            else
            {
                SmallClassView.SetTeacherVideo(frameworkElement);
            }
        }

        /// <summary>
        /// Moves the on-stage element back to the grid index of whichever slot the participant
        /// holds, with 0 for the local user. A participant in no slot simply loses the on-stage
        /// element. Clearing OnStageUser resets its IsOnStage flag through the setter.
        /// </summary>
        private void DownStage()
        {
            if (OnStageUser != null)
            {
                SetOnStageVideo(null);
                if (Me == OnStageUser)
                {
                    SmallClassView.SetStudentVideo(OnStageUser.IMUser.Video, 0);
                }
                else if (UserOne == OnStageUser)
                {
                    SmallClassView.SetStudentVideo(OnStageUser.IMUser.Video, 1);
                }
                else if (UserTwo == OnStageUser)
                {
                    SmallClassView.SetStudentVideo(OnStageUser.IMUser.Video, 2);
                }
                else if (UserThree == OnStageUser)
                {
                    SmallClassView.SetStudentVideo(OnStageUser.IMUser.Video, 3);
                }
                else if (UserFour == OnStageUser)
                {
                    SmallClassView.SetStudentVideo(OnStageUser.IMUser.Video, 4);
                }
                OnStageUser = null;
            }
        }

        #endregion

        #region 课堂内容
        private QuestionResponse _question;
        /// <summary>
        /// The active question, null until the first question message. AnswerSelect and
        /// SubmitAnswer do nothing while it is null.
        /// </summary>
        private QuestionResponse Question
        {
            get => _question;
            set
            {
                if (Equals(_question, value))
                {
                    return;
                }
                _question = value;
                OnPropertyChanged(nameof(Question));
            }
        }

        /// <summary>
        /// Every question message resets the selection. A begin message builds Answers as a map
        /// from label to option id. The choice types 30001 and 30002 label options by position from
        /// Const.CapitalLetters. 30003 lists the NumberItems keys. 30002 and 30003 also add a clear
        /// entry whose key and value are both the localized clear text. A time of -100 neither
        /// starts nor stops a countdown.
        /// </summary>
        private void QuestionAction(QuestionResponse data)
        {
            Question = data;
            MyAnswer = null;
            MyAnswerDisplay = string.Empty;

            if (data.IsBegin)
            {
                CloseFullWindow();
                ShellViewModel.Shell.TryActiveWindowView(); // 显示前台界面

                Dictionary<string, string> temp = new Dictionary<string, string>();
                switch (data.answertype)
                {
                    case 30001:
                        for (int i = 0; i < data.optionids.Count; i++)
                        {
                            // The label index wraps at 26, so a 27th option gets the first
                            // option's label and replaces its entry.
                            temp[Const.CapitalLetters[i % 26]] = data.optionids[i];
                        }
                        break;
                    case 30002:
                        for (int i = 0; i < data.optionids.Count; i++)
                        {
                            temp[Const.CapitalLetters[i % 26]] = data.optionids[i];
                        }
                        temp[LanguageConfiguration.GetStringResource("StrAnswerClear")] = LanguageConfiguration.GetStringResource("StrAnswerClear");
                        break;
                    case 30003:
                        for (int i = 0; i < NumberItems.Length; i++)
                        {
                            temp[NumberItems[i]] = NumberItems[i];
                        }
                        temp[LanguageConfiguration.GetStringResource("StrAnswerClear")] = LanguageConfiguration.GetStringResource("StrAnswerClear");
                        break;
                }
                Answers = temp;

                if (data.time != -100)
                {
                    CountDownAction(new CountDownResponse { time = data.time, IsBegin = true });
                }
            }
            else if (data.time != -100)
            {
                CountDownAction(new CountDownResponse { time = data.time, IsBegin = false });
            }

            HasQuestion = data.IsBegin;
        }

        private bool _hasQuestion = false;
        public bool HasQuestion
        {
            get => _hasQuestion;
            set
            {
                if (_hasQuestion == value)
                {
                    return;
                }
                _hasQuestion = value;
                OnPropertyChanged(nameof(HasQuestion));
            }
        }

        private Dictionary<string, string> _answers;
        public Dictionary<string, string> Answers
        {
            get => _answers;
            set
            {
                if (Equals(_answers, value))
                {
                    return;
                }
                _answers = value;
                OnPropertyChanged(nameof(Answers));
            }
        }

        private Dictionary<string, string> _myAnswer;
        /// <summary>
        /// Chosen labels mapped to option ids for choice questions. It is null after each new
        /// question and an empty map after a clear.
        /// </summary>
        private Dictionary<string, string> MyAnswer
        {
            get => _myAnswer;
            set
            {
                if (Equals(_myAnswer, value))
                {
                    return;
                }
                _myAnswer = value;
                OnPropertyChanged(nameof(MyAnswer));
            }
        }

        private string _myAnswerDisplay;
        /// <summary>
        /// Also drives CanSubmitAnswer, Stylet's guard for SubmitAnswer, so submitting stays
        /// disabled until something is chosen or typed.
        /// </summary>
        public string MyAnswerDisplay
        {
            get => _myAnswerDisplay;
            set
            {
                if (string.Equals(_myAnswerDisplay, value))
                {
                    return;
                }
                _myAnswerDisplay = value;
                OnPropertyChanged(nameof(CanSubmitAnswer));
                OnPropertyChanged(nameof(MyAnswerDisplay));
            }
        }

        /// <summary>
        /// The clear entry is recognized by its value and empties the selection. 30001 keeps a
        /// single choice. 30002 adds choices without removing any and shows them joined by commas.
        /// 30003 appends the pressed key only when the result still parses as a number, so "3.5"
        /// followed by "." is ignored.
        /// </summary>
        public void AnswerSelect(KeyValuePair<string, string> answer)
        {
            if (Question == null) // 防死
            {
                return;
            }

            if (LanguageConfiguration.GetStringResource("StrAnswerClear").Equals(answer.Value))
            {
                MyAnswer = new Dictionary<string, string>();
                MyAnswerDisplay = string.Empty;
            }
            else if (Question.answertype == 30001)
            {
                MyAnswer = new Dictionary<string, string>() { { answer.Key, answer.Value } };

                MyAnswerDisplay = answer.Key;
            }
            else if (Question.answertype == 30002)
            {
                if (MyAnswer == null)
                {
                    MyAnswer = new Dictionary<string, string>() { { answer.Key, answer.Value } };
                }
                else
                {
                    MyAnswer[answer.Key] = answer.Value;
                }

                string display = string.Empty;
                foreach (var item in MyAnswer)
                {
                    display = string.IsNullOrEmpty(display) ? item.Key : display + "," + item.Key;
                }
                MyAnswerDisplay = display;
            }
            else if (Question.answertype == 30003)
            {
                if (double.TryParse(MyAnswerDisplay + answer.Value, out _))
                {
                    MyAnswerDisplay += answer.Value;
                }
            }
        }

        private bool _questionAnswerResponseShow;
        public bool QuestionAnswerResponseShow
        {
            get => _questionAnswerResponseShow;
            set
            {
                if (_questionAnswerResponseShow == value)
                {
                    return;
                }

                _questionAnswerResponseShow = value;
                OnPropertyChanged(nameof(QuestionAnswerResponseShow));
            }
        }

        private bool _isAnswerRight;
        public bool IsAnswerRight
        {
            get => _isAnswerRight;
            set
            {
                if (_isAnswerRight == value)
                {
                    return;
                }

                _isAnswerRight = value;
                OnPropertyChanged(nameof(IsAnswerRight));
            }
        }

        public bool CanSubmitAnswer => !string.IsNullOrEmpty(MyAnswerDisplay);

        /// <summary>
        /// Grades the answer locally, then reports it twice: the display labels over the socket,
        /// and the ids or typed text to the web API. For 30001 and 30003, a blank correct answer
        /// skips grading, so no result panel is shown.
        /// </summary>
        public async void SubmitAnswer()
        {
            if (Question == null)
            {
                return; // 避免相应过程中服务器删除问题
            }

            string display = string.Empty;
            string ids = string.Empty;
            bool right = false;
            switch (Question.answertype)
            {
                case 30001:
                    // A single choice sends its label and looks up its option id. Grading compares
                    // that id with the correct-answer string.
                    display = MyAnswerDisplay;
                    if (MyAnswer != null) { ids = MyAnswer[display]; }
                    if (!string.IsNullOrEmpty(Question.correctanswer))
                    {
                        right = Question.correctanswer.Equals(ids);
                        AfterAnswer(right);
                    }
                    break;
                case 30002:
                    if (MyAnswer != null)
                    {
                        // Selections are sorted by option id string, and so is the correct answer,
                        // so the order of choosing does not matter. Example: choosing C (13) then
                        // A (11) gives "11,13", and a correct answer of "13,11" sorts to "11,13"
                        // and matches. Both sides use the same string ordering, so ids like 9 and
                        // 10 still compare consistently.
                        foreach (var item in MyAnswer.OrderBy(p => p.Value).ToList())
                        {
                            display = string.IsNullOrEmpty(display) ? item.Key : display + "," + item.Key;
                            ids = string.IsNullOrEmpty(ids) ? item.Value : ids + "," + item.Value;
                        }
                    }
                    List<string> tempIds = (Question.correctanswer ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(p => p).ToList();
                    string rights = string.Empty;
                    foreach (var item in tempIds)
                    {
                        rights = string.IsNullOrEmpty(rights) ? item : rights + "," + item;
                    }
                    right = rights.Equals(ids);
                    AfterAnswer(right);
                    break;
                case 30003:
                    display = ids = MyAnswerDisplay;
                    if (!string.IsNullOrEmpty(Question.correctanswer))
                    {
                        right = Question.correctanswer.Equals(ids);
                        AfterAnswer(right);
                    }
                    break;
                default:
                    AfterAnswer(false); // 应对服务器不明来源的题库
                    break;
            }

            if (Server != null && Server.MySelf != null && Lesson != null && Question != null)
            {
                var socket = LanleNexSocket.Socket;

                AnswerRequest request = new AnswerRequest();
                request.playerid = Server.MySelf.Id;
                request.roomid = Lesson.id;
                request.questionid = Question.questionid;
                // The socket receives the labels the user saw, such as "A,C", not option ids.
                request.answer = display;
                socket.Answer(request);
            }

            try
            {
                // Typed answers go into optionText and choice answers into optionIds. Lesson and
                // question ids that do not parse as numbers are sent as 0. Exceptions from the web
                // call are logged, and a null response shows the server error.
                UserQuestionAnswerRequest request = new UserQuestionAnswerRequest()
                {
                    correctStatus = right ? 1 : 0,
                    lessonId = long.TryParse(Question.lessonid, out long lessonId) ? lessonId : 0,
                    optionIds = Question.answertype == 30003 ? string.Empty : ids,
                    optionText = Question.answertype == 30003 ? ids : string.Empty,
                    questionId = long.TryParse(Question.questionid, out long questionId) ? questionId : 0,
                    type = 0,
                    userId = LoginServer.Sessions.id
                };
                var response = await WebApiServer.LearnServer.Server.InsertUserQuestionAnswer(request);
                if (response == null)
                {
                    await ShellViewModel.Shell.ShowErrorMessage(LanguageConfiguration.GetStringResource("StrSysServerError"));
                }
            }
            catch (Exception ex)
            {
                LogUtility.Error("web回答问题接口调用失败", ex);
            }
        }

        /// <summary>
        /// Hides the question and shows the result for three seconds with a matching sound. When
        /// the question had a time limit, it also ends the running countdown by sending a stop
        /// through CountDownAction.
        /// </summary>
        private async void AfterAnswer(bool right)
        {
            HasQuestion = false;
            QuestionAnswerResponseShow = true;
            IsAnswerRight = right;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                SoundPlayerUtility.SounePlayer.PlayWavAsync(right ? "Music\\Yes.mp3" : "Music\\No.mp3");
            }));

            if (Question.time != -100)
            {
                CountDownAction(new CountDownResponse { time = 0, IsBegin = false });
            }

            await Task.Delay(TimeSpan.FromSeconds(3));
            QuestionAnswerResponseShow = false;
        }
        #endregion

        #region 互动H5
        private bool _hasHtml = false;
        public bool HasHtml
        {
            get => _hasHtml;
            set
            {
                if (_hasHtml == value)
                {
                    return;
                }
                _hasHtml = value;
                OnPropertyChanged(nameof(HasHtml));
            }
        }

        private string _htmlAddress;
        public string HtmlAddress
        {
            get => _htmlAddress;
            set
            {
                if (string.Equals(_htmlAddress, value, StringComparison.Ordinal))
                {
                    return;
                }
                _htmlAddress = value;
                OnPropertyChanged(nameof(HtmlAddress));
            }
        }

        /// <summary>
        /// A begin message brings the main window forward. When the WebView2 and framework
        /// installer checks both report installed, the address is kept and the in-app panel shows
        /// only while this screen is active, so OnActivate can reopen it later. Otherwise only http
        /// and https addresses are opened in the default browser through the shell, and other
        /// schemes are ignored.
        /// </summary>
        private void HtmlAction(HtmlResponse data)
        {
            if (data.IsBegin)
            {
                CloseFullWindow();
                ShellViewModel.Shell.TryActiveWindowView(); // 显示前台界面
            }

            if (MicrosoftEdgeWebView2Installer.IsInstalled && NetFrameworkInstaller.IsInstalled)
            {
                lock (this)
                {
                    HtmlAddress = data.IsBegin ? data.key : string.Empty;
                }
                HasHtml = IsActive && data.IsBegin;
            }
            else
            {
                if (data.IsBegin)
                {
                    try
                    {
                        if (Uri.TryCreate(data.key, UriKind.Absolute, out Uri htmlUri) && (htmlUri.Scheme == Uri.UriSchemeHttp || htmlUri.Scheme == Uri.UriSchemeHttps))
                        {
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(htmlUri.AbsoluteUri) { UseShellExecute = true });
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtility.Error("浏览器打开互动H5失败", ex);
                    }
                }
                else
                {
                    ShellViewModel.Shell.TryActiveWindowView(); // 显示前台界面
                }
            }
        }

        public void CloseHtml()
        {
            HtmlAddress = string.Empty;
            HasHtml = false;
        }

        /// <summary>
        /// The heartbeat loop ends when the screen deactivates, so it is restarted here once Init
        /// has stored its ids. An HTML page that is still set is shown again.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            if (_heartBeatLessonId != null)
            {
                StartHeartBeat(_heartBeatLessonId, _heartBeatUserId);
            }
            if (!string.IsNullOrEmpty(HtmlAddress))
            {
                HasHtml = true;
            }
        }

        /// <summary>
        /// Hides the HTML panel but keeps the address, so reactivating restores it.
        /// </summary>
        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            if (HasHtml)
            {
                HasHtml = false;
            }
        }
        #endregion
        #endregion

        private LessonSmallClassView _smallClassView;

        /// <summary>
        /// Set from the Stylet view in OnViewLoaded. PlayVideos returns early while it is null, and
        /// all grid-index placements go through it.
        /// </summary>
        private LessonSmallClassView SmallClassView
        {
            get => _smallClassView;
            set
            {
                if (Equals(_smallClassView, value))
                {
                    return;
                }
                _smallClassView = value;
                OnPropertyChanged(nameof(SmallClassView));
            }
        }

        #region 加载、离开、资源释放

        /// <summary>
        /// The order matters here. The view is captured before anything can call PlayVideos, socket
        /// handlers are attached before InitServer connects the socket, and DeviceUsers exists
        /// before server callbacks arrive.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            SmallClassView = View as LessonSmallClassView;

            // Going back stays disabled until InitServer finishes or gives up on login.
            this.CanBack = this.reversalTeacherVideos = false;

            InitScoketEvent();
            Bootstrapper.StartMouseMove();

            // Server
            Server.PropertyChanged += Server_PropertyChanged;
            DeviceUsers = new Dictionary<string, Participant>();
            Init();

            NewCupAvatar = LoginViewModel.AvatarImage;
            NewCupName = LoginServer.Sessions.nickname;
        }

        /// <summary>
        /// Only the server notice handler and mouse tracking are detached here; logout and socket
        /// teardown are left to Dispose.
        /// </summary>
        protected override void OnClose()
        {
            Server.PropertyChanged -= Server_PropertyChanged;

            Bootstrapper.StopMouseMove();

            base.OnClose();
        }

        private CourseRoomInfo _roomInfo;
        /// <summary>
        /// Room state fetched once in Init and cleared in Dispose. PlaysAction replays it whenever
        /// the socket sends the player list.
        /// </summary>
        private CourseRoomInfo RoomInfo
        {
            get => _roomInfo;
            set
            {
                if (Equals(_roomInfo, value))
                {
                    return;
                }
                _roomInfo = value;
                OnPropertyChanged(nameof(RoomInfo));
            }
        }

        private List<RecordCup> _Cups;
        /// <summary>
        /// Cup records from Init, used to seed participant cup counts when socket data first
        /// arrives.
        /// </summary>
        private List<RecordCup> Cups
        {
            get => _Cups;
            set
            {
                if (Equals(_Cups, value))
                {
                    return;
                }
                _Cups = value;
                OnPropertyChanged(nameof(Cups));
            }
        }

        /// <summary>
        /// Wires the server callbacks before logging in, then tries to log in up to three times,
        /// one second apart. After the third failure it shows an error and stops with back enabled.
        /// On success it starts the local devices, creates Me, lays out the slots and connects the
        /// socket, which needs MySelf.
        /// </summary>
        private async void InitServer()
        {
            Server.SetDevice(AppConfig.Config.Devices.Microphone, AppConfig.Config.Devices.Speaker, AppConfig.Config.Devices.Camera, AppConfig.Config.Devices.Filpping);

            Server.UserEnterEvent = ServerUserEnter;
            Server.UserLeaveEvent = ServerUserLeave;
            Server.StreamReceivedEvent = StreamReceived;
            Server.KickOffEvent = (str) =>
            {
                CloseFullWindow();
                ShellViewModel.Shell.ShowErrorMessageNeedBack(string.IsNullOrEmpty(str) ? "StrVideoServerLogout" : str);
            };

            int logincount = 0;
            // Example: the first two failed attempts each wait a second; the third raises
            // logincount to 3, which is more than 2, so the loop gives up.
            while (!Server.IsLogined)
            {
                logincount++;
                await Server.Login(LoginServer.Sessions.id.ToString(), LoginServer.Sessions.nickname, Lesson.meeting_room_number, Lesson.meeting_room_password);

                if (logincount > 2 && !Server.IsLogined)
                {
                    CanBack = true;
                    ShellViewModel.Shell.ShowErrorMessageNeedBack(LanguageConfiguration.GetStringResource("StrSysLoginXYFail"));
                    return;
                }

                if (!Server.IsLogined)
                {
                    await Task.Delay(1000);
                }
            }

            Server.StartMyVideo();
            Server.StartMicrophone();
            Server.StartSpeaker();
            Me = new Participant() { IMUser = Server.MySelf, IsMe = true, IsOnLine = true };
            PlayVideos();

            ConnectSocket();

            CanBack = true;
        }

        /// <summary>
        /// Fetches room info, then cup records. Either failure shows an error and stops before the
        /// server is touched. A handStatus of 1 enables hand raising.
        /// </summary>
        private async void Init()
        {
            var gd = await LearnServer.Server.GetCourseRoomInfo(Lesson.id, LoginServer.Sessions.id.ToString());
            if (gd == null || gd.code != 1)
            {
                ShellViewModel.Shell.ShowErrorMessageNeedBack(gd == null ? LanguageConfiguration.GetStringResource("StrSysGetRoomInfoFail") : gd.msg);
                return;
            }
            RoomInfo = gd.data;
            CanHandUp = RoomInfo.handStatus == 1; // 小班课老师无法关闭 即 老师永久为true;

            var cups = await LearnServer.Server.GetCupRecord(Lesson.id);
            if (cups == null || cups.code != 1)
            {
                ShellViewModel.Shell.ShowErrorMessageNeedBack(cups == null ? LanguageConfiguration.GetStringResource("StrSysServerError") : cups.msg);
                return;
            }
            Cups = cups.data;

            // InitServer is async void and is not awaited, so the heartbeat starts without waiting
            // for the login to finish.
            InitServer();
            StartHeartBeat(Lesson.id, LoginServer.Sessions.id);
        }

        /// <summary>
        /// Maps the server's own change notices onto the mute properties that wrap it.
        /// </summary>
        private void Server_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsMicrophoneMute":
                    OnPropertyChanged(nameof(AudioMute));
                    break;
                case "IsMyCameraMute":
                    OnPropertyChanged(nameof(CameraMute));
                    break;
                case "IsSpeakerMute":
                    OnPropertyChanged(nameof(SpeakerMute));
                    break;
            }
        }

        private bool _canBack = true;
        public bool CanBack
        {
            get => _canBack;
            set
            {
                if (_canBack == value)
                {
                    return;
                }
                _canBack = value;
                OnPropertyChanged(nameof(CanBack));
            }
        }

        public void Back()
        {
            ShellViewModel.Shell.GoBack();
        }

        /// <summary>
        /// Logs out first, then clears the participants, and removes this screen's socket handlers
        /// before disposing the shared socket. DeviceUsers is cleared last.
        /// </summary>
        public void Dispose()
        {
            Server.Logout();

            Lesson = null;
            Teacher = null; // Lesson 清空  直接退出
            Me = UserOne = UserTwo = UserThree = UserFour = OnStageUser = null;
            InitScoketEvent(false);
            LanleNexSocket.Socket.Dispose();
            Cups = null;
            RoomInfo = null;
            DeviceUsers = null;

            GC.Collect();
        }

        private bool _heartBeatRunning;
        private string _heartBeatLessonId;
        private long _heartBeatUserId;

        /// <summary>
        /// Stores the ids for OnActivate, then runs one background loop that waits 15 seconds and
        /// sends a heartbeat while the screen is active, so the first heartbeat goes out 15 seconds
        /// after the start. The running flag keeps a second loop from starting. When the loop ends,
        /// the method restarts it if the screen is active again. A lesson id that is not a number
        /// stores the ids but starts nothing.
        /// </summary>
        private async void StartHeartBeat(string lessonId, long userId)
        {
            _heartBeatLessonId = lessonId;
            _heartBeatUserId = userId;
            if (long.TryParse(lessonId, out long lenid) && !_heartBeatRunning)
            {
                _heartBeatRunning = true;
                await Task.Run(() =>
                {
                    while (IsActive)
                    {
                        Thread.Sleep(15000);
                        WebApiServer.LearnServer.Server.SaveHeartBeat(lenid, userId, "WIN");
                    }
                });
                _heartBeatRunning = false;
                if (IsActive)
                {
                    StartHeartBeat(lessonId, userId);
                }
            }
        }
        #endregion

        /// <summary>
        /// Keys of the number pad for typed answers, each used as both label and value.
        /// AnswerSelect rejects any key sequence that is not a valid number.
        /// </summary>
        private static readonly string[] NumberItems = { "1", "2", "3", "4", "5", "6", "7", "8", "9", ".", "0" };
    }
}
