/*
 * Runs a student's live lesson screen by joining a video meeting, showing the teacher's video and
 * reacting to classroom socket messages such as hand raising, cups, countdowns, questions and
 * interactive H5 pages. When the view loads it subscribes to socket events and creates
 * DeviceUsers. It then loads room info and cup records from the web API, logs into the video
 * server, starts the local devices, plays the teacher stream and connects the socket. DeviceUsers,
 * keyed by video user id, is shared state: video callbacks and socket messages both write into the
 * same Participant entries, and Teacher points at one of them. FullWindow decides whether the
 * teacher video appears in the main view or in a full-screen window. OnClose saves attendance, and
 * Dispose logs out and detaches from the shared socket.
 */
using LanleNex.Configuration.AppConfiguration;
using LanleNex.Configuration.Language;
using LanleNex.Controls;
using LanleNex.View;
using LanleNex.View.Class;
using CommonUtility;
using IMSocket;
using IMSocket.Model;
using IStreamCommunication;
using Stylet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WebApiServer;
using WebApiServer.Model;

namespace LanleNex.ViewModel.Class
{

    /// <summary>
    /// As a Stylet Screen, its OnViewLoaded, OnActivate, OnDeactivate and OnClose overrides drive
    /// setup, H5 visibility and attendance saving. Dispose does the last teardown: it logs out of
    /// the video server and unsubscribes from the shared socket.
    /// </summary>
    public class LessonClassViewModel : Screen, IDisposable
    {
        #region  XY SDK

        private IServer _server;
        public IServer Server
        {
            get { return _server; }
            set
            {
                // Setting a different server raises change notices for all three mute flags,
                // because their getters read straight from Server.
                if (Equals(_server, value))
                {
                    return;
                }
                _server = value;
                NotifyOfPropertyChange(() => AudioMute);
                NotifyOfPropertyChange(() => CameraMute);
                NotifyOfPropertyChange(() => SpeakerMute);
                NotifyOfPropertyChange(() => Server);
            }
        }

        #endregion

        /// <summary>
        /// It holds DateTime.MinValue from view load until InitServer has logged in and connected
        /// the socket. OnClose treats MinValue as "never entered" and then saves no attendance
        /// record.
        /// </summary>
        private DateTime _enterLessonTime;

        private DateTime EnterLessonTime
        {
            get { return _enterLessonTime; }
            set
            {
                if (DateTime.Equals(_enterLessonTime, value))
                {
                    return;
                }
                _enterLessonTime = value;
                NotifyOfPropertyChange(() => EnterLessonTime);
            }
        }

        private Lesson _lesson;
        public Lesson Lesson
        {
            get { return _lesson; }
            set
            {
                if (Equals(_lesson, value))
                {
                    return;
                }
                _lesson = value;
                NotifyOfPropertyChange(() => Lesson);
            }
        }


        #region 教室视频区域

        /// <summary>
        /// The key is the video server user id (IUser.Id). Socket messages look entries up by
        /// PlayId, and ConnectSocket sends the video id as playerid, so both sources meet in the
        /// same Participant. Entries are only added, never removed; leaving only clears the online
        /// flags, so cup counts and socket data survive a reconnect.
        /// </summary>
        private Dictionary<string, Participant> _deviceUsers;
        protected Dictionary<string, Participant> DeviceUsers
        {
            get { return _deviceUsers; }
            set
            {
                if (Equals(_deviceUsers, value))
                {
                    return;
                }
                _deviceUsers = value;
                NotifyOfPropertyChange(() => DeviceUsers);
            }
        }





