/*
 * Runs a student's session in a big-class video lesson. When the view loads, it configures the
 * streaming server's devices and routes server callbacks to the view. It then logs into the
 * lesson's room and shows and plays the default stream. The teacher video element is moved between
 * the embedded view and a separate full-screen window. A participant list is rebuilt from the
 * server's users, filtered by a search text. Dispose logs out of the server and clears the lesson,
 * video and text state.
 */
using LanleNex.Configuration.AppConfiguration;
using LanleNex.View.Class;
using IStreamCommunication;
using Stylet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using WebApiServer;
using WebApiServer.Model;

namespace LanleNex.ViewModel.Class
{
    public class LessonBigClassViewModel : Screen, IDisposable
    {
        private IServer server;
        public IServer Server
        {
            get { return server; }
            set
            {
                if (Equals(server, value)) return;
                server = value;
                OnPropertyChanged(nameof(Server));
            }
        }
        private Lesson lesson;
        public Lesson Lesson
        {
            get { return lesson; }
            set
            {
                if (Equals(lesson, value)) return;
                lesson = value;
                OnPropertyChanged(nameof(Lesson));
            }
        }
        private LessonBigClassView classView;
        private LessonBigClassView ClassView
        {
            get { return classView; }
            set
            {
                if (Equals(classView, value)) return;
                classView = value;
                OnPropertyChanged(nameof(ClassView));
            }
        }
        private FrameworkElement videoElement;
        private FrameworkElement FE
        {
            get { return videoElement; }
            set
            {
                if (Equals(videoElement, value)) return;
                videoElement = value;
                OnPropertyChanged(nameof(FE));
            }
        }
        private List<IUser> userList;
        public List<IUser> UserList
        {
            get { return userList; }
            set
            {
                if (Equals(userList, value)) return;
                userList = value;
                OnPropertyChanged(nameof(UserList));
            }
        }

        private bool canBack = true;
        public LessonBigClassViewModel() : base()
        { }
        public bool CanBack
        {
            get => canBack;
            set
            {
                if (canBack == value)
                {
                    return;
                }
                canBack = value;
                OnPropertyChanged(nameof(CanBack));
            }
        }
        private string sendMessage = "";
        private bool isSpectator;

        public bool IsSpectator
        {
            get => isSpectator;
            set
            {
                if (isSpectator == value)
                {
                    return;
                }
                isSpectator = value;
                OnPropertyChanged(nameof(IsSpectator));
            }
        }

        public void Back()
        {
            ShellViewModel.Shell.GoBack();
        }

        protected override async void OnViewLoaded()
        {
            // True only when the lesson's spectator id list contains the logged-in session id; a
            // null lesson or null list gives false.
            IsSpectator = Lesson != null && Lesson.spectator_student_id_list != null && Lesson.spectator_student_id_list.Contains(LoginServer.Sessions.id);
            base.OnViewLoaded();
            ClassView = View as LessonBigClassView;
            Bootstrapper.StartMouseMove();
            // Back navigation is blocked from here until login and stream setup have finished and
            // CanBack is set true again.
            CanBack = false;

            var conf = AppConfig.Config.Devices;
            Server.SetDevice(conf.Microphone, conf.Speaker, conf.Camera, conf.Filpping);
            // These handlers are assigned rather than added, so each replaces whatever handler the
            // server held before. They call ClassView directly, which is why ClassView is set
            // before this point.
            Server.IMMessageEvent = (u, s) =>
            {
                ClassView.ShowMessage(u.Name, s);
            };
            Server.UserChangedEvent = () =>
            {
                SearchUser();
            };
            Server.UserEnterEvent = users =>
            {
                ClassView.ShowUserEnterOrLeave(IUser.IEmumerableUserToNameString(users), true);
            };
            Server.UserLeaveEvent = users =>
            {
                ClassView.ShowUserEnterOrLeave(IUser.IEmumerableUserToNameString(users), false);
            };
            Server.KickOffEvent = (str) =>
            {
                // A null or empty kick-off reason falls back to the resource key, so a message is
                // still shown.
                ShellViewModel.Shell.ShowErrorMessageNeedBack(string.IsNullOrEmpty(str) ? "StrVideoServerLogout" : str);
            };
            // Login is awaited before the speaker and stream start. The session id is used as the
            // user id, and the lesson id and password select the room.
            await Server.Login(LoginServer.Sessions.id.ToString(), LoginServer.Sessions.nickname, Lesson.id, Lesson.meeting_room_password, IStreamCommunication.RoomCallType.BigCall, "student");
            Server.StartSpeaker();

            // The default stream, looked up with null, supplies both the displayed control and the
            // played stream. The control is kept in FE so it can later be moved into the full
            // window and back.
            FE = Server.GetVideoControl(Server.GetDefaultStream(null));
            ClassView.SetVideo(FE);
            Server.StartPlayStream(Server.GetDefaultStream(null));

            CanBack = true;
            // Builds the initial participant list once the room has been joined.
            SearchUser();
        }
        protected override void OnClose()
        {
            Bootstrapper.StopMouseMove();
            base.OnClose();
        }

