/*
 * Holds one calendar day for the strip and month grid: its date, selection and out-of-month flags,
 * and its lesson list, with change notifications for binding. Date and Lessons also raise IsToday
 * and Count, the values derived from them.
 */
using System;
using System.Collections.Generic;
using Stylet;

namespace LanleNex.ViewModel.Class
{
    public class OneDayLesson : PropertyChangedBase
    {
        private DateTime date;

        public DateTime Date
        {
            get => date;
            set
            {
                if (DateTime.Equals(date, value))
                    return;
                date = value;
                // IsToday reads the clock each time it is evaluated, so it is raised whenever Date
                // changes; passing midnight raises nothing.
                NotifyOfPropertyChange(() => IsToday);
                NotifyOfPropertyChange(() => Date);
            }
        }

        /// <summary>
        /// Count is 0 while Lessons is null.
        /// </summary>
        public Int64 Count => Lessons == null ? 0 : Lessons.Count;

        private bool isSelected;


        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value)
                    return;
                isSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }

        public bool IsToday => Date.Date == DateTime.Now.Date;

        private bool isInactive = false;

        public bool IsInactive
        {
            get => isInactive;
            set
            {
                if (isInactive == value)
                    return;
                isInactive = value;
                NotifyOfPropertyChange(() => IsInactive);
            }
        }

        private List<WebApiServer.Model.Lesson> lessons;

        public List<WebApiServer.Model.Lesson> Lessons
        {
            get => lessons;
            set
            {
                if (Equals(lessons, value)) return;
                lessons = value;
                NotifyOfPropertyChange(() => Count);
                NotifyOfPropertyChange(() => Lessons);
            }
        }
    }
}
