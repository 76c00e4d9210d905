/*
 * Stylet screen that holds the Lesson shown as homework details; its setter raises change
 * notification only when a value not Equal to the current one arrives, and Back returns through
 * the shell's navigation.
 */
using Stylet;
using WebApiServer.Model;

namespace LanleNex.ViewModel.Class
{
    /// <summary>
    /// 作业视图模型
    /// </summary>
    public class HomeWorkViewModel : Screen
    {
        private Lesson lesson;

        /// <summary>
        /// 课程（HomeWork 为作业详情）
        /// </summary>
        public Lesson Lesson
        {
            get => lesson;
            set
            {
                if (Equals(lesson, value))
                {
                    return;
                }

                lesson = value;
                OnPropertyChanged(nameof(Lesson));
            }
        }

        /// <summary>
        /// 返回
        /// </summary>
        public void Back()
        {
            ShellViewModel.Shell.GoBack();
        }
    }
}
