/*
 * View model for the device settings screen. When the view loads it takes the shared server from
 * Bootstrapper, fills the speaker, microphone and camera lists from it, applies the configured
 * device ids to the server, and restores the selections by id. Picking a device stops any running
 * test, stores the id in the in-memory configuration, pushes it to the server and restarts the
 * test. Each test toggle calls a Start helper that runs only when the toggle is on and a device is
 * selected. Back turns every test off, saves the configuration and navigates to the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanleNex.Configuration;
using LanleNex.View.AppConfig;
using CommonUtility;
using IStreamCommunication;
using NAudio.Wave;
using Stylet;

namespace LanleNex.ViewModel.AppConfig
{
    /// <summary>
    /// The device setters and the Filpping setter call Server directly, and the camera helpers use
    /// SettingView, so both must have been set by OnViewLoaded first.
    /// </summary>
    public class DeviceSettingViewModel : Screen
    {
        private IServer server;
        private DeviceSettingView settingView;
        private bool isEnabled = true;
        public IServer Server
        {
            get => server;
            set
            {
                if (Equals(server, value))
                {
                    return;
                }

                server = value;
                // SpeakerVolume is read from the server, so a new server means a new volume value
                // for the binding.
                this.OnPropertyChanged(nameof(SpeakerVolume));
                this.OnPropertyChanged(nameof(Server));
            }
        }

        /// <summary>
        /// 设备设置视图
        /// </summary>
        private DeviceSettingView SettingView
        {
            get => settingView;
            set
            {
                if (Equals(settingView, value))
                {
                    return;
                }

                settingView = value;
                this.OnPropertyChanged(nameof(SettingView));
            }
        }

        /// <summary>
        /// 加载完成触发事件
        /// </summary>
        protected override void OnViewLoaded()
        {
            //获取当前正在使用的客户端(小鱼)接口
            Server = Bootstrapper.XYServer;
            base.OnViewLoaded();

            // The cast yields null when the attached view is not a DeviceSettingView.
            SettingView = base.View as DeviceSettingView;

            var speakers = Server.GetSpeakerDevices();
            // A null result from the server becomes an empty list, so the bound speaker list is
            // never null after loading.
            if (speakers != null)
            {
                // Logs the server's speaker count next to the NAudio output device count so the
                // two can be compared.
                LogUtility.Info($"小鱼获取扬声器设备数量：{speakers.Length}；Naudio获取扬声器设备数量：{WaveOut.DeviceCount}");
                Speakers = speakers.ToList();
            }
            else
            {
                Speakers = new List<Device>();
            }
            var microphones = Server.GetAudioDevices();
            if (microphones != null)
            {
                // Same comparison for input devices, using the NAudio WaveIn device count.
                LogUtility.Info($"小鱼获取麦克风设备数量：{microphones.Length}；Naudio获取麦克风设备数量：{WaveIn.DeviceCount}");
                Microphones = microphones.ToList();
            }
            else
            {
                Microphones = new List<Device>();
            }
            var cameras = Server.GetCameraDevices();
            // With no camera result, Cameras keeps its earlier value, which is null on the first
            // load; the null check before restoring the camera covers that case.
            if (cameras != null)
            {
                Cameras = cameras.ToList();
            }

            // The configured ids are handed to the server as stored, before the code checks
            // whether they exist in the device lists.
            var device = AppConfiguration.AppConfig.Config.Devices;

            //使用配置中的设备节点上下文
            Server.SetDevice(device.Microphone, device.Speaker, device.Camera, device.Filpping);

            //刷新设备选项
            if (!string.IsNullOrEmpty(device.Speaker) && Speakers != null)
            {
                // Assigns the backing field rather than the property, so restoring does not stop
                // tests, rewrite the configuration or call the server again; an id not in the list
                // leaves the selection null.
                selectedSpeaker = Speakers.FirstOrDefault(p => p.Id.Equals(device.Speaker));
            }

            if (!string.IsNullOrEmpty(device.Microphone) && Microphones != null)
            {
                selectedMicrophone = Microphones.FirstOrDefault(p => p.Id.Equals(device.Microphone));
            }

            if (!string.IsNullOrEmpty(device.Camera) && Cameras != null)
            {
                selectedCamera = Cameras.FirstOrDefault(p => p.Id.Equals(device.Camera));
            }

            // Set through the field so the mirror setting is not sent to the server a second time
            // or rewritten in the configuration.
            filpping = device.Filpping;

            // The backing fields bypassed the setters, so the view is notified by hand here.
            OnPropertyChanged(nameof(SelectedSpeaker));
            OnPropertyChanged(nameof(SelectedMicrophone));
            OnPropertyChanged(nameof(SelectedCamera));
            OnPropertyChanged(nameof(Filpping));

            // The speaker test begins only when the flag changes from false to true, and
            // StartSpeaker still requires a selected speaker; Back resets the flag, so re-entering
            // the screen starts the test again.
            SelectSpeaker = true;
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }

                isEnabled = value;
                this.OnPropertyChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// Backing field for the speaker test toggle; false until the first load turns it on.
        /// </summary>
        private bool selectSpeaker;

        /// <summary>
        /// 是否测试扬声器
        /// </summary>
        public bool SelectSpeaker
        {
            get => selectSpeaker;
            set
            {
                if (selectSpeaker == value)
                {
                    return;
                }

                // The flag is stored before StartSpeaker runs because StartSpeaker returns early
                // while the flag is false.
                selectSpeaker = value;
                this.OnPropertyChanged(nameof(SelectSpeaker));
                //开始测试扬声器
                if (value)
                {
                    StartSpeaker();
                }
                else
                {
                    StopSpeaker();
                }
            }
        }

        private List<Device> speakers;

        /// <summary>
        /// 扬声器列表
        /// </summary>
        public List<Device> Speakers
        {
            get => speakers;
            set
            {
                if (Equals(speakers, value))
                {
                    return;
                }

                speakers = value;
                this.OnPropertyChanged(nameof(Speakers));
            }
        }

        private Device selectedSpeaker;

        /// <summary>
        /// 选中的扬声器
        /// </summary>
        public Device SelectedSpeaker
        {
            get => selectedSpeaker;
            set
            {
                if (Equals(selectedSpeaker, value))
                {
                    return;
                }

                //选择新的扬声器时先关闭之前的测试播放
                StopSpeaker();
                selectedSpeaker = value;
                // The volume getter depends on SelectedSpeaker, so its binding is refreshed along
                // with the selection.
                this.OnPropertyChanged(nameof(SpeakerVolume));
                this.OnPropertyChanged(nameof(SelectedSpeaker));

                // Clearing the selection leaves playback stopped and keeps the last speaker id in
                // the configuration.
                if (value != null)
                {
                    //保存选择的扬声器到配置
                    AppConfiguration.AppConfig.Config.Devices.Speaker = value.Id;

                    //将扬声器设置到小鱼
                    Server.SetSpeaker(value.Id);

                    //重新播放
                    StartSpeaker();
                }
            }
        }

        /// <summary>
        /// 扬声器音量
        /// </summary>
        public int SpeakerVolume
        {
            // Without a server and a selected speaker the getter reports 100 instead of asking the
            // server.
            get
            {
                if (Server != null && SelectedSpeaker != null)
                {
                    return Server.GetSpeakerVolume();
                }
                return 100;
            }
            set
            {
                // The comparison uses the getter, so with no speaker selected any value other than
                // 100 still raises the change, and the binding then reads back 100.
                if (SpeakerVolume == value)
                {
                    return;
                }

                if (Server != null && SelectedSpeaker != null)
                {
                    //设置播放音量
                    Server.SetSpeakerVolume(value);
                }
                this.OnPropertyChanged(nameof(SpeakerVolume));
            }
        }

        /// <summary>
        /// 开始调整扬声器
        /// </summary>
        private void StartSpeaker()
        {
            try
            {
                // Playback needs a server, a selected speaker and the toggle on; missing any one
                // of them skips the test silently.
                if (Server == null || SelectedSpeaker == null || !SelectSpeaker)
                {
                    return;
                }

                // Refreshes the volume just before playback so the slider shows the selected
                // device's level.
                OnPropertyChanged(nameof(SpeakerVolume));
                //播放测试音频
                Server.StartPlayFile(BaseConfiguration<LanleNex.Configuration.AppConfig>.BaseDirectory + @"Music\Cup.wav");
            }
            catch (Exception ex)
            {
                LogUtility.Error(ex);
            }
        }

        /// <summary>
        /// 停止播放扬声器测试音频
        /// </summary>
        private void StopSpeaker()
        {
            // Stopping needs only the server, so it runs whether or not anything is playing.
            if (Server == null)
            {
                return;
            }
            try
            {
                //停止播放测试音频
                Server.StopPlayFile();
            }
            catch (Exception ex)
            {
                LogUtility.Error(ex);
            }
        }

        private bool selectMicrophone;

        /// <summary>
        /// 是否测试麦克风
        /// </summary>
        public bool SelectMicrophone
        {
            get => selectMicrophone;
            set
            {
                if (selectMicrophone == value)
                {
                    return;
                }

                // As with the speaker, the flag is set before the helper runs because
                // StartMicrophone checks it.
                selectMicrophone = value;
                this.OnPropertyChanged(nameof(SelectMicrophone));
                //开始测试麦克风
                if (value)
                {
                    StartMicrophone();
                }
                else
                {
                    StopMicrophone();
                }
            }
        }

        private List<Device> microphones;

        /// <summary>
        /// 麦克风设备列表
        /// </summary>
        public List<Device> Microphones
        {
            get => microphones;
            set
            {
                if (Equals(microphones, value))
                {
                    return;
                }

                microphones = value;
                this.OnPropertyChanged(nameof(Microphones));
            }
        }

        private Device selectedMicrophone;

        /// <summary>
        /// 选中的麦克风
        /// </summary>
        public Device SelectedMicrophone
        {
            get => selectedMicrophone;
            set
            {
                if (Equals(selectedMicrophone, value))
                {
                    return;
                }

                // The running microphone test is stopped before the selection changes and
                // restarted on the new device.
                StopMicrophone();
                selectedMicrophone = value;
                this.OnPropertyChanged(nameof(SelectedMicrophone));

                if (value != null)
                {
                    //保存选择的麦克风到配置
                    AppConfiguration.AppConfig.Config.Devices.Microphone = value.Id;

                    //将麦克风设置到小鱼
                    Server.SetAudio(value.Id);

                    StartMicrophone();
                }
            }
        }

        private void StartMicrophone()
        {
            try
            {
                // The microphone test needs a server, a selected microphone and the toggle on.
                if (Server == null || SelectedMicrophone == null || !SelectMicrophone)
                {
                    return;
                }

                //开始测试麦克风
                Server.StartTestMicrophone();
            }
            catch (Exception ex)
            {
                LogUtility.Error(ex);
            }
        }

        private void StopMicrophone()
        {
            if (Server == null)
            {
                return;
            }

            try
            {
                Server.StopTestMicrophone();
            }
            catch (Exception ex)
            {
                LogUtility.Error(ex);
            }
        }

        private bool selectCamera;
        /// <summary>
        /// 是否测试摄像头
        /// </summary>
        public bool SelectCamera
        {
            get => selectCamera;
            set
            {
                if (selectCamera == value)
                {
                    return;
                }

                selectCamera = value;
                this.OnPropertyChanged(nameof(SelectCamera));
                //开始测试摄像头
                if (value)
                {
                    StartCamera();
                }
                else
                {
                    StopCamera();
                }
            }
        }


        private List<Device> cameras;

        /// <summary>
        /// 摄像头设备列表
        /// </summary>
        public List<Device> Cameras
        {
            get => cameras;
            set
            {
                if (Equals(cameras, value))
                {
                    return;
                }

                cameras = value;
                this.OnPropertyChanged(nameof(Cameras));
            }
        }
        private Device selectedCamera;

        /// <summary>
        /// 选中的摄像头
        /// </summary>
        public Device SelectedCamera
        {
            get => selectedCamera;
            set
            {
                if (Equals(selectedCamera, value))
                {
                    return;
                }

                // The camera preview is stopped and detached before switching devices.
                StopCamera();
                selectedCamera = value;
                this.OnPropertyChanged(nameof(SelectedCamera));

                if (value != null)
                {
                    //保存选择的摄像头到配置
                    AppConfiguration.AppConfig.Config.Devices.Camera = value.Id;

                    //将摄像头设置到小鱼
                    Server.SetCamera(value.Id, filpping);

                    StartCamera();
                }
            }
        }

        /// <summary>
        /// 是否反转视频
        /// </summary>
        private bool filpping;
        public bool Filpping
        {
            get => filpping;
            set
            {
                // Only a real change updates the configuration and the server mirror setting.
                if (filpping == value)
                {
                    return;
                }

                filpping = value;
                this.OnPropertyChanged(nameof(Filpping));

                AppConfiguration.AppConfig.Config.Devices.Filpping = value;

                // No null check on Server here, so this setter relies on OnViewLoaded having set
                // it.
                Server.SetMyCameraMirror(value);
            }
        }

        private void StartCamera()
        {
            // The camera preview needs a server, a selected camera and the toggle on.
            if (Server == null || SelectedCamera == null || !SelectCamera)
            {
                return;
            }

            try
            {
                //开始本地视频播放
                Server.StartMyVideo();
                // The video is started before the server's video control is placed in the view.
                SettingView.SetMyCamera(Server.GetMyVideoControl());
            }
            catch (Exception ex)
            {
                LogUtility.Error(ex);
            }
        }

        private void StopCamera()
        {
            if (Server == null)
            {
                return;
            }

            // The view drops the video control before the server stops the video.
            try
            {
                //停止本地视频播放
                SettingView.SetMyCamera(null);
                Server.StopMyVideo();
            }
            catch (Exception ex)
            {
                LogUtility.Error(ex);
            }
        }

        /// <summary>
        /// 是否开启硬件加速
        /// </summary>
        public bool IsHardwareAcceleration
        {
            // No backing field: the value lives only in the configuration, and this screen does
            // not pass it to the server.
            get => AppConfiguration.AppConfig.Config.Devices.HardwareAcceleration;
            set
            {
                if (IsHardwareAcceleration == value)
                {
                    return;
                }

                AppConfiguration.AppConfig.Config.Devices.HardwareAcceleration = value;
                OnPropertyChanged(nameof(IsHardwareAcceleration));
            }
        }

        /// <summary>
        /// 返回
        /// </summary>
        public void Back()
        {
            // The assignment chain turns off all three tests; each setter that changes from true
            // calls its Stop helper.
            SelectCamera = SelectMicrophone = SelectSpeaker = false;
            if (AppConfiguration.AppConfig.Config.FirstLoad)
            {
                AppConfiguration.AppConfig.Config.FirstLoad = false;
            }

            // Only place here that writes the configuration to disk; the device setters change it
            // only in memory.
            AppConfiguration.AppConfig.Save();

            ShellViewModel.Shell.GoList();
        }
    }
}
