/*
 * Holds one playback device entry for a selectable list: its position, whether it is chosen, and
 * its NAudio capabilities record. Each setter returns early when the new value equals the stored
 * one, so OnPropertyChanged is called only on a real change, with the property's name.
 */
using NAudio.Wave;
using System.Collections.Generic;

namespace Theme.Controls
{
    public class SpeakerDevice : PropertyChangedBase
    {
        int _Index;
        public int Index
        {
            get => _Index;
            set
            {
                if (_Index == value)
                {
                    return;
                }
                _Index = value;
                OnPropertyChanged("Index");
            }
        }
        bool _IsSelected;
        public bool IsSelected
        {
            get => _IsSelected;
            set
            {
                if (_IsSelected == value)
                {
                    return;
                }
                _IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        WaveOutCapabilities _Device;
        public WaveOutCapabilities Device
        {
            get => _Device;
            set
            {
                // WaveOutCapabilities is a struct, so the default comparer compares field values,
                // and assigning an equal record raises nothing.
                if (EqualityComparer<WaveOutCapabilities>.Default.Equals(_Device, value))
                {
                    return;
                }
                _Device = value;
                OnPropertyChanged("Device");
            }
        }
    }
}
