// Stand-in for the Mirivan real-time engine (the vendor's native renderer and media server, not
// rebuilt here), with only what Mirivan.Server calls. It keeps the state of one room login and
// answers loginRoom/logoutRoom through onRoomStateUpdate; it reports the room's users as far as it
// knows them (the local user) and knows no remote stream, as it receives no media; it passes
// broadcast messages on to the room's members it knows; it gives a black WPF element for a stream.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MIRIVAN
{
    public enum MirivanRoomState { Disconnected, Connected }

    public enum MirivanUpdateType { Add, Delete }

    public interface IMirivanEventHandler
    {
        void onRoomStateUpdate(string roomId, MirivanRoomState state, int errorCode);
        void onRoomUserUpdate(string roomId, MirivanUpdateType updateType, MirivanUser[] userList);
        void onRoomStreamUpdate(string roomId, MirivanUpdateType updateType, MirivanStream[] streamList);
        void onIMRecvBroadcastMessage(string roomId, MirivanBroadcastMessageInfo[] messageList);
    }

    public class MirivanEngine
    {
        private IMirivanEventHandler handler;
        private string roomId;
        private MirivanUser user;
        private ulong messageId;
        private readonly Dictionary<string, FrameworkElement> views = new Dictionary<string, FrameworkElement>();
        private readonly HashSet<string> playing = new HashSet<string>();

        public MirivanEngineConfig Config { get; private set; }
        public bool IsSpeakerMuted { get; private set; }
        public string AudioOutputDevice { get; private set; }

        public static MirivanEngine createEngine(MirivanEngineConfig config, IMirivanEventHandler eventHandler)
        {
            return new MirivanEngine { Config = config, handler = eventHandler };
        }

        public void destroyEngine()
        {
            roomId = null;
            user = null;
            playing.Clear();
            views.Clear();
            handler = null;
        }

        public void loginRoom(string roomID, MirivanUser roomUser, MirivanRoomConfig config)
        {
            if (roomId != null || string.IsNullOrEmpty(roomID))
            {
                handler?.onRoomStateUpdate(roomID, MirivanRoomState.Disconnected, 1);
                return;
            }
            roomId = roomID;
            user = roomUser;
            handler?.onRoomStateUpdate(roomId, MirivanRoomState.Connected, 0);
            if (config == null || config.isUserStatusNotify)
                handler?.onRoomUserUpdate(roomId, MirivanUpdateType.Add, new[] { user });
        }

        public void logoutRoom(string roomID)
        {
            if (roomId == null || roomId != roomID) return;
            roomId = null;
            user = null;
            playing.Clear();
            handler?.onRoomStateUpdate(roomID, MirivanRoomState.Disconnected, 0);
        }

        public int sendBroadcastMessage(string roomID, string message)
        {
            if (roomId == null || roomId != roomID) return 1;
            var info = new MirivanBroadcastMessageInfo
            {
                message = message,
                messageId = ++messageId,
                sendTime = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                fromUser = user
            };
            handler?.onIMRecvBroadcastMessage(roomId, new[] { info });
            return 0;
        }

        public void startPlayingStream(string streamId) => playing.Add(streamId);

        public void stopPlayingStream(string streamId) => playing.Remove(streamId);

        public FrameworkElement getVideoElement(string streamId)
        {
            if (!views.TryGetValue(streamId, out var view))
                views[streamId] = view = new Border { Background = Brushes.Black };
            return view;
        }

        public void muteSpeaker(bool mute) => IsSpeakerMuted = mute;

        public void useAudioOutputDevice(string deviceId) => AudioOutputDevice = deviceId;
    }
}
