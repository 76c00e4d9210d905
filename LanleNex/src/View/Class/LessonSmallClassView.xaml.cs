/*
 * Hosts the video surfaces of a small-class lesson: teacher camera, teacher shared content, an
 * on-stage slot and five student slots. Each has a public Set method that runs on the UI thread,
 * detaches the given element from any earlier parent, sizes it and places it, or empties the slot
 * when given null. The student slots are ContentPresenters that share the "studentvideotemplate"
 * DataTemplate from headgrid's resources, so their popup and viewbox parts are found per presenter
 * with FindName. The control listens to the shell window's move, resize and state events so that
 * its popups follow the window. When unloaded, it removes those handlers and empties every slot.
 */
using LanleNex.Configuration.Language;
using LanleNex.ViewModel;
using IStreamCommunication;
using Stylet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Theme.Controls;
namespace LanleNex.View.Class
{
    /// <summary>
    /// LessonSmallClassView.xaml 的交互逻辑
    /// </summary>
    public partial class LessonSmallClassView : UserControl
    {
        public  LessonSmallClassView()
        {
            InitializeComponent();

            //窗口移动位置事件
            Window window = ShellViewModel.Shell.View as Window;
            // The subscriptions and the Unloaded cleanup are only set up when the shell's view is
            // a Window. Otherwise popups do not follow the window, and the slots are not emptied
            // on unload.
            if (window != null)
            {
                window.LocationChanged += Window_LocationChanged;
                window.SizeChanged += Window_SizeChanged;
                window.StateChanged += Window_StateChanged;
                // The window's events hold delegates to this instance, so they are removed here.
                // Emptying each slot detaches its video element so that it can be placed in
                // another parent later.
                Unloaded += (sender, e) =>
                {
                    window.LocationChanged -= Window_LocationChanged;
                    window.SizeChanged -= Window_SizeChanged;
                    window.StateChanged -= Window_StateChanged;
                    SetTeacherVideo(null);
                    SetTeacherContentVideo(null);
                    SetOnStageVideo(null);
                    // Indexes 0 to 4 are every index that SetStudentVideo accepts.
                    SetStudentVideo(null, 0);
                    SetStudentVideo(null, 1);
                    SetStudentVideo(null, 2);
                    SetStudentVideo(null, 3);
                    SetStudentVideo(null, 4);
                };
            }
        }
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Only an open HTML popup is resized. It is set to the control's size plus 18 in each
            // direction; for example, a 1000x600 control gives a 1018x618 popup.
            if (htmlpopup.IsOpen)
            {
                PopupHelper.SetPopupSize(htmlpopup, ActualWidth + 18, ActualHeight + 18, Dispatcher);
            }
        }
        /// <summary>
        /// 改变窗口时重设位置
        /// </summary>
        private void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            if(htmlpopup.IsOpen)
            {
                PopupHelper.SetPopupSize(htmlpopup, this.ActualWidth+ 18, this.ActualHeight+18, this.Dispatcher);
            }
        }
        /// <summary>
        /// 窗口移动位置事件
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Moves that arrive while the control is not loaded are ignored.
            if(IsLoaded)
            {
                // The teacher, content and HTML popups are always repositioned. A student's popup
                // is added only when FindName resolves it in that presenter, so a slot without it
                // is skipped instead of adding null.
                List<Popup> popups = new List<Popup>() { teacherviewpopup, teachercontentviewpopup ,htmlpopup};
                if(headgrid.Resources["studentvideotemplate"] is DataTemplate data)
                {                      
                    if (data.FindName("popup", myvideo) is Popup myvideopup)
                    {
                        popups.Add(myvideopup);
                    }
                    if (data.FindName("popup", studentonevideo) is Popup stdonevideoppup)
                    {
                        popups.Add(stdonevideoppup);
                    }
                    if (data.FindName("popup", studenttwovideo) is Popup sdtvideotwopup)
                    {
                        popups.Add(sdtvideotwopup);
                    }
                    if (data.FindName("popup", studentthreevideo) is Popup sdtvideothreepup)
                    {
                        popups.Add(sdtvideothreepup);
                    }
                    if (data.FindName("popup", studentfourvideo) is Popup sdtvideofourpup)
                    {
                        popups.Add(sdtvideofourpup);
                    }
                }
                PopupHelper.ResetLocation(popups.ToArray());
            }
        }
        /// <summary>
        /// Shared Opened handler: any popup that is a Visual is passed to SetNotTop.
        /// </summary>
        private void popup_Opened(object sender, EventArgs e)
        {
            if(sender is Visual visual)
            {
                PopupHelper.SetNotTop(visual);
            }
        }

        /// <summary>
        /// After the content popup opens, the teacher popup's location is recomputed as well.
        /// </summary>
        private void teachercontentpopup_Opened(object sender, EventArgs e)
        {
            if (sender is Visual visual)
            {
                PopupHelper.SetNotTop(visual);
                PopupHelper.ResetLocation(teacherviewpopup);
            }
        }
        /// <summary>
        /// The size is set before SetNotTop, using the same control-plus-18 rule as the window
        /// resize handlers.
        /// </summary>
        private void htmlpopup_Opened(object sender, EventArgs e)
        {
            if (sender is Popup pop)
            {
                PopupHelper.SetPopupSize(pop, ActualWidth+ 18, ActualHeight+18, Dispatcher);
                PopupHelper.SetNotTop(pop);
            }
        }

        /// <summary>
        /// Keeps the teacher popup aligned with the teacher view whenever that view changes size
        /// after load.
        /// </summary>
        private void teacherview_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            if (IsLoaded)
            {
                PopupHelper.ResetLocation(teacherviewpopup);
            }
        }

        private void btnfeedback_Click(object sender, System.Windows.RoutedEventArgs e)
        {
           feedback.IsOpen=! feedback.IsOpen;
        }

        /// <summary>
        /// IsChecked is a bool?, so comparing it with true treats null as unchecked and shows the
        /// cancel message. Checking uses the button's Background as the toast colour; unchecking
        /// uses its BorderBrush.
        /// </summary>
        private void btnHandUp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is ToggleButton btn)
            {
                if (btn.IsChecked==true)
                {
                    ShowToltip(LanguageConfiguration.GetStringResource("StrHandUp"), btn.Background);
                }
                else
                {
                    ShowToltip(LanguageConfiguration.GetStringResource("StrCancelHandUp"), btn.BorderBrush);
                }
            }
        }

        private void feedBack_Click(object sender, RoutedEventArgs e)
        {

            // The button's Content text is reused as the toast message.
            if (sender is Button btn)
            {
                ShowToltip(btn.Content.ToString(), btn.Background);
            }
        }

        /// <summary>
        /// 显示提示
        /// </summary>
        private void ShowToltip(string str, Brush brush)
        {
            // If storyOpacity is not in this control's resources, no toast is shown at all. The
            // text and colour are only set when the storyboard exists.
            if (Resources["storyOpacity"] is Storyboard storyboard)
            {
                bortoltip.Background = brush;
                tbxtoltip.Text = str;
                storyboard.Begin(bortoltip);
            }
        }

    


        /// <summary>
        /// 设置教师视频位置
        /// </summary>
        /// <param name="frameworkElement"></param>
        public void SetTeacherVideo(FrameworkElement frameworkElement)
        {
            // Dispatcher.Invoke is synchronous, so a caller on another thread waits until the swap
            // has finished.
            this.Dispatcher.Invoke(() =>
            {
                // The placeholder image shows exactly when null is passed. It is set before the
                // early return, so it stays correct even when nothing else changes.
                imagecomingsoon.Visibility = frameworkElement == null ? Visibility.Visible : Visibility.Collapsed;
                // Child 0 is treated as the fixed base and child 1 as the video. Nothing is done
                // if the same element is already child 1, or if no video is present and none is
                // requested.
                if ((teachervideogrid.Children.Count == 2 && teachervideogrid.Children[1] == frameworkElement)
                    || (teachervideogrid.Children.Count == 1 && frameworkElement == null))
                {
                    return;
                }                
                // The old video is removed before a new one is added, so the grid never holds more
                // than two children.
                if (teachervideogrid.Children.Count == 2)
                {
                    teachervideogrid.Children.RemoveAt(1);
                }
                if (frameworkElement != null)
                {
                    // WPF allows only one logical parent per element, so the element is detached
                    // through IUser.RemoveFromParent before it is added here.
                    if (frameworkElement.Parent != null)
                        IUser.RemoveFromParent(frameworkElement);
                    // The teacher and on-stage videos get 1920x1080; the content and student slots
                    // get 640x360.
                    frameworkElement.Width = 1920;
                    frameworkElement.Height = 1080;
                    teachervideogrid.Children.Add(frameworkElement);
                }
            });
           
        }

        /// <summary>
        /// 设置教师端共享内容位置
        /// </summary>
        /// <param name="frameworkElement"></param>
        public void SetTeacherContentVideo(FrameworkElement frameworkElement)
        {
            this.Dispatcher.Invoke(() =>
           {
               // Passing the element that is already shown is a no-op. Otherwise the old child is
               // cleared before the new one is attached.
               if (teachercontentvideoviewbox.Child == frameworkElement)
                   return;
               if (teachercontentvideoviewbox.Child != null)
                   teachercontentvideoviewbox.Child = null;
               if (frameworkElement != null)
               {
                   if (frameworkElement.Parent != null)
                       IUser.RemoveFromParent(frameworkElement);
                   frameworkElement.Width = 640;
                   frameworkElement.Height = 360;
                   teachercontentvideoviewbox.Child = frameworkElement;
               }
           });
         
        }
        /// <summary>
        /// 设置学生视频位置
        /// </summary>
        /// <param name="frameworkElement"></param>
        public void SetStudentVideo(FrameworkElement frameworkElement, int index)
        {
            // Index 0 maps to myvideo and indexes 1 to 4 map to the four other student presenters.
            // Any other index returns without changing anything.
            ContentPresenter presenter = null;
            switch (index)
            {
                case 0: presenter = myvideo; break;
                case 1: presenter = studentonevideo; break;
                case 2: presenter = studenttwovideo; break;
                case 3: presenter = studentthreevideo; break;
                case 4: presenter = studentfourvideo; break;
                default:
                    return;
            }
            // If the template or its videoviewbox Border cannot be found in this presenter, the
            // call does nothing.
            if (headgrid.Resources["studentvideotemplate"] is DataTemplate data)
            {
                if (data.FindName("videoviewbox", presenter) is Border viewbox)
                {
                    this.Dispatcher.Invoke(() =>
                   {
                       if (viewbox.Child == frameworkElement)
                           return;
                       if (viewbox.Child != null)
                           viewbox.Child = null;
                       if (frameworkElement != null)
                       {
                           if (frameworkElement.Parent != null)
                               IUser.RemoveFromParent(frameworkElement);
                           frameworkElement.Width = 640;
                           frameworkElement.Height = 360;
                           viewbox.Child = frameworkElement;
                       }
                   });
                    
                }
            }
        }

        /// <summary>
        /// 设置上下台视频位置
        /// </summary>
        /// <param name="frameworkElement"></param>
        public void SetOnStageVideo(FrameworkElement frameworkElement)
        {
            //将视频控件放到上下台控件中
                        this.Dispatcher.Invoke(() =>
            {
            // Same pattern as the teacher content slot: return if the element is already shown,
            // clear the old child, then detach, size and attach the new one.
            if (onstagevideoborder.Child == frameworkElement)
                return;
            if (onstagevideoborder.Child != null)
                onstagevideoborder.Child = null;
            if (frameworkElement != null)
            {
                if (frameworkElement.Parent != null)
                    IUser.RemoveFromParent(frameworkElement);
                frameworkElement.Width = 1920;
                frameworkElement.Height = 1080;
                onstagevideoborder.Child = frameworkElement;
                Trace.WriteLine("设置上台视频控件");
            }
            });

                       }
    }
}