        private FullPantallaCamera fullWindow;
        private FullPantallaCamera FullWindow
        {
            get => fullWindow;
            set
            {
                if (Equals(fullWindow, value)) return;
                fullWindow = value;
                OnPropertyChanged(nameof(CanShowFullWindow));
                OnPropertyChanged(nameof(FullWindow));
            }
        }
        /// <summary>
        /// Stylet uses this as the guard for ShowFullWindow; the FullWindow setter raises it so the
        /// button disables while a window is open.
        /// </summary>
        public bool CanShowFullWindow => FullWindow == null;
        public void ShowFullWindow()
        {
            FullWindow = new FullPantallaCamera(Lesson.name) { OnStageUser = null };
            if (ShellViewModel.Shell.View is Window win)
            {
                FullWindow.Owner = win;
            }
            FullWindow.Closed += FullWindow_Closed;
            // The element is detached from the view first, because a WPF element can have only one
            // parent at a time.
            ClassView.SetVideo(null);
            FullWindow.SetTeacherVideo(FE);
            FullWindow.Show();
        }

        private void FullWindow_Closed(object sender, EventArgs e)
        {
            // Reverses ShowFullWindow: releases the element from the window before giving it back
            // to the view, then clears FullWindow so CanShowFullWindow becomes true again.
            FullWindow.SetTeacherVideo(null);
            ClassView.SetVideo(FE);
            FullWindow = null;
        }

        public void Dispose()
        {
            Server.Logout();
            Lesson = null;
            FE = null;
            UserList = null;
            SendMessage = string.Empty;
            SearchText = string.Empty;
        }

        public string SendMessage
        {
            get { return sendMessage; }
            set
            {
                if (string.Equals(sendMessage, value, StringComparison.Ordinal)) return;
                sendMessage = value;
                // Raising CanSend refreshes the Send guard whenever the text changes.
                OnPropertyChanged(nameof(CanSend));
                OnPropertyChanged(nameof(SendMessage));
            }
        }

        public bool CanSend => !string.IsNullOrEmpty(SendMessage);

        public void Send()
        {
            // The text is cleared only when the server reports success, so a failed message stays
            // in the box.
            if (Server.SendMessage(SendMessage))
            {
                SendMessage = "";
            }
        }

        private string searchText;
        private bool issearching;
        private bool searchPending;
        public string SearchText
        {
            get { return searchText; }
            set
            {
                if (string.Equals(searchText, value, StringComparison.Ordinal)) return;
                searchText = value;
                OnPropertyChanged(nameof(SearchText));
                // Every change to the search text triggers a new filtering pass.
                SearchUser();
            }
        }
        /// <summary>
        /// Overlapping calls are coalesced: a call made during a search only sets searchPending,
        /// and the finished search reruns once. For example, three keystrokes during one pass cause
        /// a single extra pass that uses the latest searchText.
        /// </summary>
        public async void SearchUser()
        {
            if (issearching) { searchPending = true; return; }
            // The snapshot of server users is taken on the calling thread, and users named
            // "Screen" are excluded.
            List<IUser> users = Server.UserList.Where(p => !"Screen".Equals(p.Name)).ToList();
            var spectators = Lesson?.spectator_student_id_list;
            issearching = true;
            await Task.Run(() =>
            {
                // Users whose Id does not parse as a long are kept; parsed ids found in the
                // spectator list are removed.
                if(spectators!=null) users= users.Where(p => !long.TryParse(p.Id, out long d) || !spectators.Contains(d)).ToList();
                // searchText is read inside the task, so the latest value is used. The match is an
                // ordinal, case-sensitive substring test on Name.
                users = string.IsNullOrEmpty(searchText) ? users : users.Where(p => p.Name.Contains(searchText)).ToList();
            });
            UserList = users;
            OnPropertyChanged(nameof(UserList));
            issearching = false;
            if (searchPending)
            {
                searchPending = false;
                SearchUser();
            }
        }
    }
}
