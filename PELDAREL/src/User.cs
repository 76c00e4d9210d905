/*
 * Wraps an SDK roster entry as an IUser. Assigning Roster copies the entry's id, name and mute
 * flags into the IUser properties, and derives a numeric device type from the suffix of the id.
 * HaveStream depends only on whether a roster is present. Each real change raises notifications
 * for HaveStream and Roster.
 */
using System;
using System.Linq;
using IStreamCommunication;

namespace PELDAREL
{
    public class User : IUser
    {
        private NemoSDK.SDKRosterElement _roster;
        public NemoSDK.SDKRosterElement Roster
        {
            get => _roster;
            set
            {
                // Assigning an equal entry returns early, so no notifications fire and the derived
                // fields stay as they are.
                if (object.Equals(_roster, value))
                    return;
                _roster = value;
                OnPropertyChanged("HaveStream");
                OnPropertyChanged("Roster");
                if(value != null)
                {
                    if (value.deviceId.Contains("@"))
                    {
                        // The key runs from the first "@" to the end, so "42@HARD" gives "@HARD"
                        // and DeviceType 2, while "42@HARD@x" matches no case and gives 0.
                        switch (value.deviceId.Substring(value.deviceId.IndexOf("@")))//转id中带的各类终端
                        {
                            case "@SOFT":
                                DeviceType = 1;
                                break;
                            case "@HARD":
                                DeviceType = 2;
                                break;
                            case "@DESK":
                                DeviceType = 5;
                                break;
                            case "@BRUCE":
                                DeviceType = 7;
                                break;
                            case "@TVBOX":
                                DeviceType = 8;
                                break;
                            case "@SHTL":
                                DeviceType = 9;
                                break;
                            case "@WECHAT":
                                DeviceType = 10;
                                break;
                            case "@TEL":
                                DeviceType = 12;
                                break;
                            case "@WEBRTC":
                                DeviceType = 17;
                                break;
                            default:
                                DeviceType = 0;
                                break;
                        }
                    }
                    else
                    {
                        DeviceType = 0;
                    }

                    // Only the "@SOFT" marker is removed, so "42@SOFT" becomes "42" but "42@HARD"
                    // keeps its suffix.
                    Id = value.deviceId.Replace("@SOFT", "");
                    Name = value.deviceName;
                    IsAudioMute = value.isAudioMute;
                    // Audio-only entries count as video muted.
                    IsVideoMute = value.isVideoMute || value.isAudioOnly;
                }
                else
                {
                    // DeviceType is not reset here, so it keeps the value from the last non-null
                    // roster.
                    Id = string.Empty;
                    Name = string.Empty;
                    IsAudioMute = true;
                    IsVideoMute = true;
                }
            }
        }
        public override bool HaveStream => Roster != null;
    }
}
