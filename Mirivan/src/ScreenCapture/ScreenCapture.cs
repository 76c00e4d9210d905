/*
 * Declares the managed binding to a native capture library: static cdecl entry points that choose
 * a capture target (a screen, a screen rectangle, a window or a window region), set frame rate,
 * pixel format, cursor and exclusion lists, start and stop capture, enumerate screens and windows,
 * and manage window thumbnails. Results come back mostly through callbacks: the delegate types are
 * handed to the reg_ imports, and the native side invokes them with frame bytes, format structs,
 * window status codes or errors. The nested enums and structs mirror native definitions, so their
 * numeric values and field order form a binary contract with the library. List imports return a
 * raw native pointer and write an item count through a ref argument; that pointer is later handed
 * to the matching free import.
 */
using System;
using System.Runtime.InteropServices;

namespace Mirivan.ScreenCapture
{
    public class ScreenCapture
    {
        /// <summary>
        /// Every import uses Cdecl, and new ones must keep it: in a 32-bit process a mismatched
        /// convention leaves the stack unbalanced after the call returns.
        /// </summary>
        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_init();

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_uninit();

        /// <summary>
        /// LPStr makes the marshaler pass a temporary null-terminated ANSI copy of the directory
        /// for the duration of the call, so characters outside the system code page can be altered
        /// on the way.
        /// </summary>
        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_set_log_level(MirivanScreenCaptureLogLevel log_level, [MarshalAs(UnmanagedType.LPStr), In] string szLogDir);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_start_capture();

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_stop_capture();

        /// <summary>
        /// The result is a plain int rather than a marshaled bool, so callers test it against zero
        /// themselves.
        /// </summary>
        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int mirivan_screencapture_is_capturing();

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_set_fps(int fps);

        /// <summary>
        /// Native code receives the address of handle_list and reads count handles from it. Pass
        /// ref to the first element of an IntPtr array holding at least count entries; a blittable
        /// ref argument is pinned only while the call runs. I1 sends add as one byte instead of a
        /// four-byte Win32 BOOL.
        /// </summary>
        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_set_excluded_windows(ref IntPtr handle_list, int count, [MarshalAs(UnmanagedType.I1)] bool add);

        /// <summary>
        /// Same contract as the excluded-windows import above: a ref to the first of count
        /// contiguous handles, with add sent as a one-byte bool.
        /// </summary>
        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_set_cover_excluded_windows(ref IntPtr handle_list, int count, [MarshalAs(UnmanagedType.I1)] bool add);

        /// <summary>
        /// ulong crosses as an unsigned 64-bit value, so the offset cannot be negative.
        /// </summary>
        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_set_timestamp_offset(ulong offset);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_activate_window_when_capturing(int active);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int mirivan_screencapture_set_target_window(IntPtr handle);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int mirivan_screencapture_set_target_window_mode(MirivanScreenCaptureWindowMode mode);

        /// <summary>
        /// This takes a width and height, while MirivanScreenCaptureRect stores right and bottom.
        /// Converting a rect with left 100 and right 740 gives width 640, and top 50 with bottom
        /// 530 gives height 480.
        /// </summary>
        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int mirivan_screencapture_set_target_window_rect(int left, int top, int width, int height);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr mirivan_screencapture_get_window_screen(IntPtr handle);

        /// <summary>
        /// With I1 only one returned byte is read as the bool; the default four-byte BOOL
        /// marshaling could read unrelated high bytes. The rect holds four ints and is blittable,
        /// so the native side writes straight into the caller's struct.
        /// </summary>
        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool mirivan_screencapture_get_window_rect(IntPtr handle, ref MirivanScreenCaptureRect rect);

        /// <summary>
        /// screen has no MarshalAs attribute, and the default DllImport CharSet is Ansi, so the
        /// name is sent as a null-terminated ANSI string, just like the log directory.
        /// </summary>
        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int mirivan_screencapture_set_target_rect(string screen, int left, int top, int width, int height);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int mirivan_screencapture_set_target_screen(string screen);

