// Replaces the maker's delayed-send progress bar for the precision resistor panel: a ProgressBar and a timer.
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace Pickering.Lxi.SFP.Components
{
    /// <summary>
    /// Keeps a coarse and a fine knob together and sends their value after a short delay from the user's last change.
    /// </summary>
    public class DelayedSendProgressBar : ProgressBar
    {
        // the bar fills in StepsToSend steps of StepMilliseconds: about a second
        private const double StepMilliseconds = 50;
        private const int StepsToSend = 20;

        private Knob coarse;
        private Knob fine;

        // while the fine knob's value is handed on to the coarse knob
        private bool fineKnobTurning;

        public delegate void SendRequestDelegate(double value);

        /// <summary>
        /// Raised on the UI thread with the knobs' value when the delay has run out.
        /// </summary>
        public event SendRequestDelegate SendRequest;

        /// <summary>
        /// Enabled while a send is pending.
        /// </summary>
        public readonly System.Timers.Timer delayedSendTimer;

        public DelayedSendProgressBar()
        {
            Minimum = 0;
            Maximum = StepsToSend;
            delayedSendTimer = new System.Timers.Timer(StepMilliseconds);
            delayedSendTimer.Elapsed += (sender, e) => Dispatcher.BeginInvoke((Action)Step);
        }

        /// <summary>
        /// While true, knob changes only keep the knobs together and send nothing.
        /// </summary>
        public bool SwitchOffSendingValue { get; set; }

        /// <summary>
        /// While true (resistor open or shorted) nothing is sent.
        /// </summary>
        public bool OpenOrShortBehavior { get; set; }

        public void AttachKnobs(Knob coarse, Knob fine)
        {
            this.coarse = coarse;
            this.fine = fine;
            DependencyPropertyDescriptor valueDescriptor = DependencyPropertyDescriptor.FromProperty(Knob.ValueDP, typeof(Knob));
            valueDescriptor.AddValueChanged(coarse, coarse_ValueChanged);
            valueDescriptor.AddValueChanged(fine, fine_ValueChanged);
        }

        /// <summary>
        /// Drops a pending send and empties the bar.
        /// </summary>
        public void InterruptProgress()
        {
            delayedSendTimer.Stop();
            Value = 0;
        }

        /// <summary>
        /// Starts the delayed send afresh for the current value.
        /// </summary>
        public void ResetProgress()
        {
            InterruptProgress();
            Foreground = Brushes.Orange;
            delayedSendTimer.Start();
        }

        /// <summary>
        /// Centres the fine knob's range on the coarse value, within the coarse range.
        /// </summary>
        public void updateFineRangeEffectively()
        {
            double step = Math.Pow(10, coarse.PrecisionWeight);
            double min = coarse.Value - step;
            double max = coarse.Value + step;

            if (min < coarse.Minimum)
            {
                min = coarse.Minimum;
                max = min + 2 * step;
            }
            else if (max > coarse.Maximum)
            {
                max = coarse.Maximum;
                min = max - 2 * step;
            }
            fine.updateMinAndMaxEffectively(min, max, min == coarse.Minimum);
        }

        private void coarse_ValueChanged(object sender, EventArgs e)
        {
            if (!fineKnobTurning)
            {
                updateFineRangeEffectively();
                fine.Value = coarse.Value;
            }
            ValueChangedByUser();
        }

        private void fine_ValueChanged(object sender, EventArgs e)
        {
            fineKnobTurning = true;
            coarse.Value = fine.Value;
            fineKnobTurning = false;
            ValueChangedByUser();
        }

        private void ValueChangedByUser()
        {
            if (!SwitchOffSendingValue && !OpenOrShortBehavior)
                ResetProgress();
        }

        /// <summary>
        /// One step of the delay, on the UI thread: fills the bar and sends when it is full.
        /// </summary>
        private void Step()
        {
            if (!delayedSendTimer.Enabled)
                return;

            Value++;
            if (Value >= Maximum)
            {
                delayedSendTimer.Stop();
                Foreground = Brushes.Green;
                if (SendRequest != null)
                    SendRequest(coarse.Value);
            }
        }
    }
}
