/*
 * Turns annotation and whiteboard manager callbacks into .NET events while still forwarding each
 * callback to an INemoServiceObserver. DrawingBoardEvents owns six events plus protected raise
 * methods. Its two subclasses implement the manager callback interfaces: each callback method
 * first raises the matching event, then calls the observer's method of the same kind. Both
 * subclasses share the base, so subscribers can tell the source apart only by the sender string
 * each instance passes, AnnotationSender or WhiteboardSender. The EventArgs classes carry the
 * callback arguments as public fields.
 */
using VellaLix.Module.WebSocket;
using VellaLix.Service.Types;
using System;

namespace VellaLix.Service
{
    public class DrawingBoardEvents
    {
        /// <summary>
        /// Sender value for annotation events; subscribers can compare the event's sender object
        /// against this string to learn the source.
        /// </summary>
        public const string AnnotationSender = "Annotation";

        public const string WhiteboardSender = "Whiteboard";

        /// <summary>
        /// Fixed at construction and passed as the sender argument of every event this instance
        /// raises, instead of this object itself.
        /// </summary>
        private readonly string sender;

        public DrawingBoardEvents(string sender)
        {
            this.sender = sender;
        }

        /// <summary>
        /// 画板服务器连接状态变更事件
        /// </summary>
        public event EventHandler<WsStatusEventArgs> ServerConnChangedEvent;

        /// <summary>
        /// 通知画板服务器连接状态变更
        /// </summary>
        /// <param name="status"></param>
        protected void DrawingBoardServerConnChanged(WSConnectionStatus status)
        {
            // The null-conditional invoke makes each raise a no-op when nothing is subscribed; the
            // same pattern holds for all raise methods below.
            ServerConnChangedEvent?.Invoke(sender, new WsStatusEventArgs(status));
        }

        /// <summary>
        /// 打开画板事件
        /// </summary>
        public event EventHandler<DrawingBoardOpenedEventArgs> OpenedEvent;

        /// <summary>
        /// 通知打开画板事件
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected void DrawingBoardOpened(int width, int height)
        {
            // Width and height are passed through unchanged; no range check is made here.
            OpenedEvent?.Invoke(sender, new DrawingBoardOpenedEventArgs(width, height));
        }

        /// <summary>
        /// 关闭画板事件
        /// </summary>
        public event EventHandler ClosedEvent;

