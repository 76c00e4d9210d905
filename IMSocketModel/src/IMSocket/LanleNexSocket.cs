/*
 * Client for a signalling server that sends and receives JSON text over the TCP socket from
 * TCPInterSocket, each message framed by a two-byte big-endian length. A connect call stores the
 * InitRequest, then sends INIT, starts a five-second heartbeat and starts a polling receive loop.
 * The heartbeat also drives reconnection, because Send reconnects and resends whenever the socket
 * is down. Incoming bytes collect in pendingBytes until a whole frame is present, are decoded as
 * UTF-8, and are dispatched by event name to the Action properties, mostly only when the payload's
 * room id matches InitParam. Outgoing commands wrap a request object in an event envelope through
 * SendObject.
 */
using CommonUtility;
using IMSocket.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace IMSocket
{
    public class LanleNexSocket : TCPInterSocket
    {
        /// <summary>
        /// Expression-bodied, so the host is read from settings again each time a connect method
        /// needs it.
        /// </summary>
        static string HostAddress => ServerSetting.Host("signal.api.example");

        /// <summary>
        /// InitParam is stored before connecting because INIT, the room filter and the reconnect
        /// branch of Send all read it. Only the first DNS address is tried; with none, false is
        /// returned without connecting.
        /// </summary>
        public bool Connect(InitRequest data)
        {
            System.Diagnostics.Trace.WriteLine("连接Socket", "LanleNexSocket");
            this.InitParam = data;
            var ipAddrs = Dns.GetHostAddresses(HostAddress);
            if (ipAddrs.Length > 0)
            {
                return Connect(ipAddrs[0].ToString(), 3569);
            }
            return false;
        }

        /// <summary>
        /// After the base connects, INIT is issued first, then the heartbeat and receive loops
        /// start. On failure none of them run and false is returned.
        /// </summary>
        public override bool Connect(string ip, int port)
        {
            var result = base.Connect(ip, port);
            if (result)
            {
                this.INIT();
                this.Heartbeat();
                this.BeginReceive();
                System.Diagnostics.Trace.WriteLine("连接Socket成功", "LanleNexSocket");
                LogUtility.Info("连接Socket成功");
            }
            return result;
        }

        /// <summary>
        /// Same setup as Connect(InitRequest), but it returns at once; the outcome is only logged
        /// by the callback. With no DNS address nothing happens.
        /// </summary>
        public void ConnectAsync(InitRequest data)
        {
            System.Diagnostics.Trace.WriteLine("连接Socket", "LanleNexSocket");
            this.InitParam = data;
            var ipAddrs = Dns.GetHostAddresses(HostAddress);
            if (ipAddrs.Length > 0)
            {
                ConnectAsync(ipAddrs[0].ToString(), 3569);
            }
        }

        public void ConnectAsync(string ip, int port)
        {
            // Success is judged by the socket's Connected flag, not the event args' error. The
            // sender is the socket from the Completed event, or Client when the base finished
            // synchronously. If the base is already connected to the same endpoint, it returns
            // without calling back, so nothing is logged.
            base.ConnectAsync(ip, port, (sender, e) =>
            {
                if(sender!=null)
                {
                    var socket = sender as Socket;
                    if (socket != null && socket.Connected)
                    {
                        // Client is reassigned before INIT so the sends below use the connected
                        // socket.
                        Client = socket;
                        this.INIT();
                        this.Heartbeat();
                        this.BeginReceive();
                        System.Diagnostics.Trace.WriteLine("连接Socket成功", "LanleNexSocket");
                        LogUtility.Info("连接Socket成功");
                        return;
                    }
                }
                System.Diagnostics.Trace.WriteLine("连接Socket失败", "LanleNexSocket");
                LogUtility.Info("连接Socket失败");
            });
        }

        /// <summary>
        /// The body is framed as a two-byte big-endian length followed by the encoded bytes. For
        /// example, the UTF-8 body {} goes out as 00 02 7B 7D.
        /// </summary>
        public override void Send(string message, System.Text.Encoding encoding = null)
        {
            if (encoding == null)
                encoding = System.Text.Encoding.UTF8;
            if (Client != null && Client.Connected)
            {
                try
                {
                    // Heartbeat text is left out of the trace and debug log, so a ping every five
                    // seconds does not fill them.
                    if (!string.IsNullOrEmpty(message) && !message.Contains("Heartbeat"))
                    {
                        System.Diagnostics.Trace.WriteLine(message, "LanleNexSocket.Send");
                        LogUtility.Debug("LanleNexSocket.Send发送命令：" + message);
                    }
                    byte[] data = encoding.GetBytes(message);
                    // Convert.ToUInt16 throws OverflowException for bodies over 65535 bytes; the
                    // catch below logs it and nothing is sent.
                    var length = BitConverter.GetBytes(Convert.ToUInt16(data.Length));
                    var xLine = new List<byte>();
                    // BitConverter gives machine byte order, so on little-endian hosts the two
                    // bytes are reversed to put the high byte first.
                    xLine.AddRange(BitConverter.IsLittleEndian ? length.Reverse() : length);
                    xLine.AddRange(data);
                    var list = xLine.ToArray();
                    // This overload reports failures through errorCode instead of throwing;
                    // IOPending means the send is still under way and is not logged.
                    Client.BeginSend(list, 0, list.Length, SocketFlags.None, out SocketError errorCode, new AsyncCallback(SendCallback), null);
                    if (errorCode != SocketError.Success && errorCode != SocketError.IOPending)
                        LogUtility.Error("Socket Send Error", new SocketException((int)errorCode));
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message + "LanleNexSocket.Send");
                    LogUtility.Error("Socket Send Error", ex);
                }
            }
            //重新连接Socket
            else if (!string.IsNullOrEmpty(IP) && Port != 0 && InitParam != null)
            {
                // When the socket is down but an earlier connect left an endpoint and init data,
                // the send starts an async reconnect. On success INIT, the heartbeat and the
                // receive loop restart as in ConnectAsync, and the same message is sent again. On
                // failure the message is dropped, as it is when no earlier connect exists.
                base.ConnectAsync(IP, Port, (sender, e) =>
                {
                    if (sender != null)
                    {
                        var socket = sender as Socket;
                        if (socket != null && socket.Connected)
                        {
                            Client = socket;
                            this.INIT();
                            this.Heartbeat();
                            this.BeginReceive();
                            System.Diagnostics.Trace.WriteLine("连接Socket成功", "LanleNexSocket");
                            LogUtility.Info("连接Socket成功");
                            // Re-entering Send now takes the connected branch; if the socket has
                            // dropped again by then, another reconnect starts.
                            Send(message, encoding);
                            return;
                        }
                    }
                    System.Diagnostics.Trace.WriteLine("连接Socket失败", "LanleNexSocket");
                    LogUtility.Info("连接Socket失败");
                });
            }
        }

        /// <summary>
        /// The envelope is built by string concatenation around the serialized object, so eventName
        /// and dataName are inserted verbatim. Example: CUP gives
        /// {"SignalOpt":{"event":"CUP","req":&lt;object json&gt;}}, and INIT uses SignalInit as the
        /// outer key.
        /// </summary>
        public void SendObject<T>(T data, string eventName, string dataName = "SignalOpt")
        {
            var jsonStr = JsonUtility.SerializeToJson(data);
            var message = @"{""" + dataName + @""":{""event"":""" + eventName + @""",""req"":" + jsonStr + @"}}";
            Send(message, null);
        }

        /// <summary>
        /// Polls every 5 ms until the socket has bytes waiting or stops being connected, then reads
        /// exactly Available bytes into a new buffer passed as state to ReceiveCallback. When the
        /// socket disconnects the loop ends without starting a read, and a later connect starts it
        /// again.
        /// </summary>
        private async void BeginReceive()
        {
            try
            {
                while (Client != null && Client.Connected && Client.Available <= 0)
                {
                    await Task.Delay(5);
                }
                if (Client != null && Client.Connected && Client.Available > 0)
                {
                    var data = new byte[Client.Available];
                    Client.BeginReceive(data, 0, data.Length, SocketFlags.None, out SocketError errorCode, new AsyncCallback(ReceiveCallback), data);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Error("尝试接收Socket数据失败", ex);
            }
        }

        /// <summary>
        /// The finally block re-arms BeginReceive, so a failed read or a handler error does not
        /// stop reception.
        /// </summary>
        private void ReceiveCallback(IAsyncResult result)
        {
            try
            {
                if (Client != null && Client.Connected)
                    Client.EndReceive(result);
                var data = result.AsyncState as byte[];
                if (data != null && data.Length > 0)
                {
                    AsyncBytes(data);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Error("Socket Receive Callback:", ex);
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
            finally
            {
                this.BeginReceive();
            }
        }

        /// <summary>
        /// Holds the bytes of a frame that has not fully arrived. AsyncBytes prepends them to the
        /// next read, and INIT clears them so a new connection does not begin with an old partial
        /// frame.
        /// </summary>
        private byte[] pendingBytes = new byte[0];

        /// <summary>
        /// Splits stream data into frames. Fewer than 2 bytes are kept whole. A frame whose body is
        /// fully present is decoded and passed to ReceiveData, and a partial frame waits for the
        /// next read. Example: a read of 00 05 61 62 needs 7 bytes and waits, then a read of 63 64
        /// 65 completes it and dispatches abcde. A zero length header leaves the data in neither
        /// place, so it is dropped.
        /// </summary>
        void AsyncBytes(byte[] bytes)
        {
            if (pendingBytes.Length > 0)
            {
                bytes = pendingBytes.Concat(bytes).ToArray();
                pendingBytes = new byte[0];
            }
            if (bytes.Length < 2)
            {
                pendingBytes = bytes;
                return;
            }
            var length = new byte[] { bytes[0], bytes[1] };
            var len = BitConverter.ToUInt16(BitConverter.IsLittleEndian ? length.Reverse().ToArray() : length, 0);
            // The frame length counts the two header bytes, so len 5 needs 7 bytes.
            var realLength = len + 2;
            if (len > 0 && bytes.Length >= realLength)
            {
                byte[] resultData = bytes.Skip(2).Take(len).ToArray();
                this.ReceiveData(System.Text.Encoding.UTF8.GetString(resultData));
                // Several frames in one read are handled by recursion, one frame per call.
                if (bytes.Length > realLength)
                {
                    this.AsyncBytes(bytes.Skip(realLength).ToArray());
                }
            }
            else if (len > 0)
            {
                pendingBytes = bytes;
            }
        }

        /// <summary>
        /// Set only by the connect methods that take an InitRequest. It supplies the INIT body, the
        /// room filter in ReceiveData and the precondition for reconnecting in Send.
        /// </summary>
        public InitRequest InitParam { get; private set; }

        /// <summary>
        /// 1 while a heartbeat loop runs, 0 otherwise. Interlocked.Exchange makes repeated connects
        /// or reconnects leave a running loop alone instead of starting a second one.
        /// </summary>
        private int heartbeatRunning;

        /// <summary>
        /// Sends a ping every five seconds on a pool thread while AutoConnect is true. Because Send
        /// reconnects when the socket is down, each ping also retries a lost connection. Dispose
        /// sets AutoConnect false, which ends the loop and resets the flag.
        /// </summary>
        async void Heartbeat()
        {
            if (System.Threading.Interlocked.Exchange(ref heartbeatRunning, 1) == 1)
                return;
            await Task.Run(() =>
            {
                TimeSpan t = TimeSpan.FromSeconds(5);
                while (AutoConnect)
                {
                    Send(@"{""Heartbeat"":{""ping"":""ping""}}", null);
                    System.Threading.Thread.Sleep(t);
                }
            });
            heartbeatRunning = 0;
        }

        /// <summary>
        /// Resets the frame buffer, then sends InitParam under SignalInit with event INIT.
        /// </summary>
        void INIT()
        {
            pendingBytes = new byte[0];
            this.SendObject(this.InitParam, "INIT", "SignalInit");
        }

        /// <summary>
        /// This and the following command methods send their request under SignalOpt with a fixed
        /// event name. CUP, COUNTDOWN, HANDUP, PLATFORM, FEEDBACK, QUESTION, ANSWER, MUTE, SETMUTE,
        /// HTML and VISIBLE also appear as cases in ReceiveData.
        /// </summary>
        public void CUP(CupRequest data)
        {
            this.SendObject(data, "CUP");
        }

        public void CountDown(CountDownRequest data)
        {
            this.SendObject(data, "COUNTDOWN");
        }

        public void HandUp(HandUpRequest data)
        {
            this.SendObject(data, "HANDUP");
        }

        public void PlatForm(PlatFormRequest data)
        {
            this.SendObject(data, "PLATFORM");
        }

        public void FeedBack(FeedBackRequest data)
        {
            this.SendObject(data, "FEEDBACK");
        }

        public void Question(QuestionRequest data)
        {
            this.SendObject(data, "QUESTION");
        }

        public void Answer(AnswerRequest data)
        {
            this.SendObject(data, "ANSWER");
        }

        public void MuteAudio(AudioMuteRequest data)
        {
            this.SendObject(data, "MUTE");
        }

        public void SetAudioMute(SetAudioMuteRequest data)
        {
            this.SendObject(data, "SETMUTE");
        }

        public void Html(HtmlRequest data)
        {
            this.SendObject(data, "HTML");
        }

        public void ChangeVisible(VisibleRequest data)
        {
            this.SendObject(data, "VISIBLE");
        }

        /// <summary>
        /// Sends LEAVE with playerid -1, the value the playerid doc gives for the teacher and main
        /// streaming player. It does not close the socket.
        /// </summary>
        public void End(string roomId)
        {
            this.SendObject(new BaseWithPlayerId()
            {
                roomid = roomId,
                playerid = "-1"
            }, "LEAVE");
        }

        /// <summary>
        /// Logs non-heartbeat text, then parses it on a pool thread. The text is first read for
        /// code and event only; when code is 200 and an event is present, it is parsed again into
        /// that event's typed payload. Event names are matched case-insensitively through ToUpper,
        /// and unknown events are ignored. Handlers therefore run on a pool thread.
        /// </summary>
        async void ReceiveData(string data)
        {
            try
            {
                if (!string.IsNullOrEmpty(data) && !data.Contains("HEARTBEAT"))
                {
                    System.Diagnostics.Trace.WriteLine(data, "LanleNexSocket.ReceiveData");
                    LogUtility.Info("收到信令消息解析：" + data);
                }
                await Task.Run(() =>
                {
                    var baseResponse = JsonUtility.DeserializeToObject<BaseResponse>(data);
                    if (baseResponse != null && baseResponse.Code == 200 && !string.IsNullOrEmpty(baseResponse.Event))
                    {
                        switch (baseResponse.Event.ToUpper())
                        {
                            // The player list is cut down to entries whose RoomId equals
                            // InitParam.roomid, using exact string comparison, before being
                            // raised.
                            case "PLAYS":
                                var plays = JsonUtility.DeserializeToObject<ResponseWithData<List<InitResponse>>>(data);
                                if (plays.data != null && InitParam != null)
                                {
                                    PlaysEvent?.Invoke(plays.data.Where(p => this.InitParam.roomid.Equals(p.RoomId)).ToList());
                                }
                                break;
                            case "JOIN":
                                var join = JsonUtility.DeserializeToObject<ResponseWithData<InitResponse>>(data);
                                if (join.data != null && InitParam != null && this.InitParam.roomid.Equals(join.data.RoomId))
                                {
                                    JoinEvent?.Invoke(join.data);
                                }
                                break;
                            // Unlike the other events, LEAVE is not filtered by room and raises
                            // the bare string payload.
                            case "LEAVE":
                                var leave = JsonUtility.DeserializeToObject<ResponseWithData<string>>(data);
                                if (leave.data != null)
                                {
                                    LeaveEvent?.Invoke(leave.data);
                                }
                                break;
                            case "CUP":
                                var cup = JsonUtility.DeserializeToObject<ResponseWithData<CupResponse>>(data);
                                if (cup.data != null && InitParam != null && this.InitParam.roomid.Equals(cup.data.roomid))
                                {
                                    CUPEvent?.Invoke(cup.data);
                                }
                                break;
                            case "COUNTDOWN":
                                var countDown = JsonUtility.DeserializeToObject<ResponseWithData<CountDownResponse>>(data);
                                if (countDown.data != null && InitParam != null && this.InitParam.roomid.Equals(countDown.data.roomid))
                                {
                                    CountDownEvent?.Invoke(countDown.data);
                                }
                                break;
                            case "HANDUP":
                                var handup = JsonUtility.DeserializeToObject<ResponseWithData<HandUpResponse>>(data);
                                if (handup.data != null && InitParam != null && this.InitParam.roomid.Equals(handup.data.roomid))
                                {
                                    HandUpEvent?.Invoke(handup.data);
                                }
                                break;
                            case "PLATFORM":
                                // PLATFORM data is parsed as PlatFormRequest, which derives from
                                // PlatFormResponse and so fits PlatFormEvent.
                                var platForm = JsonUtility.DeserializeToObject<ResponseWithData<PlatFormRequest>>(data);
                                if (platForm.data != null && InitParam != null && this.InitParam.roomid.Equals(platForm.data.roomid))
                                {
                                    PlatFormEvent?.Invoke(platForm.data);
                                }
                                break;
                            case "FEEDBACK":
                                var feedBack = JsonUtility.DeserializeToObject<ResponseWithData<FeedBackResponse>>(data);
                                if (feedBack.data != null && InitParam != null && this.InitParam.roomid.Equals(feedBack.data.roomid))
                                {
                                    FeedBackEvent?.Invoke(feedBack.data);
                                }
                                break;
                            case "QUESTION":
                                var question = JsonUtility.DeserializeToObject<ResponseWithData<QuestionResponse>>(data);
                                if (question.data != null && InitParam != null && this.InitParam.roomid.Equals(question.data.roomid))
                                {
                                    QuestionEvent?.Invoke(question.data);
                                }
                                break;
                            case "ANSWER":
                                var answer = JsonUtility.DeserializeToObject<ResponseWithData<AnswerResponse>>(data);
                                if (answer.data != null && InitParam != null && this.InitParam.roomid.Equals(answer.data.roomid))
                                {
                                    AnswerEvent?.Invoke(answer.data);
                                }
                                break;
                            case "HTML":
                                var html = JsonUtility.DeserializeToObject<ResponseWithData<HtmlResponse>>(data);
                                if (html.data != null && InitParam != null && this.InitParam.roomid.Equals(html.data.roomid))
                                {
                                    HtmlEvent?.Invoke(html.data);
                                }
                                break;
                            case "MUTE":
                                var audioMute = JsonUtility.DeserializeToObject<ResponseWithData<AudioMuteResponse>>(data);
                                if (audioMute.data != null && InitParam != null && this.InitParam.roomid.Equals(audioMute.data.roomid))
                                {
                                    AudioMuteEvent?.Invoke(audioMute.data);
                                }
                                break;
                            case "SETMUTE":
                                var setAudioMute = JsonUtility.DeserializeToObject<ResponseWithData<SetAudioMuteResponse>>(data);
                                if (setAudioMute.data != null && InitParam != null && this.InitParam.roomid.Equals(setAudioMute.data.roomid))
                                {
                                    SetAudioMuteEvent?.Invoke(setAudioMute.data);
                                }
                                break;
                            case "VISIBLE":
                                var visible = JsonUtility.DeserializeToObject<ResponseWithData<VisibleResponse>>(data);
                                if (visible.data != null && InitParam != null && this.InitParam.roomid.Equals(visible.data.roomid))
                                {
                                    IsVisibleChangeEvent?.Invoke(visible.data);
                                }
                                break;
                        }
                    }
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Exceptions from parsing or from handlers come back through the await and are
                // logged here, so one bad message does not end reception.
                LogUtility.Error("Socket Receive Data Error", ex);
            }
        }
        /// <summary>
        /// 可发言的学生名单事件
        /// </summary>
        public Action<List<InitResponse>> PlaysEvent { get; set; }

        /// <summary>
        /// 学生加入课程命令
        /// </summary>
        public Action<InitResponse> JoinEvent { get; set; }

        /// <summary>
        /// 学生退出课程命令
        /// </summary>
        public Action<string> LeaveEvent { get; set; }

        /// <summary>
        /// 获取学生正确率奖杯命令
        /// </summary>
        public Action<CupResponse> CUPEvent { get; set; }

        /// <summary>
        /// 学生倒计时命令
        /// </summary>
        public Action<CountDownResponse> CountDownEvent { get; set; }

        /// <summary>
        /// 学生举手课程命令
        /// </summary>
        public Action<HandUpResponse> HandUpEvent { get; set; }

        /// <summary>
        /// 学生上台下台名单课程命令
        /// </summary>
        public Action<PlatFormResponse> PlatFormEvent { get; set; }

        /// <summary>
        /// 学生反馈命令
        /// </summary>
        public Action<FeedBackResponse> FeedBackEvent { get; set; }

        /// <summary>
        /// 学生提问命令
        /// </summary>
        public Action<QuestionResponse> QuestionEvent { get; set; }

        /// <summary>
        /// 学生回答命令
        /// </summary>
        public Action<AnswerResponse> AnswerEvent { get; set; }

        /// <summary>
        /// 学生收到htmlkey
        /// </summary>
        public Action<HtmlResponse> HtmlEvent { get; set; }

        /// <summary>
        /// 学生切换音频源
        /// </summary>
        public Action<AudioMuteResponse> AudioMuteEvent { get; set; }

        /// <summary>
        /// 所有推流课件开关音频源
        /// </summary>
        public Action<SetAudioMuteResponse> SetAudioMuteEvent { get; set; }

        /// <summary>
        /// 判断教师端显示还是隐藏信令
        /// </summary>
        public Action<VisibleResponse> IsVisibleChangeEvent { get; set; }

        /// <summary>
        /// 单例模式
        /// </summary>
        public static LanleNexSocket Socket { get; set; } = new LanleNexSocket();
    }
}
