/*
 * One entry in an update list, read and written by XmlSerializer. Versions are stored as text and
 * parsed on access. Status and progress are runtime-only and raise change notifications for the
 * UI.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LanleNex.ViewModel.AppConfig
{
    /// <summary>
    /// 更新清单中的一个项目（QuavoDex.xml / LocalVersion.xml，XmlSerializer 读写，版本号以字符串保存）
    /// </summary>
    public class Project : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string PackageName { get; set; }

        [XmlElement("Version")]
        public string VersionText { get; set; }

        [XmlElement("MandatoryVersion")]
        public string MandatoryVersionText { get; set; }

        /// <summary>
        /// Parsed on each access: "2.1.0" gives version 2.1.0, empty text gives null, and text that
        /// is not a version, such as a lone "2", throws.
        /// </summary>
        [XmlIgnore]
        public Version Version => string.IsNullOrEmpty(VersionText) ? null : new Version(VersionText);

        [XmlIgnore]
        public Version MandatoryVersion => string.IsNullOrEmpty(MandatoryVersionText) ? null : new Version(MandatoryVersionText);

        public string DownloadUrl { get; set; }

        [XmlIgnore]
        public string LocalTempPath { get; set; }

        private int status;
        /// <summary>
        /// 1 下载中，2 已下载，3 安装中，4 完成
        /// </summary>
        [XmlIgnore]
        public int Status
        {
            get => status;
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set { status = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status))); }
        }

        private int progress;
        [XmlIgnore]
        public int Progress
        {
            get => progress;
            set { progress = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Progress))); }
        }
    }
}
