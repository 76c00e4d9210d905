/*
 * Holds one room participant as a bindable object: each property raises PropertyChanged only when
 * its value really changes. When the Video property is given a new control, the old control is
 * detached from its Decorator or Panel parent on the UI thread. A static helper joins participant
 * names into one comma-separated string.
 */
using CommonUtility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace IStreamCommunication
{
    /// <summary>
    /// 用户信息对象
    /// </summary>
    public abstract class IUser : INotifyPropertyChanged
    {
        #region 参数

        private string _Id;
        private string _Name;
        private int _DeviceType;
        private bool _HighQualityVideo;
        private bool _IsAudioMute;
        private bool _IsVideoMute;
        private bool _IsMySelf;
        /// <summary>
        /// Holds the participant's video control, written only through the Video property so a
        /// replaced control is always detached first.
        /// </summary>
        private FrameworkElement video;
        private bool _HaveStream;
        #endregion 参数

        #region 通用方法
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 用户ID
        /// </summary>
        public string Id
        {
            get => _Id;
            set
            {
                // Ordinal comparison: a change in letter case still counts as a new Id and raises
                // a notification.
                if (string.Equals(_Id, value, System.StringComparison.Ordinal)) return;
                _Id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string Name
        {
            get => _Name;
            set
            {
                if (string.Equals(_Name, value, StringComparison.Ordinal)) return;
                _Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// 用户类型：iODM服务器：2=客户端 6=mcu；TRTC服务器：0=web端 1=小程序 2=电脑客户端 3=其他 4=demo 5=ios手机 6=安卓手机 7=微信 8=网页 9=纯音频 254=旧版本 255=智能设备
        /// </summary>
        public int DeviceType
        {
            get => _DeviceType;
            set
            {
                if (_DeviceType == value) return;
                _DeviceType = value;
                OnPropertyChanged(nameof(DeviceType));
            }
        }

        /// <summary>
        ///《当前版本暂时不支持设置》 
        /// true 表示该流为大流，分辨率 640 * 480，建议码率550kbps
        /// false 表示该流为小流，分辨率 352 * 288，建议码率150kbps
        /// </summary>
        public bool HighQualityVideo
        {
            get => _HighQualityVideo;
            set
            {
                if (_HighQualityVideo == value) return;
                _HighQualityVideo = value;
                OnPropertyChanged(nameof(HighQualityVideo));
            }
        }

        /// <summary>
        /// 音频订阅状态
        /// true表示视音频均静音，可通过MuteSpeaker取消
        /// </summary>
        public bool IsAudioMute
        {
            get => _IsAudioMute; 
            set
            {
                if (_IsAudioMute == value) return;
                _IsAudioMute = value;
                OnPropertyChanged(nameof(IsAudioMute));
            }
        }

        /// <summary>
        /// 视频订阅状态
        /// true表示视频频静音，可通过MuteVideo取消
        /// </summary>
        public bool IsVideoMute
        {
            get => _IsVideoMute; 
            set
            {
                if (_IsVideoMute == value) return;
                _IsVideoMute = value;
                OnPropertyChanged(nameof(IsVideoMute));
            }
        }

        /// <summary>
        /// 是本机用户
        /// </summary>
        public bool IsMySelf
        {
            get => _IsMySelf; set
            {
                if (_IsMySelf == value) return;
                _IsMySelf = value;
                OnPropertyChanged(nameof(IsMySelf));
            }
        }

        /// <summary>
        /// 视频控件
        /// </summary>
        public System.Windows.FrameworkElement Video
        {
            get => video; set
            {
                // The outgoing control is detached only when it differs from the new one; a
                // notification is raised even when the same control is assigned again.
                if (video!=value) RemoveFromParent(video);
                video = value;
                OnPropertyChanged(nameof(Video));
            }
        }


        /// <summary>
        /// 是否有流
        /// </summary>
        public virtual bool HaveStream
        {
            get => _HaveStream;
            protected set
            {
                if (_HaveStream == value) return;
                _HaveStream = value;
                OnPropertyChanged(nameof(HaveStream));
            }
        }

        /// <summary>
        /// 将父对象中的控件移除
        /// </summary>
        /// <param name="frameworkElement"></param>
        public static void RemoveFromParent(System.Windows.FrameworkElement frameworkElement)
        {
            // Returns at once for null or for a control that has no parent, so it can be called on
            // any former Video value.
            if (frameworkElement == null || frameworkElement.Parent == null) return;
            // Parent changes must run on the dispatcher thread of the UI, so the removal is sent
            // there through Application.Current.Dispatcher and waits until it finishes.
            System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                // A Decorator such as Border holds a single child, so clearing Child detaches the
                // control.
                if (frameworkElement.Parent is Decorator decorator)
                {
                    decorator.Child = null;
                }
                else if (frameworkElement.Parent is Panel panel)
                {
                    // Parents of other kinds, such as a ContentControl, fall through both checks
                    // and keep the control.
                    panel.Children.Remove(frameworkElement);
                }
            }));
        }
        #endregion 通用方法

        public static string IEmumerableUserToNameString(IEnumerable<IUser> users)
        {
            // Null input gives an empty string, the same result as an empty list.
            if (users == null) return string.Empty;
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var user in users )
            {
                // Participants named StrScreen are left out; e.g. names A, Screen and B give
                // "A,B".
                if (!IServer.StrScreen.Equals(user.Name))
                {
                    stringBuilder.Append(user.Name);
                    stringBuilder.Append(',');
                }
            }

            // Every appended name is followed by a comma, so trailing commas are trimmed from the
            // end; an empty or all-Screen list gives an empty string.
            return stringBuilder.ToString().TrimEnd(',');
        }


    }


}
