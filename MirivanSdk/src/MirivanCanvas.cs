using System;

namespace MIRIVAN
{
public class MirivanCanvas {
    /// <summary>
    /// 视图/窗口句柄
    /// Android对应View指针，iOS对应AUTKView指针，Windows对应HWND，mac对应NSView
    /// </summary>
    public IntPtr view;
    /// <summary>
    /// 渲染区域的视口模式
    /// </summary>
    public MirivanViewMode viewMode;
    // 	 使用 relative 时，可以通过该属性设置区域背景色
    // 	 该属性需要使用 ARGB 色值，比如 0xFFFF0000 是红色背景色
    /// <summary>
    /// 背景颜色
    /// </summary>
    public int backgroundColor;
}
}