        /// <summary>
        /// 通知关闭画板事件
        /// </summary>
        protected void DrawingBoardClosed()
        {
            // Events without payload use EventArgs.Empty rather than allocating a new args object.
            ClosedEvent?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>
        /// 绘制线条事件
        /// </summary>
        public event EventHandler<DrawingBoardLineDrawedEventArgs> LineDrawedEvent;

        /// <summary>
        /// 通知画板开始绘制线条
        /// </summary>
        /// <param name="data">绘制线条的数据</param>
        protected void DrawingBoardLineDrawed(DrawLineResponseData data)
        {
            LineDrawedEvent?.Invoke(sender, new DrawingBoardLineDrawedEventArgs(data));
        }

        /// <summary>
        /// 清屏事件
        /// </summary>
        public event EventHandler AllLinesClearedEvent;

        /// <summary>
        /// 通知清屏事件
        /// </summary>
        protected void DrawingBoardAllLinesCleared()
        {
            AllLinesClearedEvent?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>
        /// 远端收到线条事件
        /// </summary>
        public event EventHandler<DrawingBoardLineRecvedEventArgs> LineRecvedEvent;

        /// <summary>
        /// 通知远端收到线条事件
        /// </summary>
        /// <param name="data">通知信息</param>
        protected void DrawingBoardLineRecved(NotifyRecvedCommandMetaData data)
        {
            LineRecvedEvent?.Invoke(sender, new DrawingBoardLineRecvedEventArgs(data));
        }
    }

    /// <summary>
    /// Carries the new connection status in a public mutable field, as do the other args classes
    /// below.
    /// </summary>
    public class WsStatusEventArgs : EventArgs
    {
        public WSConnectionStatus status;

        public WsStatusEventArgs(WSConnectionStatus status)
        {
            this.status = status;
        }
    }

    public class DrawingBoardOpenedEventArgs : EventArgs
    {
        public int width;
        public int height;

        public DrawingBoardOpenedEventArgs(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class DrawingBoardLineDrawedEventArgs : EventArgs
    {
        public DrawLineResponseData data;

        public DrawingBoardLineDrawedEventArgs(DrawLineResponseData data)
        {
            this.data = data;
        }
    }

    public class DrawingBoardLineRecvedEventArgs : EventArgs
    {
        public NotifyRecvedCommandMetaData data;

        public DrawingBoardLineRecvedEventArgs(NotifyRecvedCommandMetaData data)
        {
            this.data = data;
        }
    }

    /// <summary>
    /// The constructor tags all events with AnnotationSender. The observer is stored without a null
    /// check, so it must be non-null or every callback throws after its event has fired.
    /// </summary>
    public class AnnotationEventConverter : DrawingBoardEvents, IAnnotationMgrCallbacks
    {
        private readonly INemoServiceObserver observer;

        public AnnotationEventConverter(INemoServiceObserver observer) : base(AnnotationSender)
        {
            this.observer = observer;
        }

        public void onAnnotationServerConnChanged(WSConnectionStatus status)
        {
            // The event is raised first and synchronously, so an exception thrown by an event
            // subscriber propagates and the observer call is skipped.
            DrawingBoardServerConnChanged(status);
            observer.onAnnotationServerConnChanged(status);
        }

        public void onAnnotationOpened(int width, int height)
        {
            DrawingBoardOpened(width, height);
            observer.onAnnotationOpened(width, height);
        }

        public void onAnnotationClosed()
        {
            DrawingBoardClosed();
            observer.onAnnotationClosed();
        }

        public void onAnnotationLineDrawed(DrawLineResponseData data)
        {
            DrawingBoardLineDrawed(data);
            observer.onAnnotationLineDrawed(data);
        }

        public void onAnnotationAllLinesCleared()
        {
            DrawingBoardAllLinesCleared();
            observer.onAnnotationAllLinesCleared();
        }

        public void onAnnotationNotifyLineRecved(NotifyRecvedCommandMetaData data)
        {
            DrawingBoardLineRecved(data);
            observer.onAnnotationNotifyLineRecved(data);
        }
    }

    /// <summary>
    /// Same pattern as the annotation converter, but for whiteboard callbacks, tagging every event
    /// with WhiteboardSender so one subscriber can handle both boards.
    /// </summary>
    public class WhiteboardEventConverter : DrawingBoardEvents, IWhiteboardMgrCallbacks
    {
        private readonly INemoServiceObserver observer;

        public WhiteboardEventConverter(INemoServiceObserver observer) : base(WhiteboardSender)
        {
            this.observer = observer;
        }

        public void onWhiteboardServerConnChanged(WSConnectionStatus status)
        {
            DrawingBoardServerConnChanged(status);
            observer.onWhiteboardServerConnChanged(status);
        }

        public void onWhiteboardOpened(int width, int height)
        {
            DrawingBoardOpened(width, height);
            observer.onWhiteboardOpened(width, height);
        }

        public void onWhiteboardClosed()
        {
            DrawingBoardClosed();
            observer.onWhiteboardClosed();
        }

        public void onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            DrawingBoardLineDrawed(data);
            observer.onWhiteboardLineDrawed(data);
        }

        public void onWhiteboardAllLinesCleared()
        {
            DrawingBoardAllLinesCleared();
            observer.onWhiteboardAllLinesCleared();
        }

        /// <summary>
        /// The whiteboard callback is named differently from the annotation one but raises the same
        /// LineRecvedEvent, forwarding the metadata untouched.
        /// </summary>
        public void onWhiteboardNotifyRecved(NotifyRecvedCommandMetaData data)
        {
            DrawingBoardLineRecved(data);
            observer.onWhiteboardNotifyRecved(data);
        }
    }
}
