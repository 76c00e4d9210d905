/*
 * Lists the machine's wave-in and wave-out devices, records from the selected input into a WAV
 * file inside a folder named after the current date, and on stop converts that file to MP3 and
 * deletes the WAV. RecordOrStop and PlayOrStop are toggles run by their commands, and IsRecording
 * and IsPlaying hold the state that CanClose reports. Time is shared by both halves: recording
 * sets it from the bytes written, and playback saves it in AudioTimeLength, counts up from zero
 * with a one-second timer and restores it at the end. AudioFilePath links the halves: a successful
 * conversion sets it and playback reads it.
 */
using Microsoft.Win32;
using NAudio.Lame;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Theme.Controls
{
	/// <summary>
	/// 录音组件
	/// </summary>
	public partial class SoundRecording : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// OnPropertyChanged
		/// </summary>
		/// <param name="propertyname">属性名</param>
		public void OnPropertyChanged(string propertyname)
		{
			// Raised for the changed property and, from the setters below, also for dependent
			// names such as the commands and CanClose, so bindings re-read them.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
		}

		/// <summary>
		/// 我们用这个来向页面展示错误信息
		/// </summary>
		public string Message
		{
			get { return message; }
			set
			{
				if (string.Equals(message, value, StringComparison.Ordinal))
				{
					return;
				}

				message = value;
				OnPropertyChanged("Message");
			}
		}

		/// <summary>
		/// 无麦克风时显示的信息
		/// </summary>
		public string NoMicrophoneMessage
		{
			get { return (string)GetValue(NoMicrophoneMessageProperty); }
			set
			{
				// WPF bindings and XAML call SetValue directly, so this comparison and the extra
				// notifications run only when the property is set from code.
				if (string.Equals(NoMicrophoneMessage, value, StringComparison.Ordinal))
				{
					return;
				}

				SetValue(NoMicrophoneMessageProperty, value);
				OnPropertyChanged("RefreshCommand");
				OnPropertyChanged("RecordCommand");
				OnPropertyChanged("NoMicrophoneMessage");
			}
		}

		/// <summary>
		/// 无扬声器时显示的信息
		/// </summary>
		public string NoSpeakerMessage
		{
			get { return (string)GetValue(NoSpeakerMessageProperty); }
			set
			{
				if (string.Equals(NoSpeakerMessage, value, StringComparison.Ordinal))
				{
					return;
				}

				SetValue(NoSpeakerMessageProperty, value);
				OnPropertyChanged("RefreshCommand");
				OnPropertyChanged("PlayCommand");
				OnPropertyChanged("NoSpeakerMessage");
			}
		}

		/// <summary>
		/// 可录制的最大时间，单位为秒
		/// </summary>
		public int MaxSeconds
		{
			get { return (int)GetValue(MaxSecondsProperty); }
			set
			{
				if (MaxSeconds == value)
				{
					return;
				}

				SetValue(MaxSecondsProperty, value);
				OnPropertyChanged("RecordCommand");
				OnPropertyChanged("MaxSeconds");
			}
		}

		/// <summary>
		/// 取消命令
		/// </summary>
		public ICommand CancelCommand
		{
			get { return (ICommand)GetValue(CancelCommandProperty); }
			set
			{
				if (Equals(CancelCommand, value))
				{
					return;
				}

				SetValue(CancelCommandProperty, value);
				OnPropertyChanged("CancelCommand");
			}
		}

		/// <summary>
		/// 确认命令
		/// </summary>
		public ICommand OKCommand
		{
			get { return (ICommand)GetValue(OKCommandProperty); }
			set
			{
				if (Equals(OKCommand, value))
				{
					return;
				}

				SetValue(OKCommandProperty, value);
				OnPropertyChanged("OKCommand");
			}
		}

		/// <summary>
		/// 临时文件的目录
		/// </summary>
		public string FileBasePath
		{
			get { return fileBasePath; }
			set
			{
				if (string.Equals(fileBasePath, value, StringComparison.Ordinal))
				{
					return;
				}

				fileBasePath = value;
				OnPropertyChanged("RecordCommand");
				OnPropertyChanged("FileBasePath");
			}
		}

		/// <summary>
		/// 音频文件的目录
		/// </summary>
		public string AudioFilePath
		{
			get { return audioFilePath; }
			set
			{
				if (string.Equals(audioFilePath, value, StringComparison.Ordinal))
				{
					return;
				}

				audioFilePath = value;
				OnPropertyChanged("PlayCommand");
				OnPropertyChanged("AudioFilePath");
			}
		}

		/// <summary>
		/// 获取音频输入设备
		/// </summary>
		public MicrophoneDevice[] Microphones
		{
			get { return microphones; }
			set
			{
				if (Equals(microphones, value))
				{
					return;
				}

				microphones = value;
				OnPropertyChanged("RefreshCommand");
				OnPropertyChanged("RecordCommand");
				OnPropertyChanged("Microphones");
			}
		}

		/// <summary>
		/// 获取音频输出设备
		/// </summary>
		public SpeakerDevice[] Speakers
		{
			get { return speakers; }
			set
			{
				if (Equals(speakers, value))
				{
					return;
				}

				speakers = value;
				OnPropertyChanged("RefreshCommand");
				OnPropertyChanged("PlayCommand");
				OnPropertyChanged("Speakers");
			}
		}

		/// <summary>
		/// 获取或设置时间
		/// </summary>
		public TimeSpan Time
		{
			get { return time; }
			set
			{
				if (TimeSpan.Equals(time, value))
				{
					return;
				}

				time = value;
				OnPropertyChanged("RecordCommand");
				OnPropertyChanged("PlayCommand");
				OnPropertyChanged("Time");
			}
		}

		/// <summary>
		/// 属性更改事件
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		public static readonly DependencyProperty NoMicrophoneMessageProperty = DependencyProperty.Register("NoMicrophoneMessage", typeof(string), typeof(SoundRecording), new PropertyMetadata(string.Empty));
		public static readonly DependencyProperty NoSpeakerMessageProperty = DependencyProperty.Register("NoSpeakerMessage", typeof(string), typeof(SoundRecording), new PropertyMetadata(string.Empty));
		/// <summary>
		/// The default of int.MaxValue means recording has no time limit until MaxSeconds is set.
		/// </summary>
		public static readonly DependencyProperty MaxSecondsProperty = DependencyProperty.Register("MaxSeconds", typeof(int), typeof(SoundRecording), new PropertyMetadata(int.MaxValue));
		public static readonly DependencyProperty CancelCommandProperty = DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(SoundRecording), new PropertyMetadata(null));
		public static readonly DependencyProperty OKCommandProperty = DependencyProperty.Register("OKCommand", typeof(ICommand), typeof(SoundRecording), new PropertyMetadata(null));
		private string message;
		private string fileBasePath;
		private string audioFilePath;
		private MicrophoneDevice[] microphones;
		private SpeakerDevice[] speakers;
		/// <summary>
		/// Zero until the first recording, after which it holds the recorded length between
		/// sessions.
		/// </summary>
		private TimeSpan time = TimeSpan.FromSeconds(0);
		private ICommand refreshCommand;
		private bool isRecording;
		private ICommand recordCommand;
		private WaveIn mWavIn;
		private WaveFileWriter mWavWriter;
		private string tempFilePath;
		private bool isPlaying;
		private ICommand playCommand;
		private WaveOut mWaveOut;
		private AudioFileReader mAudioReader;
		private Timer PlayTimer;
		private readonly object playTimerLock = new object();
		/// <summary>
		/// Recorded length saved when playback starts, so Time can count from zero and be restored
		/// when playback ends.
		/// </summary>
		private TimeSpan AudioTimeLength;
		/// <summary>
		/// 初始化<see cref="SoundRecording"/>类的新实例
		/// </summary>
		public SoundRecording()
		{
			InitializeComponent();
			// Makes the control its own binding source, so its XAML binds straight to these
			// properties.
			DataContext = this;
			Loaded += SoundRecording_Loaded;
		}

		private void SoundRecording_Loaded(object sender, RoutedEventArgs e)
		{
			// Devices are listed again every time the control is loaded.
			LoadDevice(null);
		}

		/// <summary>
		/// 刷新命令
		/// </summary>
		public ICommand RefreshCommand
		{
			get
			{
				if (refreshCommand == null)
				{
					// Created on first read and cached, so every read returns the same command.
					refreshCommand = new DelegateCommand(LoadDevice, null);
				}

				return refreshCommand;
			}
		}

		private void LoadDevice(object obj)
		{
			Message = string.Empty;
			// One entry per device index from 0 to DeviceCount - 1; with three inputs the indexes
			// are 0, 1 and 2, and index 2 is preselected below.
			Microphones = Enumerable.Range(0, WaveIn.DeviceCount).Select(n => new MicrophoneDevice { Index = n, Device = WaveIn.GetCapabilities(n) }).ToArray();
			if (Microphones.Length > 0)
			{
				Microphones[Microphones.Length - 1].IsSelected = true;
			}
			else
			{
				Message = NoMicrophoneMessage;
			}

			Speakers = Enumerable.Range(0, WaveOut.DeviceCount).Select(n => new SpeakerDevice { Index = n, Device = WaveOut.GetCapabilities(n) }).ToArray();
			if (Speakers.Length > 0)
			{
				Speakers[Speakers.Length - 1].IsSelected = true;
			}
			else
			{
				// When both lists are empty, this message replaces the microphone one, so only the
				// speaker message shows.
				Message = NoSpeakerMessage;
			}
		}

		/// <summary>
		/// 是否可以关闭
		/// </summary>
		public bool CanClose
		{
			// False while either recording or playback is running.
			get { return !IsRecording && !IsPlaying; }
		}

		/// <summary>
		/// 是否正在录音
		/// </summary>
		public bool IsRecording
		{
			get { return isRecording; }
			set
			{
				if (isRecording == value)
				{
					return;
				}

				isRecording = value;
				OnPropertyChanged("CanClose");
				OnPropertyChanged("RecordCommand");
				OnPropertyChanged("IsRecording");
			}
		}

		/// <summary>
		/// 录制命令
		/// </summary>
		public ICommand RecordCommand
		{
			get
			{
				if (recordCommand == null)
				{
					recordCommand = new DelegateCommand(RecordOrStop, null);
				}

				return recordCommand;
			}
		}

		private string TempFilePath
		{
			get { return tempFilePath; }
			set
			{
				if (string.Equals(tempFilePath, value, StringComparison.Ordinal))
				{
					return;
				}

				tempFilePath = value;
				OnPropertyChanged("RecordCommand");
				OnPropertyChanged("TempFilePath");
			}
		}

		private void RecordOrStop(object obj)
		{
			Message = string.Empty;
			if (IsRecording)
			{
				// Cleared first so the limit check in MWavIn_DataAvailable does not call the stop
				// branch again.
				IsRecording = false;
				mWavIn?.StopRecording();
				mWavIn?.Dispose();
				mWavIn = null;
				// The device is stopped before the writer closes, and closing the writer completes
				// the WAV file, which must happen before WaveFileReader opens it.
				mWavWriter?.Close();
				mWavWriter = null;
				GC.Collect();
				if (File.Exists(TempFilePath))
				{
					// Swaps the four-character ".wav" extension, so 140509123.wav becomes
					// 140509123.mp3 in the same folder.
					string mp3File = TempFilePath.Substring(0, TempFilePath.Length - 4) + ".mp3";
					using (var wav = new WaveFileReader(TempFilePath))
					using (var stream = new LameMP3FileWriter(mp3File, wav.WaveFormat, LAMEPreset.V1, null))
					{
						// Streams every sample into the LAME encoder using the V1 preset; both
						// usings close their files before the WAV is deleted.
						wav.CopyTo(stream);
					}

					File.Delete(TempFilePath);
					TempFilePath = string.Empty;
					// AudioFilePath is set only if the MP3 exists, which enables playback of the
					// new recording.
					if (File.Exists(mp3File))
					{
						AudioFilePath = mp3File;
					}
				}
			}
			else
			{
				// Uses the first device marked selected, whether LoadDevice or the user marked it.
				var microphone = Microphones.FirstOrDefault(p => p.IsSelected);
				if (microphone == null)
				{
					Message = NoMicrophoneMessage;
					return;
				}

				IsRecording = true;
				Message = string.Empty;
				// Cleared so the previous recording's path no longer points at anything playable
				// while a new one is made.
				AudioFilePath = string.Empty;
				// FileBasePath is joined without a separator, so it must end with one; a null
				// FileBasePath counts as empty and gives a folder relative to the current
				// directory.
				string absoluteFolder = FileBasePath + DateTime.Now.ToString("yyyy-MM-dd") + "\\";
				if (!Directory.Exists(absoluteFolder))
				{
					Directory.CreateDirectory(absoluteFolder);
				}

				// A recording started at 14:05:09.123 is named 140509123.wav.
				TempFilePath = absoluteFolder + DateTime.Now.ToString("HHmmssfff") + ".wav";
				mWavIn = new WaveIn { DeviceNumber = microphone.Index };
				mWavIn.DataAvailable += MWavIn_DataAvailable;
				// The writer uses the device's own format so the WAV header matches the incoming
				// bytes.
				mWavWriter = new WaveFileWriter(TempFilePath, mWavIn.WaveFormat);
				mWavIn.StartRecording();
			}
		}

		private void MWavIn_DataAvailable(object sender, WaveInEventArgs e)
		{
			mWavWriter.Write(e.Buffer, 0, e.BytesRecorded);
			// Whole seconds, rounded down: at 16000 bytes per second, 40000 bytes written gives 2.
			int secondsRecorded = (int)mWavWriter.Length / mWavWriter.WaveFormat.AverageBytesPerSecond;
			Time = TimeSpan.FromSeconds(secondsRecorded);
			// Stops once the recorded length reaches MaxSeconds; the IsRecording test skips
			// buffers that arrive while stopping.
			if (Time.TotalSeconds >= MaxSeconds && IsRecording)
			{
				RecordOrStop(null);
			}
		}

		/// <summary>
		/// 判断是否在播放音频文件
		/// </summary>
		public bool IsPlaying
		{
			get { return isPlaying; }
			set
			{
				if (isPlaying == value)
				{
					return;
				}

				isPlaying = value;
				OnPropertyChanged("CanClose");
				OnPropertyChanged("PlayCommand");
				OnPropertyChanged("IsPlaying");
			}
		}

		/// <summary>
		/// 播放录音命令
		/// </summary>
		public ICommand PlayCommand
		{
			get
			{
				if (playCommand == null)
				{
					playCommand = new DelegateCommand(PlayOrStop, null);
				}

				return playCommand;
			}
		}

		private void PlayOrStop(object obj)
		{
			Message = string.Empty;
			if (IsPlaying)
			{
				mWaveOut?.Stop();
				mWaveOut?.Dispose();
				mWaveOut = null;
				mAudioReader?.Dispose();
				mAudioReader = null;
				PlayTimer?.Stop();
				PlayTimer?.Dispose();
				lock (playTimerLock)
				{
					PlayTimer = null;
				}

				Time = AudioTimeLength;
			}
			else
			{
				var speaker = Speakers.FirstOrDefault(p => p.IsSelected);
				if (speaker == null)
				{
					Message = NoSpeakerMessage;
					return;
				}

				Message = string.Empty;
				// Time still holds the recorded length here, or the length restored after the last
				// playback.
				AudioTimeLength = Time;
				Time = TimeSpan.FromSeconds(0);
				mWaveOut = new WaveOut { DeviceNumber = speaker.Index };
				mWaveOut.PlaybackStopped += MWaveOut_PlaybackStopped;
				try
				{
					mAudioReader = new AudioFileReader(AudioFilePath);
				}
				catch (Exception ex)
				{
					mWaveOut.Dispose();
					mWaveOut = null;
					Time = AudioTimeLength;
					Message = ex.Message;
					return;
				}

				mWaveOut.Init(mAudioReader);
				// Each one-second tick adds a second, so the counter follows the elapsed time only
				// approximately.
				PlayTimer = new Timer(1000);
				PlayTimer.Elapsed += PlayTimer_Elapsed;
				mWaveOut.Play();
				PlayTimer.Start();
			}

			// Runs after either branch, turning stop into not playing and start into playing; the
			// early return for a missing speaker skips it, so the state does not change.
			IsPlaying = !IsPlaying;
		}

		private void PlayTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			lock (playTimerLock)
			{
				if (sender != PlayTimer)
				{
					return;
				}

				Time = Time.Add(TimeSpan.FromSeconds(1));
			}
		}

		/// <summary>
		/// Raised when the file ends or the output is stopped; it releases the same objects as the
		/// stop branch of PlayOrStop, and the null-conditional calls let it run after those fields
		/// are already cleared.
		/// </summary>
		private void MWaveOut_PlaybackStopped(object sender, StoppedEventArgs e)
		{
			IsPlaying = false;
			mWaveOut?.Stop();
			mWaveOut?.Dispose();
			mWaveOut = null;
			mAudioReader?.Dispose();
			mAudioReader = null;
			PlayTimer?.Stop();
			PlayTimer?.Dispose();
			lock (playTimerLock)
			{
				PlayTimer = null;
			}

			Time = AudioTimeLength;
		}
	}
}
