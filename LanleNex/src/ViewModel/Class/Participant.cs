/*
 * Represents one class participant for binding, joining an IM user (IUser) and a SocketIO user
 * (InitResponse) with per-participant flags such as cup count, stage, self and online states. The
 * IMUser setter moves the PropertyChanged subscription from the old user to the new one.
 * Value_PropertyChanged turns that user's mute changes into IsAudioMute and IsVideoMute
 * notifications, which are computed from IMUser.
 */
using IMSocket.Model;
using IStreamCommunication;
using System.ComponentModel;
using Theme;

namespace LanleNex.ViewModel.Class
{
    /// <summary>
    /// 参与者
    /// </summary>
    public class Participant:PropertyChangedBase
    {
        #region 视频用户

        private IUser imUser;

        /// <summary>
        /// IM上课用户
        /// </summary>
        public IUser IMUser
        {
            get { return imUser; }
            set
            {
                if (Equals(imUser, value))
                    return;
                // Unsubscribing the outgoing user stops its later changes from reaching this
                // participant.
                if (imUser != null)
                {
                    imUser.PropertyChanged -= Value_PropertyChanged;
                }
                imUser = value;
                // Both mute flags are raised because they now read from the new user, or report
                // muted when it is null.
                OnPropertyChanged(nameof(IsAudioMute));
                OnPropertyChanged(nameof(IsVideoMute));
                OnPropertyChanged(nameof(IMUser));
                if (value != null)
                {
                    value.PropertyChanged += Value_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Only the two mute properties are forwarded; any other change on the IM user is ignored
        /// here.
        /// </summary>
        private void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IMUser.IsAudioMute):
                    OnPropertyChanged(nameof(IsAudioMute));
                    break;
                case nameof(IMUser.IsVideoMute):
                    OnPropertyChanged(nameof(IsVideoMute));
                    break;
            }
        }


        #endregion

        private InitResponse _socketUser;

        /// <summary>
        /// SocketIO上课用户
        /// </summary>
        public InitResponse SocketUser
        {
            get { return _socketUser; }
            set
            {
                if (Equals(_socketUser, value))
                    return;
                _socketUser = value;
                OnPropertyChanged("SocketUser");
            }
        }

        /// <summary>
        /// Starts at 0; like the other flags, it notifies only when the value actually changes.
        /// </summary>
        private int cupCount = 0;

        /// <summary>
        /// 杯数
        /// </summary>
        public int CupCount
        {
            get { return cupCount; }
            set
            {
                if (cupCount == value)
                    return;
                cupCount = value;
                OnPropertyChanged("CupCount");
            }
        }

        private bool isOnstage = false;

        /// <summary>
        /// 上台
        /// </summary>
        public bool IsOnStage
        {
            get { return isOnstage; }
            set
            {
                if (isOnstage == value)
                    return;
                isOnstage = value;
                OnPropertyChanged("IsOnStage");
            }
        }

        private bool isme = false;
        /// <summary>
        /// 自己
        /// </summary>
        public bool IsMe
        {
            get { return isme; }
            set
            {
                if (isme == value)
                    return;
                isme = value;
                OnPropertyChanged("IsMe");
            }
        }

        /// <summary>
        /// 是否静音
        /// </summary>
        public bool IsAudioMute => IMUser==null || IMUser.IsAudioMute;

        /// <summary>
        /// 摄像头是否静音
        /// </summary>
        public bool IsVideoMute => IMUser==null || IMUser.IsVideoMute;

        /// <summary>
        /// IsOnLine and IsSocketOnLine are separate flags set from outside; neither is derived from
        /// IMUser or SocketUser.
        /// </summary>
        private bool isOnline;
        /// <summary>
        /// 是否在线
        /// </summary>
        public bool IsOnLine
        {
            get { return isOnline; }
            set
            {
                if (isOnline == value)
                    return;
                isOnline = value;
                OnPropertyChanged(nameof(IsOnLine));
            }
        }

        private bool _IsSocketOnLine;
        /// <summary>
        /// SocketUser User是否在线
        /// </summary>
        public bool IsSocketOnLine
        {
            get { return _IsSocketOnLine; }
            set
            {
                if (_IsSocketOnLine == value)
                    return;
                _IsSocketOnLine = value;
                OnPropertyChanged(nameof(IsSocketOnLine));
            }
        }
    }
}