        /// <summary>
        /// Flags on this and the next import are four-byte ints, not I1 bools like the
        /// exclusion-list add argument.
        /// </summary>
        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_set_cursor_visible(int visible);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_enable_click_animation(int enable);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_get_virtual_desktop_rect(ref int left, ref int top, ref int width, ref int height);

        /// <summary>
        /// Returns an unmanaged block and writes its item count into count. The pointer stays
        /// native memory until it is passed to the matching free import.
        /// </summary>
        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr mirivan_screencapture_enum_screen_list(ref UInt32 count);

        /// <summary>
        /// Takes only the pointer returned by enum_screen_list. Unlike
        /// windowthumbnail_free_windows, it takes no count.
        /// </summary>
        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_free_screen_list(IntPtr screen_list);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr mirivan_screencapture_enum_window_list(int isIncludeIconic, ref UInt32 count);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_free_window_list(IntPtr window_list);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_set_capture_video_pixel_format(MirivanScreenCaptureVideoPixelFormat format);

        /// <summary>
        /// Passing a delegate to a reg_ import creates a native thunk that does not keep the
        /// delegate alive. The instance must stay referenced, for example in a static field, for as
        /// long as native code may call it, or the garbage collector can collect it and the
        /// callback will fault. data points to length bytes of unmanaged memory; Marshal.Copy moves
        /// them into a managed array.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void mirivan_screencapture_captured_frame_available_notify_func(IntPtr data, uint length, ref MirivanScreenCaptureVideoCaptureFormat video_frame_format, UInt64 reference_time, uint reference_time_scale, IntPtr user_data);

        /// <summary>
        /// data is an opaque IntPtr that managed code never dereferences here.
        /// </summary>
        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_reg_captured_frame_available_notify(mirivan_screencapture_captured_frame_available_notify_func notify, IntPtr data);

        /// <summary>
        /// The rect arrives by value, so the callback gets its own copy of the four ints.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void mirivan_screencapture_captured_window_status_change_notify_func(MirivanScreenCaptureWindowStatus status_code, IntPtr handle, MirivanScreenCaptureRect rect, IntPtr user_data);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_reg_captured_window_status_change_notify(mirivan_screencapture_captured_window_status_change_notify_func notify, IntPtr data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void mirivan_screencapture_captured_window_moved_notify_func(IntPtr handle, int left, int top, int width, int height, IntPtr user_data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void mirivan_screencapture_capture_error_notify_func(MirivanScreenCaptureCaptureError error, IntPtr data);

        /// <summary>
        /// I1 makes enable arrive as a single byte rather than a four-byte BOOL.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void mirivan_screencapture_capture_dwm_composition_change_notify_func([MarshalAs(UnmanagedType.I1)]bool enable, IntPtr data);

        /// <summary>
        /// window_info arrives by value and contains two inline 256-character buffers, so each call
        /// builds two new managed strings.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void mirivan_screencapture_capture_process_window_change_notify_func(MirivanScreenCaptureWindowStatus status, MirivanScreenCaptureProcessWindow window_info, IntPtr user_data);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_reg_capture_error_notify(mirivan_screencapture_capture_error_notify_func notify, IntPtr data);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_reg_capture_dwm_composition_change_notify(mirivan_screencapture_capture_dwm_composition_change_notify_func notify, IntPtr data);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_screencapture_reg_capture_process_window_change_notify(mirivan_screencapture_capture_process_window_change_notify_func notify, IntPtr data);

        /// <summary>
        /// count is Int32 here, while the screencapture enumerators use UInt32.
        /// </summary>
        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr mirivan_windowthumbnail_find_windows(ref Int32 count);

        /// <summary>
        /// Unlike the screencapture free imports, this also needs a count; pass the value
        /// find_windows wrote for this same pointer.
        /// </summary>
        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_windowthumbnail_free_windows(IntPtr window_list, Int32 count);

