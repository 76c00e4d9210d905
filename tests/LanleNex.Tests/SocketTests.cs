/*
 * Runs a raw TCP listener on loopback port 3569 and checks the classroom socket client against
 * hand-written frames. Each frame is a two-byte big-endian length followed by that many bytes of
 * UTF-8 JSON. The tests check the INIT frame sent after Connect and that pushes raise the matching
 * callback only for the joined room. They also check that a frame split over several writes is
 * reassembled and that several frames in one write are all parsed. Callbacks feed
 * BlockingCollections so the test thread can wait for each event with a timeout.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using IMSocket;
using IMSocket.Model;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LanleNex.Tests
{
    public class SocketTests : IDisposable
    {
        /// <summary>
        /// The client is expected to connect to this fixed port. The listener starts in the
        /// constructor so the connection can queue in its backlog before AcceptTcpClientAsync runs.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 3569);
        readonly LanleNexSocket socket = new LanleNexSocket();

        public SocketTests()
        {
            listener.Start();
            Environment.SetEnvironmentVariable("QUAVODEX_SERVER", "http://127.0.0.1:5080");
        }

        public void Dispose()
        {
            // The client is disposed before the listener stops, so its connection closes first.
            socket.Dispose();
            listener.Stop();
            Environment.SetEnvironmentVariable("QUAVODEX_SERVER", null);
        }

        static async Task<string> ReadFrame(NetworkStream stream)
        {
            var head = new byte[2];
            // ReadExactlyAsync keeps reading until the buffer is full and throws if the stream
            // ends first.
            await stream.ReadExactlyAsync(head);
            // High byte first: header bytes 0x01 and 0x2C give 256 + 44 = 300 body bytes.
            var body = new byte[head[0] << 8 | head[1]];
            await stream.ReadExactlyAsync(body);
            return Encoding.UTF8.GetString(body);
        }

        static byte[] Frame(string json)
        {
            var body = Encoding.UTF8.GetBytes(json);
            // Only the low 16 bits of the length fit in the header, so test frames must stay below
            // 65536 bytes.
            return new[] { (byte)(body.Length >> 8), (byte)body.Length }.Concat(body).ToArray();
        }

        [Fact]
        public async Task JoiningARoomSendsInitAndOnlyThatRoomsSignalsAreRaised()
        {
            var handUps = new BlockingCollection<HandUpResponse>();
            var plays = new BlockingCollection<List<InitResponse>>();
            socket.HandUpEvent = handUps.Add;
            socket.PlaysEvent = plays.Add;

            // Connect returns before the test accepts the peer, so the accept below picks up the
            // queued connection.
            Assert.True(socket.Connect(new InitRequest { roomid = "R1", playerid = "P1", userid = "7", username = "amy", playerdevice = 1 }));
            using var peer = await listener.AcceptTcpClientAsync();
            var stream = peer.GetStream();

            // The first frame is expected to be INIT, with the request fields nested under
            // SignalInit.req.
            var init = JObject.Parse(await ReadFrame(stream));
            Assert.Equal("INIT", (string)init["SignalInit"]["event"]);
            Assert.Equal("R1", (string)init["SignalInit"]["req"]["roomid"]);
            Assert.Equal("7", (string)init["SignalInit"]["req"]["userid"]);
            Assert.Equal(1, (int)init["SignalInit"]["req"]["playerdevice"]);

            // This push differs from the joined one in both room and event-name case. The
            // assertions below expect it to raise nothing.
            await stream.WriteAsync(Frame("{\"code\":200,\"event\":\"handup\",\"data\":{\"roomid\":\"R2\",\"playerid\":\"P9\",\"instruct\":10001}}"));
            // The pause makes the client handle this push on its own before the next one arrives.
            await Task.Delay(300);
            await stream.WriteAsync(Frame("{\"code\":200,\"event\":\"HANDUP\",\"data\":{\"roomid\":\"R1\",\"playerid\":\"P2\",\"instruct\":10001}}"));

            Assert.True(handUps.TryTake(out var handUp, TimeSpan.FromSeconds(5)));
            Assert.Equal(("R1", "P2", 10001), (handUp.roomid, handUp.playerid, handUp.instruct));
            // A second hand-up within 300 ms would mean the other room's push was raised too.
            Assert.False(handUps.TryTake(out _, TimeSpan.FromMilliseconds(300)));

            // The player list holds one entry for the joined room and one for another room, and
            // only the first is expected in the callback.
            await stream.WriteAsync(Frame("{\"code\":200,\"event\":\"PLAYS\",\"data\":[{\"RoomId\":\"R1\",\"PlayId\":\"P1\",\"UserName\":\"amy\"},{\"RoomId\":\"R2\",\"PlayId\":\"P9\"}]}"));
            Assert.True(plays.TryTake(out var players, TimeSpan.FromSeconds(5)));
            Assert.Equal("amy", Assert.Single(players).UserName);

            var split = Frame("{\"code\":200,\"event\":\"HANDUP\",\"data\":{\"roomid\":\"R1\",\"playerid\":\"P3\",\"instruct\":10002}}");
            // The chunks are 1 byte (only the high length byte), then 20 bytes (the low byte and
            // the start of the JSON), then the rest. Each write is followed by a pause so the
            // client sees them as separate reads.
            foreach (var (start, length) in new[] { (0, 1), (1, 20), (21, split.Length - 21) })
            {
                await stream.WriteAsync(split.AsMemory(start, length));
                await Task.Delay(300);
            }
            Assert.True(handUps.TryTake(out handUp, TimeSpan.FromSeconds(5)));
            Assert.Equal("P3", handUp.playerid);
        }

        [Fact]
        public async Task TheRoomsCupCountdownAndQuestionPushesAreRaisedWithTheirData()
        {
            var cups = new BlockingCollection<CupResponse>();
            var countDowns = new BlockingCollection<CountDownResponse>();
            var questions = new BlockingCollection<QuestionResponse>();
            (socket.CUPEvent, socket.CountDownEvent, socket.QuestionEvent) = (cups.Add, countDowns.Add, questions.Add);

            Assert.True(socket.Connect(new InitRequest { roomid = "R1", playerid = "P1", userid = "7" }));
            using var peer = await listener.AcceptTcpClientAsync();
            // All three frames go out in a single write, so one read may hold several frames back
            // to back.
            await peer.GetStream().WriteAsync(Frame("{\"code\":200,\"event\":\"CUP\",\"data\":{\"roomid\":\"R1\",\"playerid\":\"P2\",\"username\":\"bo\",\"count\":3}}")
                .Concat(Frame("{\"code\":200,\"event\":\"COUNTDOWN\",\"data\":{\"roomid\":\"R1\",\"instruct\":10001,\"time\":60}}"))
                .Concat(Frame("{\"code\":200,\"event\":\"QUESTION\",\"data\":{\"roomid\":\"R1\",\"questionid\":\"5\",\"answertype\":30001,\"instruct\":10001,\"time\":30,\"optionids\":[\"8\",\"9\"]}}")).ToArray());

            Assert.True(cups.TryTake(out var cup, TimeSpan.FromSeconds(5)));
            Assert.Equal(("P2", "bo", 3), (cup.playerid, cup.username, cup.count));
            Assert.True(countDowns.TryTake(out var countDown, TimeSpan.FromSeconds(5)));
            // The countdown push carrying instruct 10001 is expected to arrive with IsBegin set.
            Assert.Equal((true, 60), (countDown.IsBegin, countDown.time));
            Assert.True(questions.TryTake(out var question, TimeSpan.FromSeconds(5)));
            // optionids is joined with commas so the whole list compares in one tuple.
            Assert.Equal(("5", 30001, 30, "8,9"), (question.questionid, question.answertype, question.time, string.Join(",", question.optionids)));
        }
    }
}