        /// <summary>
        /// It points at an entry of DeviceUsers chosen by PlayVideos, or is null while no teacher
        /// video user can be found.
        /// </summary>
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
                NotifyOfPropertyChange(() => Teacher);
            }
        }

        /// <summary>
        /// It chooses the teacher video user in this order: first a user named "Screen", then the
        /// lesson call_number, then teacher_call_number. It compares that choice with the current
        /// Teacher and handles three cases: the teacher is gone, a teacher appears, or the teacher
        /// is a different user object. Playback restarts only when one of these changed it. The
        /// early return makes any call before the view, lesson, DeviceUsers and server user list
        /// all exist do nothing.
        /// </summary>
        private void PlayVideos()
        {
            // Any of these being null means setup has not finished, or Dispose has already cleared
            // the state.
            if (Server is null || Server.UserList is null || DeviceUsers is null || Lesson is null || LessonClassView is null)
            {
                return;
            }
            System.Diagnostics.Trace.WriteLine("重置视频画面");
            bool userchange = false;
            lock (Server.UserList)
            {
                IUser teacherUser;
                // Monitor locks are reentrant, so this inner lock on the same list re-enters at
                // once without blocking.
                lock (Server.UserList)
                {
                    teacherUser = Server.UserList.FirstOrDefault(p => p is not null && "Screen".Equals(p.Name));
                }
                // Call numbers are trimmed before lookup, so stray spaces in the lesson data still
                // find the user.
                if (teacherUser is null && !string.IsNullOrWhiteSpace(Lesson.call_number))
                {
                    teacherUser = Server.FindUser(Lesson.call_number.Trim());
                }
                if (teacherUser is null && !string.IsNullOrWhiteSpace(Lesson.teacher_call_number))
                {
                    teacherUser = Server.FindUser(Lesson.teacher_call_number.Trim());
                }
                // The teacher has vanished from the video server. The video element is detached
                // from whichever window shows it before the reference is dropped.
                if (teacherUser is null && Teacher is not null)
                {
                    SetTeacherVideo(null);
                    Teacher = null;
                    userchange = true;
                    System.Diagnostics.Trace.WriteLine("教师画面变化1");
                }
                else if (teacherUser is not null && Teacher is null)
                {
                    // An existing participant is reused so its cup count and socket record are
                    // kept. A new one gets the lesson's teacher_name as its display name, because
                    // no socket record exists for it yet.
                    if (DeviceUsers.ContainsKey(teacherUser.Id))
                    {
                        Teacher = DeviceUsers[teacherUser.Id];
                    }
                    else
                    {
                        Teacher = new Participant { IMUser = teacherUser, SocketUser = new InitResponse() { UserName = Lesson.teacher_name } };
                        DeviceUsers[teacherUser.Id] = Teacher;
                    }
                    Teacher.IMUser.HighQualityVideo = true;
                    userchange = true;
                    System.Diagnostics.Trace.WriteLine("教师画面变化2");
                }
                else if (teacherUser is not null && Teacher is not null && teacherUser != Teacher.IMUser)
                {
                    SetTeacherVideo(null);
                    if (DeviceUsers.ContainsKey(teacherUser.Id))
                    {
                        Teacher = DeviceUsers[teacherUser.Id];
                        Teacher.IMUser = teacherUser;
                    }
                    else
                    {
                        Teacher = new Participant { IMUser = teacherUser, SocketUser = new InitResponse() { UserName = Lesson.teacher_name } };
                        DeviceUsers[teacherUser.Id] = Teacher;
                    }
                    Teacher.IMUser.HighQualityVideo = true;
                    userchange = true;
                    System.Diagnostics.Trace.WriteLine("教师画面变化3");
                }
            }
            // Only the teacher is passed to StartPlay. The actual video element is attached later,
            // when the server raises StreamReceived.
            if (userchange)
            {
                List<IUser> playusers = new();
                if (Teacher is not null && Teacher.IMUser is not null)
                {
                    playusers.Add(Teacher.IMUser);
                }
                System.Diagnostics.Trace.WriteLine("重置视频画面-用户数量：" + playusers.Count);
                if (playusers.Count > 0)
                {
                    Server.StartPlay(false, playusers.ToArray());
                }
            }
        }

        /// <summary>
        /// It is wired as the server's StreamReceivedEvent. It always looks up the teacher's
        /// stream, whichever stream arrived. It brings the window forward, builds a video control
        /// from the stream, keeps that control on the teacher's IMUser so the full-screen code can
        /// move it later, and shows it through SetTeacherVideo.
        /// </summary>
        private void StreamReceived()
        {
            if (Teacher is not null)
            {
                ShellViewModel.Shell.TryActiveWindowView();
                if (Teacher.IMUser is not null)
                {
                    IStream stream = Server.GetStream(Teacher.IMUser);
                    if (stream is not null)
                    {
                        Teacher.IMUser.Video = Server.GetVideoControl(stream);
                        Server.StartPlayStream(stream);
                        SetTeacherVideo(Teacher.IMUser.Video);
                    }
                }
            }
        }

        /// <summary>
        /// The incoming IUser objects replace those already stored, so later stream lookups use the
        /// current connection objects. Unknown ids get a bare Participant whose socket data arrives
        /// later through PlaysAction or JoinAction. PlayVideos then decides again whether the
        /// teacher changed.
        /// </summary>
        private void ServerUserEnter(IEnumerable<IUser> users)
        {
            foreach (var item in users)
            {
                if (DeviceUsers.ContainsKey(item.Id))
                {
                    DeviceUsers[item.Id].IMUser = item;
                }
                else
                {
                    DeviceUsers[item.Id] = new Participant { IMUser = item };
                }
                DeviceUsers[item.Id].IsOnLine = true;
            }
            PlayVideos();
        }

        /// <summary>
        /// It only clears the video online flag; the entry stays. PlayVideos then clears Teacher if
        /// the teacher can no longer be found in the server's user list.
        /// </summary>
        private void ServerUserLeave(IEnumerable<IUser> users)
        {
            foreach (var item in users)
            {
                if (DeviceUsers.ContainsKey(item.Id))
                {
                    DeviceUsers[item.Id].IsOnLine = false;
                }
            }
            PlayVideos();
        }
        #endregion

        #region 全屏视频
        /// <summary>
        /// 全屏窗口
        /// </summary>
        private FullPantallaCamera _fullWindow;

        /// <summary>
        /// CanFullPantallaTeacherCamera depends on this field, so its notice is raised together
        /// with the field's own.
        /// </summary>
        private FullPantallaCamera FullWindow
        {
            get { return _fullWindow; }
            set
            {
                if (Equals(_fullWindow, value))
                {
                    return;
                }
                _fullWindow = value;
                NotifyOfPropertyChange(() => CanFullPantallaTeacherCamera);
                NotifyOfPropertyChange(() => FullWindow);
            }
        }


        /// <summary>
        /// 是否可以全屏老师视频
        /// </summary>
        public bool CanFullPantallaTeacherCamera => FullWindow is null;

        /// <summary>
        /// 全屏老师视频
        /// </summary>
        public void FullPantallaTeacherCamera()
        {
            // Once FullWindow is set, the can-check returns false, so only one full-screen window
            // can exist at a time. The shell window is made its owner.
            FullWindow = new FullPantallaCamera(Lesson.name)
            {
                OnStageUser = null,
                Owner = ShellViewModel.Shell.View as Window,
            };
            FullWindow.Closed += FullWindow_Closed;
            FullWindow.Show();
            // A WPF element can have only one parent at a time. The main view therefore lets go of
            // the teacher video before the full window takes it.
            LessonClassView.SetTeacherVideo(null);
            if (Teacher is not null && Teacher.IMUser is not null)
            {
                FullWindow.SetTeacherVideo(Teacher.IMUser.Video);
            }
            NotifyOfPropertyChange(() => CanFullPantallaTeacherCamera);
        }


        /// <summary>
        /// Clearing both video slots in the full window frees the teacher element so the main view
        /// can take it back. Setting FullWindow to null re-enables the full-screen command, and
        /// from then on SetTeacherVideo targets the main view again.
        /// </summary>
        private void FullWindow_Closed(object sender, EventArgs e)
        {
            FullWindow.SetOnStageVideo(null);
            FullWindow.SetTeacherVideo(null);
            if (Teacher is not null && Teacher.IMUser is not null)
            {
                LessonClassView.SetTeacherVideo(Teacher.IMUser.Video);
            }
            FullWindow = null;
            NotifyOfPropertyChange(() => CanFullPantallaTeacherCamera);
        }

        /// <summary>
        /// Dispatcher.Invoke runs the close on the UI thread, so socket, timer and kick-off
        /// callbacks can call this from any thread. Closing raises Closed, which runs
        /// FullWindow_Closed and moves the video back to the main view.
        /// </summary>
        private void CloseFullWindow()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (FullWindow is not null && FullWindow.IsVisible)
                {
                    FullWindow.Close();
                }
            });
        }
        #endregion





        #region 老师激活 举手、杯子操作


        /// <summary>
        /// Hand raising can be switched on by room info in Init or by a HandUpAction message. When
        /// it is switched off while the student's hand is up, IsHandUp is cleared first and then
        /// HandUp is called. HandUp reads IsHandUp to pick the instruct, so this order makes it
        /// send the lower-hand message and the offline record.
        /// </summary>
        private bool _canHandUp;
        public bool CanHandUp
        {
            get { return _canHandUp; }
            set
            {
                if (_canHandUp == value)
                {
                    return;
                }
                _canHandUp = value;
                NotifyOfPropertyChange(() => CanHandUp);
                if (!value && IsHandUp)
                {
                    IsHandUp = false;
                    HandUp();
                }
            }
        }


        /// <summary>
        /// 是否执行点击举手操作
        /// </summary>
        private bool _isHandUp;
        /// <summary>
        /// HandUp reads this flag to decide between raising and lowering. Code that changes it must
        /// set it before calling HandUp.
        /// </summary>
        public bool IsHandUp
        {
            get { return _isHandUp; }
            set
            {
                if (_isHandUp == value)
                {
                    return;
                }
                _isHandUp = value;
                NotifyOfPropertyChange(() => IsHandUp);
            }
        }


        /// <summary>
        /// 点击举手
        /// </summary>
        public async void HandUp()
        {
            // Nothing happens unless server, own video user, lesson and login session are all
            // present. The socket message is sent first and is not undone if the web API call then
            // fails. A raised hand inserts a record and a lowered hand marks the record offline. A
            // null response or a code other than 1 shows an error, using the server's msg when
            // there is one.
            if (Server is not null && Server.MySelf is not null && Lesson is not null && LoginServer.Sessions is not null)
            {
                LanleNexSocket socket = LanleNexSocket.Socket;
                HandUpRequest handUpRequest = new HandUpRequest
                {
                    playerid = Server.MySelf.Id,
                    roomid = Lesson.id,
                    instruct = IsHandUp ? 10001 : 10002,//10001 开启举手    10002 关闭举手
                };
                socket.HandUp(handUpRequest);
                WebApiServer.Model.BaseResponse baseResponse = null;
                if (IsHandUp)
                {
                    baseResponse = await LearnServer.Server.InsertRaiseHandRecord(new RaiseHandRecordInsterRequest
                    {
                        lessonId = Lesson.id,
                        userId = LoginServer.Sessions.id,
                        userName = LoginServer.Sessions.nickname,
                    });
                }
                else
                {
                    baseResponse = await LearnServer.Server.OfflineRaiseHandRecord(Lesson.id, LoginServer.Sessions.id.ToString());
                }
                if (baseResponse is null || baseResponse.code != 1)
                {
                    await ShellViewModel.Shell.ShowErrorMessage(baseResponse is null ? LanguageConfiguration.GetStringResource("StrSysServerError") : baseResponse.msg);
                }
            }
        }

        /// <summary>
        /// 反馈
        /// </summary>
        /// <param name="param"></param>
        public void FeedBack(int param)
        {
            // The param value is forwarded unchanged as feedbacktype over the socket. Unlike
            // HandUp, nothing is recorded through the web API.
            if (Server is not null && Server.MySelf is not null && Lesson is not null)
            {
                LanleNexSocket socket = LanleNexSocket.Socket;
                FeedBackRequest feedBackRequest = new FeedBackRequest
                {
                    playerid = Server.MySelf.Id,
                    roomid = Lesson.id,
                    feedbacktype = param,
                };
                socket.FeedBack(feedBackRequest);
            }
        }
        #endregion

        #region 开麦 关麦 开摄像头 关摄像头 开扬声器 关扬声器


        /// <summary>
        /// The getter reads the server's live state, so the flag follows device changes.
        /// Server_PropertyChanged raises its notice when the server changes on its own. Only the
        /// microphone setter also tells the socket room about the change; CameraMute and
        /// SpeakerMute below only switch the local device.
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
                LanleNexSocket socket = LanleNexSocket.Socket;
                AudioMuteRequest request = new AudioMuteRequest
                {
                    IsMute = value,
                    playerid = Server.MySelf.Id,
                    roomid = Lesson.id
                };
                socket.MuteAudio(request);
                NotifyOfPropertyChange(() => AudioMute);
            }
        }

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
                NotifyOfPropertyChange(() => CameraMute);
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
                NotifyOfPropertyChange(() => SpeakerMute);
            }
        }


        #endregion



        #region Socket


        /// <summary>
        /// 连接Socket
        /// </summary>
        private void ConnectSocket()
        {
            try
            {
                // playerid is the video server's own user id. This is the same key DeviceUsers
                // uses, so other clients' join, leave and cup messages about this user can be
                // matched to video participants. A synchronous throw is logged and swallowed, so
                // the lesson carries on without socket features.
                LanleNexSocket socket = LanleNexSocket.Socket;
                InitRequest request = new InitRequest
                {
                    playerid = Server.MySelf.Id,
                    roomid = Lesson.id,
                    userid = LoginServer.Sessions.id.ToString(),
                    username = LoginServer.Sessions.nickname,
                    usertype = 0,
                    playerdevice = 5,
                };
                socket.ConnectAsync(request);
            }
            catch (Exception ep)
            {
                LogUtility.Error("LessonSmallClassViewModel.ConnectSocket Error", ep);
            }
        }


        /// <summary>
        /// 初始化Socket事件
        /// </summary>
        /// <param name="submit"></param>
        private void InitScoketEvent(bool submit = true)
        {
            // Each branch attaches or detaches the same nine method-group handlers on this
            // instance, so false removes exactly what true added. OnViewLoaded calls it with true
            // and Dispose with false. Calling it with true twice in a row would attach each
            // handler twice and run it twice per message.
            if (submit)
            {
                LanleNexSocket socketP = LanleNexSocket.Socket;
                {

                    socketP.PlaysEvent += PlaysAction;
                }

                LanleNexSocket socketJ = LanleNexSocket.Socket;
                {
                    socketJ.JoinEvent += JoinAction;
                }

                LanleNexSocket socketL = LanleNexSocket.Socket;
                {
                    socketL.LeaveEvent += LeaveAction;
                }

                LanleNexSocket socketC = LanleNexSocket.Socket;
                {
                    socketC.CUPEvent += CupAction;
                }

                LanleNexSocket socketCD = LanleNexSocket.Socket;
                {
                    socketCD.CountDownEvent += CountDownAction;
                }

                LanleNexSocket socketHu = LanleNexSocket.Socket;
                {
                    socketHu.HandUpEvent += HandUpAction;
                }

                LanleNexSocket socketPl = LanleNexSocket.Socket;
                {
                    socketPl.PlatFormEvent += PlatFormAction;
                }
                LanleNexSocket socketQ = LanleNexSocket.Socket;
                {
                    socketQ.QuestionEvent += QuestionAction;
                }
                LanleNexSocket socketH = LanleNexSocket.Socket;
                {
                    socketH.HtmlEvent += HtmlAction;
                }
            }
            else
            {
                LanleNexSocket socketP = LanleNexSocket.Socket;
                {
                    socketP.PlaysEvent -= PlaysAction;
                }

                LanleNexSocket socketJ = LanleNexSocket.Socket;
                {
                    socketJ.JoinEvent -= JoinAction;
                }

                LanleNexSocket socketL = LanleNexSocket.Socket;
                {
                    socketL.LeaveEvent -= LeaveAction;
                }

                LanleNexSocket socketC = LanleNexSocket.Socket;
                {
                    socketC.CUPEvent -= CupAction;
                }

                LanleNexSocket socketCD = LanleNexSocket.Socket;
                {
                    socketCD.CountDownEvent -= CountDownAction;
                }

                LanleNexSocket socketHu = LanleNexSocket.Socket;
                {
                    socketHu.HandUpEvent -= HandUpAction;
                }

                LanleNexSocket socketPl = LanleNexSocket.Socket;
                {
                    socketPl.PlatFormEvent -= PlatFormAction;
                }
                LanleNexSocket socketQ = LanleNexSocket.Socket;
                {
                    socketQ.QuestionEvent -= QuestionAction;
                }
                LanleNexSocket socketH = LanleNexSocket.Socket;
                {
                    socketH.HtmlEvent -= HtmlAction;
                }
            }
        }

        /// <summary>
        /// 玩家列表动作
        /// </summary>
        /// <param name="data"></param>
        private void PlaysAction(List<InitResponse> data)
        {
            // Only records whose PlayId is already a video participant are merged; others are
            // skipped. Unlike JoinAction, this copies the cup count from Cups each time,
            // overwriting the current count.
            foreach (var item in data)
            {
                if (!string.IsNullOrEmpty(item.PlayId) && DeviceUsers.ContainsKey(item.PlayId))
                {
                    Participant user = DeviceUsers[item.PlayId];
                    if (Cups != null)
                    {
                        // The numeric userId is matched as a string against the socket UserId. For
                        // example, userId 42 matches UserId "42".
                        var cup = Cups.FirstOrDefault(p => p.userId.ToString().Equals(item.UserId));
                        if (cup != null)
                        {
                            user.CupCount = cup.cupCount;
                        }
                    }
                    user.SocketUser = item;
                    user.IsSocketOnLine = true;
                }
            }
            // After the player list arrives, the room state from Init is replayed, so a student
            // who joins late still sees an open question (status 1) or an open H5 page (status 5).
            // All other statuses do nothing here.
            if (RoomInfo is not null)
            {
                switch (RoomInfo.status)
                {
                    case 1://课堂开始
                        // A question is replayed only if it is unanswered and has options, and it
                        // either has no time limit (limitTime <= 0) or is still inside its window.
                        // Example: limitTime 30 and createTime 10 s ago gives now < createTime +
                        // 30 s, so it is replayed; created 40 s ago, it is skipped.
                        if (RoomInfo.startQuestionRecord is not null && RoomInfo.startQuestionRecord.question is not null && !RoomInfo.startQuestionRecord.question.hasAnswer && RoomInfo.startQuestionRecord.question.optionList is not null && (RoomInfo.startQuestionRecord.question.limitTime <= 0 || (RoomInfo.startQuestionRecord.createTime.HasValue && DateTime.Now < RoomInfo.startQuestionRecord.createTime.Value.AddSeconds(RoomInfo.startQuestionRecord.question.limitTime))))
                        {
                            QuestionResponse response = new()
                            {
                                IsBegin = true,
                                questionid = RoomInfo.startQuestionRecord.questionId.ToString(),
                                time = RoomInfo.startQuestionRecord.question.limitTime == 0 || !RoomInfo.startQuestionRecord.createTime.HasValue ? -100 : RoomInfo.startQuestionRecord.question.limitTime - Convert.ToInt32((DateTime.Now - RoomInfo.startQuestionRecord.createTime.Value).TotalSeconds),
                                lessonid = RoomInfo.startQuestionRecord.lessonId.ToString(),
                            };
                            // Question types 0 and 2 share one answertype code. Types outside 0 to
                            // 3 leave answertype unset.
                            switch (RoomInfo.startQuestionRecord.question.type)
                            {
                                case 0:
                                case 2:
                                    response.answertype = 30001;
                                    break;
                                case 1:
                                    response.answertype = 30002;
                                    break;
                                case 3:
                                    response.answertype = 30003;
                                    break;
                            }

                            // Every option id is sent. Each correct option appends a comma plus
                            // its value (the description text for type 3, otherwise the id), and
                            // the Trim below strips the leading comma. For example, correct ids 7
                            // and 9 give "7,9".
                            List<string> options = new();
                            foreach (var item in RoomInfo.startQuestionRecord.question.optionList)
                            {
                                options.Add(item.id.ToString());
                                if (item.correctStatus == 1)
                                {
                                    response.correctanswer += "," + (RoomInfo.startQuestionRecord.question.type == 3 ? item.description : item.id.ToString());
                                }
                            }
                            response.optionids = options;
                            response.correctanswer = response.correctanswer.Trim(',');
                            // The rebuilt question goes through the same handler the socket
                            // question event uses.
                            QuestionAction(response);
                        }
                        break;
                    case 2://下课
                        break;
                    case 3://上台摄像头
                        break;
                    case 4://暂停
                        break;
                    case 5://互动H5
                        if (RoomInfo.startHtmlRecordDO is not null && !string.IsNullOrEmpty(RoomInfo.startHtmlRecordDO.htmlUrl))
                        {
                            // The stored H5 URL is replayed as an opening message, exactly as if
                            // the socket had just sent it.
                            HtmlAction(new()
                            {
                                IsBegin = true,
                                key = RoomInfo.startHtmlRecordDO.htmlUrl,
                            });
                        }
                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// 新成员进入动作
        /// </summary>
        /// <param name="data"></param>
        private void JoinAction(InitResponse data)
        {
            // Messages for players without a video participant are ignored. The cup count is
            // seeded from Cups only the first time a participant gets a socket record, so a rejoin
            // keeps cups added since then by CupAction.
            if (DeviceUsers.ContainsKey(data.PlayId))
            {
                Participant user = DeviceUsers[data.PlayId];
                if (user.SocketUser is null && Cups is not null)
                {
                    var cup = Cups.FirstOrDefault(p => p.userId.ToString().Equals(data.UserId));
                    if (cup is not null)
                    {
                        user.CupCount = cup.cupCount;
                    }
                }
                user.SocketUser = data;
                user.IsSocketOnLine = true;
            }
        }

        /// <summary>
        /// 玩家离开动作
        /// </summary>
        /// <param name="data"></param>
        private void LeaveAction(string data)
        {
            // The payload is the player id. Only the socket online flag is cleared; video presence
            // is tracked separately by ServerUserLeave.
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            if (DeviceUsers.ContainsKey(data))
            {
                DeviceUsers[data].IsSocketOnLine = false;
            }
        }


        /// <summary>
        /// 显示新杯子
        /// </summary>
        private bool _newCupShow;
        /// <summary>
        /// CupAction sets it for two seconds when the student earns a cup while the lesson screen
        /// is active and no full-screen window is open.
        /// </summary>
        public bool NewCupShow
        {
            get { return _newCupShow; }
            set
            {
                if (_newCupShow == value)
                {
                    return;
                }
                _newCupShow = value;
                NotifyOfPropertyChange(() => NewCupShow);
            }
        }


        /// <summary>
        /// 杯子获得者
        /// </summary>
        private string _newCupName;
        /// <summary>
        /// It is set once in OnViewLoaded from the logged-in user, so a cup awarded to this student
        /// always shows the student's own name and avatar.
        /// </summary>
        public string NewCupName
        {
            get { return _newCupName; }
            set
            {
                if (string.Equals(_newCupName, value))
                {
                    return;
                }
                _newCupName = value;
                NotifyOfPropertyChange(() => NewCupName);
            }
        }

        /// <summary>
        /// 杯子获得者头像
        /// </summary>
        private BitmapImage _newCupAvatar;
        public BitmapImage NewCupAvatar
        {
            get { return _newCupAvatar; }
            set
            {
                if (Equals(_newCupAvatar, value))
                {
                    return;
                }
                _newCupAvatar = value;
                NotifyOfPropertyChange(() => NewCupAvatar);
            }
        }


        /// <summary>
        /// 杯子操作
        /// </summary>
        /// <param name="data"></param>
        private async void CupAction(CupResponse data)
        {
            // A cup for this student plays a sound on the UI thread, then shows the award either
            // in the full-screen window or, if this screen is active, as a two-second overlay. A
            // cup for anyone else found in DeviceUsers adds one to their count. This student's own
            // CupCount is not incremented here.
            if (data is null || string.IsNullOrEmpty(data.playerid))
            {
                return;
            }
            if (Server is not null && Server.IsLogined && Server.MySelf is not null
                && data.playerid.Equals(Server.MySelf.Id))
            {
                if (LoginServer.Sessions is not null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        SoundPlayerUtility.SounePlayer.PlayWavAsync("Music\\Cup.mp3", false);
                    });
                }
                if (FullWindow is not null)
                {
                    FullWindow.ShowNewCup(NewCupName, NewCupAvatar);
                }
                else if (IsActive)
                {
                    ShellViewModel.Shell.TryActiveWindowView();
                    NewCupShow = true;
                    // In this async void handler the socket callback returns at this await. The
                    // overlay hides two seconds later.
                    await Task.Delay(2000);
                    NewCupShow = false;
                }
            }
            else if (DeviceUsers is not null && DeviceUsers.ContainsKey(data.playerid))
            {
                DeviceUsers[data.playerid].CupCount += 1;
            }
        }


        #endregion

        #region 倒计时部分


        /// <summary>
        /// 开始倒计时
        /// </summary>
        private bool _beginCountDown;
        /// <summary>
        /// It is true while a countdown runs. CountDownAction uses it to ignore a second start and
        /// to ignore an end when nothing is running.
        /// </summary>
        public bool BeginCountDown
        {
            get { return _beginCountDown; }
            set
            {
                if (_beginCountDown == value)
                {
                    return;
                }
                _beginCountDown = value;
                NotifyOfPropertyChange(() => BeginCountDown);
            }
        }


        /// <summary>
        /// 倒计时
        /// </summary>
        private TimeSpan _countDownTime;
        public TimeSpan CountDownTime
        {
            get { return _countDownTime; }
            set
            {
                if (TimeSpan.Equals(_countDownTime, value))
                {
                    return;
                }
                _countDownTime = value;
                NotifyOfPropertyChange(() => CountDownTime);
            }
        }


        /// <summary>
        /// 计时器1s等于1S
        /// </summary>
        private readonly TimeSpan OneS = TimeSpan.FromSeconds(1);

        /// <summary>
        /// There is one timer per countdown. It is created on start, and stopped, disposed and set
        /// to null either on an end message or when the time reaches zero.
        /// </summary>
        private System.Timers.Timer _countDownTimer;

        private System.Timers.Timer CountDownTimer
        {
            get { return _countDownTimer; }
            set
            {
                if (Equals(_countDownTimer, value))
                {
                    return;
                }
                _countDownTimer = value;
                NotifyOfPropertyChange(() => CountDownTimer);
            }
        }


        private void CountDownAction(CountDownResponse data)
        {
            // On a start, the full-screen window is closed so the countdown is visible. A time of
            // 0 or less returns before BeginCountDown is set, so no timer runs and the flag stays
            // false.
            if (data.IsBegin && !BeginCountDown)
            {
                CountDownTime = TimeSpan.FromSeconds(data.time);
                CloseFullWindow();
                if (data.time <= 0)
                {
                    return;
                }
                CountDownTimer = new System.Timers.Timer(1000);
                CountDownTimer.Elapsed += CountDownTimer_Elapsed;
                CountDownTimer.Start();
                // A start of 5 s or less plays the warning at once, because the tick handler only
                // checks for exactly 5 after subtracting. With time 4 the first tick already shows
                // 3.
                if (data.time <= 5)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        SoundPlayerUtility.SounePlayer.PlayWavAsync("Music\\FiveSecondsLeft.mp3", false);
                    });
                }
            }
            else if (!data.IsBegin && BeginCountDown)
            {//结束倒计时
                // The timer is stopped before it is disposed, and set to null so the null checks
                // show that no countdown timer exists.
                CountDownTimer?.Stop();
                CountDownTimer?.Dispose();
                CountDownTimer = null;
            }
            // This is set last. A start while one is running leaves it true, and an end while idle
            // leaves it false.
            BeginCountDown = data.IsBegin;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread once per second, and each
        /// tick removes one second. Example from 12 s: the seventh tick reaches 5 and plays the
        /// warning; the twelfth reaches 0 and stops the timer. The exact comparison to 5 works
        /// because the count starts at whole seconds and drops by whole seconds.
        /// </summary>
        private void CountDownTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            CountDownTime = CountDownTime.Subtract(OneS);

            if (CountDownTime.TotalSeconds == 5)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    SoundPlayerUtility.SounePlayer.PlayWavAsync("Music\\FiveSecondsLeft.mp3", false);
                });
            }

            // Clearing BeginCountDown here lets the next start message begin a new countdown.
            if (CountDownTime.TotalSeconds <= 0)
            {
                BeginCountDown = false;
                CountDownTimer?.Stop();
                CountDownTimer?.Dispose();
                CountDownTimer = null;
            }
        }

        #endregion

        /// <summary>
        /// Only messages whose playerid is "-100" change CanHandUp: instruct 10001 enables it and
        /// any other value disables it, and disabling lowers a raised hand through the CanHandUp
        /// setter. Any message that arrives while hand raising is enabled, from any player, closes
        /// the full-screen window.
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
        private void PlatFormAction(PlatFormResponse data)
        {
        }

        /// <summary>
        /// It sends the element to the full-screen window when one is open, otherwise to the main
        /// view, so callers never need to know which one holds the teacher video.
        /// </summary>
        private void SetTeacherVideo(FrameworkElement frameworkElement)
        {
            if (FullWindow is not null)
            {
                FullWindow.SetTeacherVideo(frameworkElement);
            }
            else
            {
                LessonClassView.SetTeacherVideo(frameworkElement);
            }
        }

        #region 问答、H5 页面操作

        private void QuestionAction(QuestionResponse data)
        {
        }

        /// <summary>
        /// It is true only while an H5 address is set and the lesson screen is active. OnActivate
        /// and OnDeactivate switch it, while HtmlAddress keeps the URL.
        /// </summary>
        private bool _hasHtml;
        /// <summary>
        /// 是否有H5
        /// </summary>
        public bool HasHtml
        {
            get { return _hasHtml; }
            set
            {
                if (_hasHtml == value)
                {
                    return;
                }
                _hasHtml = value;
                NotifyOfPropertyChange(() => HasHtml);
            }
        }

        private string _htmlAddress;
        public string HtmlAddress
        {
            get { return _htmlAddress; }
            set
            {
                if (string.Equals(_htmlAddress, value))
                {
                    return;
                }
                _htmlAddress = value;
                NotifyOfPropertyChange(() => HtmlAddress);
            }
        }

        private void HtmlAction(HtmlResponse data)
        {
            // Opening a page first brings the lesson window forward, with full screen closed,
            // whichever display path is used below.
            if (data.IsBegin)
            {
                CloseFullWindow();
                ShellViewModel.Shell.TryActiveWindowView();
            }
            // When both installer checks pass, the page is shown inside the app: the address is
            // stored, or cleared on a close message, and HasHtml turns on only if the screen is
            // active. OnActivate shows a stored address later.
            if (MicrosoftEdgeWebView2Installer.IsInstalled && NetFrameworkInstaller.IsInstalled)
            {
                lock (this)
                {
                    HtmlAddress = data.IsBegin ? data.key : string.Empty;
                }
                HasHtml = IsActive && data.IsBegin;//只有当课堂Window处于激活状态且是H5时  才浏览H5
            }
            else
            {
                // Without those components, an opening message launches the page in the system
                // browser instead, and a close message only brings the lesson window back to the
                // front.
                if (data.IsBegin)
                {
                    try
                    {
                        // Only absolute http or https URIs are launched. A relative path or any
                        // other scheme opens nothing. UseShellExecute must be true on .NET Core
                        // for a URL to open in the default browser.
                        if (Uri.TryCreate(data.key, UriKind.Absolute, out Uri htmlUri)
                            && (htmlUri.Scheme == Uri.UriSchemeHttp || htmlUri.Scheme == Uri.UriSchemeHttps))
                        {
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(data.key) { UseShellExecute = true });
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtility.Error("浏览器打开互动H5失败", ex);
                    }
                }
                else
                {
                    ShellViewModel.Shell.TryActiveWindowView();
                }
            }
        }

        /// <summary>
        /// 关闭H5
        /// </summary>
        public void CloseHtml()
        {
            // Clearing the address as well stops OnActivate from reopening the page.
            HtmlAddress = string.Empty;
            HasHtml = false;
        }


        /// <summary>
        /// 页面激活
        /// </summary>
        protected override void OnActivate()
        {
            // An H5 page that arrived while the screen was inactive is shown once the screen
            // becomes active again.
            base.OnActivate();
            if (!string.IsNullOrEmpty(HtmlAddress))
            {
                HasHtml = true;//只有当课堂Window处于激活状态且是H5时  才浏览H5
            }
        }
        /// <summary>
        /// 页面不激活
        /// </summary>
        protected override void OnDeactivate()
        {
            // The page is hidden but HtmlAddress is kept, so OnActivate can restore it.
            base.OnDeactivate();
            if (HasHtml)
            {
                HasHtml = false;
            }
        }
        #endregion

        private LessonClassView _lessonClassView;

        private LessonClassView LessonClassView
        {
            get { return _lessonClassView; }
            set
            {
                if (Equals(_lessonClassView, value))
                {
                    return;
                }
                _lessonClassView = value;
                NotifyOfPropertyChange(() => LessonClassView);
            }
        }

        /// <summary>
        /// The order matters. EnterLessonTime is reset so an early close saves no attendance.
        /// CanBack stays false until InitServer finishes or fails. Socket handlers are attached
        /// before InitServer connects the socket. DeviceUsers must exist before any server or
        /// socket callback uses it. Init is async void, so it runs up to its first await and the
        /// last two lines then run before the web API replies.
        /// </summary>
        protected override void OnViewLoaded()
        {
            EnterLessonTime = DateTime.MinValue;
            base.OnViewLoaded();
            LessonClassView = View as LessonClassView;
            CanBack = false;
            InitScoketEvent(true);
            Bootstrapper.StartMouseMove();
            Server.PropertyChanged += Server_PropertyChanged;
            DeviceUsers = new();
            Init();
            NewCupAvatar = LoginViewModel.AvatarImage;
            NewCupName = LoginServer.Sessions.nickname;
        }

        /// <summary>
        /// It stops following server property changes. If the student actually entered
        /// (EnterLessonTime set), it saves an attendance record and then lowers a raised hand.
        /// Example: entered at 10:00:00 and closed at 10:25:30 gives duration 1530. isLeave is true
        /// when the lesson has no end time or ends later than now. Because of the await,
        /// StopMouseMove and base.OnClose run only after the save completes.
        /// </summary>
        protected override async void OnClose()
        {
            Server.PropertyChanged -= Server_PropertyChanged;
            if (LoginServer.Sessions is not null && Lesson is not null)
            {
                DateTime enterTime = EnterLessonTime;
                if (enterTime != DateTime.MinValue)
                {
                    DateTime minTime = DateTime.Now;
                    StudentLessonRequest addStudentLessonEntity = new()
                    {
                        device = "Win",
                        duration = Convert.ToInt32((minTime - enterTime).TotalSeconds),
                        isLeave = !Lesson.end_time.HasValue || Lesson.end_time.Value > minTime,
                        lessonId = Lesson.id,
                        studentId = LoginServer.Sessions.id,
                    };
                    await LearnServer.Server.SaveStudentLesson(addStudentLessonEntity);

                    if (CanHandUp && IsHandUp)
                    {
                        IsHandUp = false;
                        HandUp();
                    }
                }
            }
            Bootstrapper.StopMouseMove();
            base.OnClose();
        }

        /// <summary>
        /// Init fills it from the web API. PlaysAction reads it to replay an open question or H5
        /// page.
        /// </summary>
        private CourseRoomInfo _roomInfo;
        private CourseRoomInfo RoomInfo
        {
            get { return _roomInfo; }
            set
            {
                if (object.Equals(_roomInfo, value))
                {
                    return;
                }
                _roomInfo = value;
                NotifyOfPropertyChange(() => RoomInfo);
            }
        }

        /// <summary>
        /// Init loads the lesson's cup records. PlaysAction and JoinAction use them to seed each
        /// participant's starting cup count.
        /// </summary>
        private List<RecordCup> _cups;
        private List<RecordCup> Cups
        {
            get { return _cups; }
            set
            {
                if (object.Equals(_cups, value))
                {
                    return;
                }
                _cups = value;
                NotifyOfPropertyChange(() => Cups);
            }
        }

        /// <summary>
        /// It applies the configured devices and wires the server callbacks. These are assignments,
        /// so they replace any earlier handlers rather than adding to them. It then tries to log in
        /// up to three times, one second apart. Only after a successful login does it start
        /// devices, play video, connect the socket and mark the entry time.
        /// </summary>
        private async void InitServer()
        {
            Server.SetDevice(AppConfig.Config.Devices.Microphone,
                            AppConfig.Config.Devices.Speaker,
                            AppConfig.Config.Devices.Camera,
                            AppConfig.Config.Devices.Filpping);
            Server.UserEnterEvent = new Action<IEnumerable<IUser>>(ServerUserEnter);
            Server.UserLeaveEvent = new Action<IEnumerable<IUser>>(ServerUserLeave);
            Server.StreamReceivedEvent = new Action(StreamReceived);
            // When the server kicks the user off, full screen is closed first so the error, with
            // its back action, is visible on the main shell.
            Server.KickOffEvent = (str) =>
            {
                CloseFullWindow();
                ShellViewModel.Shell.ShowErrorMessageNeedBack(string.IsNullOrEmpty(str) ? "StrVideoServerLogout" : str);
            };


            int logincount = 0;
            while (!Server.IsLogined)
            {
                logincount++;
                //登录
                await Server.Login(LoginServer.Sessions.id.ToString(),
                                    LoginServer.Sessions.nickname,
                                    Lesson.meeting_room_number,
                                    Lesson.meeting_room_password,
                                    RoomCallType.Auto,
                                    "student");
                // Example: attempts 1 and 2 fail and each waits one second. Attempt 3 fails,
                // logincount 3 > 2, so the error is shown and Back is re-enabled without starting
                // any device.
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
            PlayVideos();
            ConnectSocket();
            EnterLessonTime = DateTime.Now;
            CanBack = true;
        }

        /// <summary>
        /// The steps run as a chain: room info (which also sets CanHandUp from handStatus 1), then
        /// cup records, then InitServer. A null response or a code other than 1 at either step
        /// shows an error with a back action and stops the chain, so the student never joins the
        /// video meeting. InitServer is async void and is not awaited.
        /// </summary>
        private async void Init()
        {
            var roomInfoResponse = await LearnServer.Server.GetCourseRoomInfo(Lesson.id, LoginServer.Sessions.id.ToString());
            if (roomInfoResponse is null || roomInfoResponse.code != 1)
            {
                ShellViewModel.Shell.ShowErrorMessageNeedBack(roomInfoResponse is null ? LanguageConfiguration.GetStringResource("StrSysGetRoomInfoFail") : roomInfoResponse.msg);
                return;
            }
            RoomInfo = roomInfoResponse.data;
            CanHandUp = RoomInfo.handStatus == 1;
            var cupResponse = await LearnServer.Server.GetCupRecord(Lesson.id);
            if (cupResponse is null || cupResponse.code != 1)
            {
                ShellViewModel.Shell.ShowErrorMessageNeedBack(cupResponse is null ? LanguageConfiguration.GetStringResource("StrSysServerError") : cupResponse.msg);
                return;
            }
            Cups = cupResponse.data;
            InitServer();
        }

        /// <summary>
        /// It forwards the server's own mute changes to the bound flags. The case strings must
        /// match the IServer property names exactly, or the change is silently ignored.
        /// </summary>
        private void Server_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsMicrophoneMute":
                    NotifyOfPropertyChange(() => AudioMute);
                    break;
                case "IsMyCameraMute":
                    NotifyOfPropertyChange(() => CameraMute);
                    break;
                case "IsSpeakerMute":
                    NotifyOfPropertyChange(() => SpeakerMute);
                    break;
            }
        }

        /// <summary>
        /// It starts true, is cleared in OnViewLoaded and is set again once InitServer logs in or
        /// gives up, so Back cannot be used in the middle of setup.
        /// </summary>
        private bool _canBack = true;
        public bool CanBack
        {
            get { return _canBack; }
            set
            {
                if (_canBack == value)
                {
                    return;
                }
                _canBack = value;
                NotifyOfPropertyChange(() => CanBack);
            }
        }

        public void Back()
        {
            ShellViewModel.Shell.GoBack();
        }

        /// <summary>
        /// The steps run in order: log out of the video server, drop the lesson and teacher,
        /// unsubscribe this instance's socket handlers before disposing the shared socket, then
        /// release the cached data and DeviceUsers. After this, PlayVideos returns early because
        /// its null checks fail.
        /// </summary>
        public void Dispose()
        {
            Server.Logout();
            Lesson = null;
            Teacher = null;
            InitScoketEvent(false);
            LanleNexSocket.Socket.Dispose();
            Cups = null;
            RoomInfo = null;
            DeviceUsers = null;
            GC.Collect();
        }
    }
}