        /// <summary>
        /// Both rects go by ref as blittable structs, so the native side reads the caller's memory
        /// directly.
        /// </summary>
        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool mirivan_windowthumbnail_register(IntPtr destination_handle, int thumbnail_id, ref MirivanScreenCaptureRect destination_rect, ref MirivanScreenCaptureRect destination_client_rect);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool mirivan_windowthumbnail_update(int thumbnail_id, ref MirivanScreenCaptureRect destination_rect, ref MirivanScreenCaptureRect destination_client_rect);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool mirivan_windowthumbnail_window_checkStatus(IntPtr handle);


        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool mirivan_windowthumbnail_unregister(int thumbnail_id);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool mirivan_windowthumbnail_show_source_window(IntPtr handle, MirivanThumbnailShowWindowCmd cmd);

        /// <summary>
        /// MirivanThumbnailWindowInfo holds an inline string and is therefore not blittable, so the
        /// callback gets a marshaled copy. icon_bits and image_bits stay raw native pointers and
        /// are not copied.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void mirivan_windowthumbnail_window_status_change_notify_func(MirivanThumbnailWindowStatus status_code, ref MirivanThumbnailWindowInfo window_info, IntPtr user_data);

        [DllImport("MirivanScreenCapture.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void mirivan_windowthumbnail_reg_window_status_change_notify(mirivan_windowthumbnail_window_status_change_notify_func notify, IntPtr user_data);
        

        /// <summary>
        /// Enum values cross as four-byte ints, so each number here must match the native constant
        /// exactly.
        /// </summary>
        public enum MirivanScreenCaptureLogLevel
        {
            kMirivanLogLevelGrievous = 0,
            kMirivanLogLevelError = 1,
            kMirivanLogLevelWarning = 2,
            kMirivanLogLevelGeneric = 3,
            kMirivanLogLevelDebug = 4

        }
        /// <summary>
        /// There is no member with value 0, so default(MirivanScreenCaptureCaptureError) is an
        /// unnamed value.
        /// </summary>
        public enum MirivanScreenCaptureCaptureError
        {
            kMirivanCaptureErrorUnexpected = 1,
            kMirivanCaptureErrorTargetUnspecified = 2,
            kMirivanCaptureErrorTargetInvalid = 3,
            kMirivanCaptureErrorCaptureFunctionFailed = 4,
            KMirivanCaptureErrorScreenChange = 5
        };
        /// <summary>
        /// Numbering starts at 1, so a zero-initialized field of this type holds no named mode.
        /// </summary>
        public enum MirivanScreenCaptureWindowMode
        {
            kMirivanScreenCaptureWindowModeWindow = 1,
            kMirivanScreenCaptureWindowModeClient = 2,
            kMirivanScreenCaptureWindowModeRgn1 = 3,
            kMirivanScreenCaptureWindowModeRgn2 = 4,
            kMirivanScreenCaptureWindowModeRgn3 = 5
        }
        /// <summary>
        /// CVImageBuffer jumps to 100, and values 6 to 99 have no name, so a cast from an unknown
        /// native value still succeeds but matches no member.
        /// </summary>
        public enum MirivanScreenCaptureVideoPixelFormat
        {
            kMirivanPixelFormatUnknown = 0,
            kMirivanPixelFormatI420 = 1,
            kMirivanPixelFormatNV12 = 2,
            kMirivanPixelFormatNV21 = 3,
            kMirivanPixelFormatBGRA32 = 4,
            kMirivanPixelFormatRGBA32 = 5,
            kMirivanPixelFormatCVImageBuffer = 100
        }
        /// <summary>
        /// 0 means no change; the other codes describe window events.
        /// </summary>
        public enum MirivanScreenCaptureWindowStatus
        {
            kMirivanScreenCaptureWindowNoChange = 0,
            kMirivanScreenCaptureWindowDestroy = 1,
            kMirivanScreenCaptureWindowMaximize = 2,
            kMirivanScreenCaptureWindowMinimize = 3,
            kMirivanScreenCaptureWindowActive = 4,
            kMirivanScreenCaptureWindowDeactive = 5,
            kMirivanScreenCaptureWindowShow = 6,
            kMirivanScreenCaptureWindowHide = 7,
            kMirivanScreenCaptureWindowMove = 8,
            kMirivanScreenCaptureWindowCover = 9,
            kMirivanScreenCaptureWindowUnCover = 10
        }
        public enum MirivanThumbnailShowWindowCmd
        {
            kMirivanThumbnailShowWindowCmdShow = 1,
            kMirivanThumbnailShowWindowCmdHide = 2,
            kMirivanThumbnailShowWindowCmdMax = 3,
            kMirivanThumbnailShowWindowCmdMin = 4,
            kMirivanThumbnailShowWindowCmdActive = 5
        }
        /// <summary>
        /// Only the first member is set explicitly, and each later one counts up by one: Create is
        /// 1, Destroy 2, Invalid 3, CaptureChange 4 and Thumbnail 5.
        /// </summary>
        public enum MirivanThumbnailWindowStatus
        {
            kMirivanThumbnailWindowStatusCreate = 1,
            kMirivanThumbnailWindowStatusDestroy,
            kMirivanThumbnailWindowStatusInvalid,
            kMirivanThumbnailWindowStatusCaptureChange,
            kMirivanThumbnailWindowStatusThumbnail
        }
        
        /// <summary>
        /// Stores edges, not a size: width is right minus left, and height is bottom minus top.
        /// </summary>
        public struct MirivanScreenCaptureRect
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// With no StructLayout attribute, C# structs are Sequential with CharSet Ansi. Each
        /// 256-character field therefore takes 256 inline bytes, is cut to 255 characters plus a
        /// terminator, and is followed by the pointer-sized handle.
        /// </summary>
        public struct MirivanScreenCaptureProcessWindow
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string process_path;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string window_title;
            public IntPtr handle;
        }

        /// <summary>
        /// Marshal.SizeOf gives 36 bytes: 32 inline ANSI bytes for name, then the four-byte
        /// is_primary.
        /// </summary>
        public struct MirivanScreenCaptureScreenItem
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string name;
            public int is_primary;
        }

