/*
 * Exposes the machine's battery state as bindable properties and tells listeners when to re-read
 * them. A background thread raises PropertyChanged every pollSpeed milliseconds, and a power
 * status change from SystemEvents raises it too, so bindings refresh on both a timer and real
 * power events. The properties read BatteryStatus on every get and cache nothing. Dispose ends the
 * polling loop and unhooks the power event.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Microsoft.Win32;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
    public class BatteryLevel : IDisposable, INotifyPropertyChanged
    {
        private bool _disposed;

        public BatteryLevel(int pollSpeed)
        {
            // A background thread does not keep the process alive, so an undisposed instance does
            // not block exit.
            new Thread(() =>
            {
                while (!_disposed)
                {
                    // Sleeping before raising means the first timed notification arrives one full
                    // interval after construction.
                    Thread.Sleep(pollSpeed);
                    // A null property name tells bindings that every property may have changed.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
                }
            })
            {
                IsBackground = true
            }.Start();
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
        }

        public double? BatteryLife
        {
            get
            {
                if (!HasBattery)
                {
                    // Returning null lets a binding show nothing on machines without a battery,
                    // instead of a meaningless percentage.
                    return null;
                }

                return BatteryStatus.BatteryLifePercent;
            }
        }

        public bool HasBattery => BatteryStatus.HasBattery;

        public bool IsCritical => BatteryStatus.IsCritical;

        public bool IsLow => BatteryStatus.IsLow;

        public bool IsHigh => BatteryStatus.IsHigh;

        public bool IsPluggedIn => BatteryStatus.IsPluggedIn;

        public event PropertyChangedEventHandler PropertyChanged;

        public void Dispose()
        {
            // The loop only sees this flag after its current sleep ends, so one more notification
            // can follow Dispose.
            _disposed = true;
            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
        }

        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Suspend and resume are ignored; only battery or AC status changes prompt a refresh.
            if (e.Mode != PowerModes.StatusChange)
            {
                return;
            }

            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(null));
                return;
            }
        }
    }
}
