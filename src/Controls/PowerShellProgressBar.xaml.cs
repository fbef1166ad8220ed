/*
 * Loops a progress bar as a busy animation: a one-second dispatcher timer adds 10 per tick, Start
 * begins ticking and Stop halts it and empties the bar.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MDCAdminTool.Controls {

    /// <summary>
    /// PowerShellProgressBar
    /// </summary>
    public partial class PowerShellProgressBar : System.Windows.Controls.UserControl {

        private readonly DispatcherTimer timer;
    
        public PowerShellProgressBar()
        {
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0,0,0,1);
            timer.Tick += TimerTick;
            InitializeComponent();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // At or past Maximum the bar wraps, so with Maximum 100 it shows 90, 100, then 10.
            if (progressBar1.Value >= progressBar1.Maximum)
                progressBar1.Value = 0;
            progressBar1.Value += 10;
        }

        public void Start()
        {
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
            progressBar1.Value = 0;
        }
    }
}