        /// <summary>
        /// strides is four 32-bit values laid inline after width and height, which makes the struct
        /// 32 bytes: 4 plus 4 plus 16 plus 4 plus 4. The I4 subtype only sets the element width, so
        /// a uint keeps its bits.
        /// </summary>
        public struct MirivanScreenCaptureVideoCaptureFormat
        {
            public uint width;
            public uint height;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.I4)]
            public uint[] strides;
            public uint rotation;
            public MirivanScreenCaptureVideoPixelFormat video_pixel_format;
        };

        /// <summary>
        /// handle comes first, so its offset is 0 and each 256-byte title and image_path buffer
        /// follows it.
        /// </summary>
        public struct MirivanScreenCaptureWindowItem
        {
            public IntPtr handle;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string title;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string image_path;
        }

        /// <summary>
        /// isScreen and isSDKRender are single bytes rather than bools, so they are copied without
        /// bool conversion and take one byte each before the struct's trailing padding.
        /// </summary>
        public struct MirivanThumbnailWindowInfo
        {
            public int thumbnail_id;
            public IntPtr handle;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string window_title;
            public IntPtr icon_bits;
            public IntPtr image_bits;
            public byte isScreen;
            public byte isSDKRender;
        }
        /// <summary>
        /// Every field is blittable, so Marshal.PtrToStructure reads this struct with no string or
        /// array conversion. bits remains a native pointer.
        /// </summary>
        public struct MirivanThumbnailBitmap
        {
            public int width;
            public int height;
            public int format;
            public UInt32 len;
            public IntPtr bits;
        }
    }
}
