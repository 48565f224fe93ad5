/*
 * Pop-up notification windows that stack upward from the bottom-right corner of the work area. On
 * load, a static list of open toasts decides where the new window starts, and a one-shot timer
 * then hides it after Timeout unless the mouse is over it. When a hide animation completes, the
 * toast leaves the list and the toasts after it slide down into the gap. ToastContent must be set
 * before the window loads.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;

namespace Fax.XamlTools
{
  /// <summary>
  /// Interaction logic for ToastWindow.xaml
  /// </summary>
  public partial class ToastWindow : Window
  {
    /// <summary>
    /// Open toasts in the order they were shown, shared by all instances; a toast's place in this
    /// list sets how high it stacks.
    /// </summary>
    private static readonly List<ToastWindow> ToastWindows = new List<ToastWindow>();

    private Timer timer;
    private bool mouseOver;
    private readonly Storyboard showStory, hideStory, lowerStory;
    private readonly DoubleAnimation topAnimation, heightAnimation, lowerAnimation;

    public ToastWindow()
    {
      this.InitializeComponent();
      this.Title = "";
      this.showStory = (Storyboard)this.FindResource("ShowStory");
      this.hideStory = (Storyboard)this.FindResource("HideStory");
      this.lowerStory = (Storyboard)this.FindResource("LowerStory");

      // Children are taken by index and cast, so ShowStory must hold the height animation first
      // and the top animation second.
      this.heightAnimation = (DoubleAnimation)this.showStory.Children[0];
      this.topAnimation = (DoubleAnimation)this.showStory.Children[1];
      this.lowerAnimation = (DoubleAnimation)this.lowerStory.Children[0];


      Storyboard.SetTarget(this.showStory, this);
      Storyboard.SetTarget(this.hideStory, this);
      Storyboard.SetTarget(this.lowerStory, this);
    }

    public UIElement ToastContent
    {
      // The container holds at most one child, because the setter clears it before adding.
      get { return this.ToastContainer.Children.Count > 0 ? this.ToastContainer.Children[0] : null; }
      set
      {
        if (this.ToastContainer.Children.Count > 0)
        {
          this.ToastContainer.Children.Clear();
        }

        this.ToastContainer.Children.Add(value);
      }
    }

    private double FinalHeight { get; set; }
    public int Timeout { get; set; }

    private void WindowLoaded(object sender, RoutedEventArgs e)
    {
      double screenHeight;

      if (ToastWindows.Count > 0)
      {
        screenHeight = (SystemParameters.WorkArea.Height - 20);
        ToastWindows.ForEach(t =>
        {
          // Each toast already shown takes its height plus a 20 gap; with a 1000-high work area
          // and one 100-high toast, 980 - 120 = 860, so this toast rises from 860 to 860 minus its
          // own height.
          screenHeight -= ((int)t.FinalHeight + 20);
        });
      }
      else
      {
        screenHeight = (SystemParameters.WorkArea.Height - 20);
      }

      this.Left = (SystemParameters.WorkArea.Width - this.Width) - 20;

      this.topAnimation.From = screenHeight;
      this.topAnimation.To = screenHeight - this.ToastContent.RenderSize.Height;
      this.heightAnimation.To = this.ToastContent.RenderSize.Height;

      this.showStory.Begin(this);

      this.FinalHeight = this.ToastContent.RenderSize.Height;

      // creates the timer and set the related event handler
      this.timer = new Timer(this.Timeout);
      this.timer.Elapsed += this.TimerElapsed;
      // With AutoReset false the timer fires once; CloseToast restarts it by hand when the toast
      // has to wait.
      this.timer.AutoReset = false;
      this.timer.Start();

      ToastWindows.Add(this);
    }

    private void TimerElapsed(object sender, ElapsedEventArgs e)
    {
      // Elapsed is raised on a thread-pool thread, so closing is passed to the window's dispatcher
      // thread.
      this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(this.CloseToast));
    }

    private void CloseToast()
    {
      if (!this.mouseOver)
      {
        this.hideStory.Completed += this.HideStoryCompleted;
        this.hideStory.Begin();

        this.timer.Stop();
        this.timer.Dispose();
      }
      else
      {
        // While hovered, the toast waits another full Timeout before trying again.
        this.timer.Start();
      }
    }

    private void HideStoryCompleted(object sender, EventArgs e)
    {
      // This toast is removed first so it is not moved. Every toast stacked above it then drops by
      // this toast's height plus 20.
      int index = ToastWindows.IndexOf(this);
      ToastWindows.Remove(this);
      for (int i = index; i < ToastWindows.Count; i++)
      {
        ToastWindows[i].LowerToast((int)this.FinalHeight);
      }
      this.Close();
    }

    private void WindowMouseEnter(object sender, MouseEventArgs e)
    {
      this.mouseOver = true;
    }

    private void WindowMouseLeave(object sender, MouseEventArgs e)
    {
      this.mouseOver = false;
    }

    private void LowerToast(int height)
    {
      // Moves down by the closed toast's height plus the same 20 gap used on load; for example,
      // Top 760 and height 100 animate to 880.
      this.lowerAnimation.To = this.Top + height + 20;
      this.lowerAnimation.From = this.Top;

      this.lowerStory.Begin();
    }
  }
}
