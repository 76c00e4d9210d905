// Part of the ClassroomServer stand-in: the class platform's signalling socket on TCP 3569 (2-byte big-endian length + UTF-8 JSON).
// INIT puts the sender in its room and is answered with PLAYS (the room's members) and JOIN (to the whole room); any other
// event goes to the room's other members as {"code":200,"event":...,"data":req}; a member that leaves or drops is announced
// to its room with LEAVE (data = its player id). Heartbeats are read and dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using IMSocket.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ClassroomServer
{
    static class Signalling
    {
        class Member { public NetworkStream Stream; public InitResponse Info; }

        static readonly List<Member> Members = new List<Member>();

        public static async Task Run(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client));
            }
        }

        static List<Member> Room(Member me) => Members.Where(m => m.Info.RoomId == me.Info.RoomId).ToList();

        static void Serve(TcpClient client)
        {
            var me = new Member { Stream = client.GetStream() };
            var head = new byte[2];
            try
            {
                while (true)
                {
                    me.Stream.ReadExactly(head);
                    var data = new byte[head[0] << 8 | head[1]];
                    me.Stream.ReadExactly(data);
                    var frame = JObject.Parse(Encoding.UTF8.GetString(data));
                    if (frame["Heartbeat"] != null) continue;
                    var message = frame.Properties().First().Value;
                    var ev = ((string)message["event"])?.ToUpper();
                    var req = message["req"];
                    lock (Members)
                    {
                        if (ev == "INIT")
                        {
                            var init = req.ToObject<InitRequest>();
                            Members.RemoveAll(m => m == me || m.Info.RoomId == init.roomid && m.Info.PlayId == init.playerid);
                            me.Info = new InitResponse { RoomId = init.roomid, PlayId = init.playerid, UserId = init.userid, UserName = init.username, PlayerDevice = init.playerdevice, IsVisible = init.isvisible, IsHandUp = 1 };
                            Members.Add(me);
                            Console.WriteLine($"signalling: {init.username} ({init.playerid}) joins room {init.roomid}");
                            Send(me, "PLAYS", Room(me).Select(m => m.Info).ToList());
                            foreach (var m in Room(me)) Send(m, "JOIN", me.Info);
                        }
                        else if (me.Info != null)
                        {
                            if (ev == "HANDUP" && (string)req["playerid"] == me.Info.PlayId) me.Info.IsHandUp = (int)req["instruct"] == 10001 ? 2 : 1;
                            foreach (var m in Room(me).Where(m => m != me)) Send(m, ev, ev == "LEAVE" ? req["playerid"] : req);
                        }
                    }
                }
            }
            catch (Exception) { }
            lock (Members)
            {
                if (Members.Remove(me))
                {
                    Console.WriteLine($"signalling: {me.Info.UserName} ({me.Info.PlayId}) leaves room {me.Info.RoomId}");
                    foreach (var m in Room(me)) Send(m, "LEAVE", me.Info.PlayId);
                }
            }
            client.Close();
        }

        static void Send(Member to, string ev, object data)
        {
            var json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { code = 200, @event = ev, data }));
            var frame = new byte[json.Length + 2];
            frame[0] = (byte)(json.Length >> 8);
            frame[1] = (byte)json.Length;
            json.CopyTo(frame, 2);
            try { to.Stream.Write(frame); } catch (Exception) { }
        }
    }
}
