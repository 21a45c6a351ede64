/*
 * Shows an About window whose credits scroll on their own. A 20 ms DispatcherTimer moves a scroll
 * target by a velocity vector on each tick and reverses direction at the top and at MaximumHeight.
 * Pressing the mouse over the ScrollViewer starts a drag: the preview mouse handlers scroll
 * directly while the timer samples pointer movement into velocity, so after release the content
 * keeps moving at the last drag speed. Credit texts come from LanguageManager, and MaximumHeight
 * is reset once the view has loaded. The remaining helpers build stack panels, BBCode blocks and a
 * license box read from per-language RTF files under a named mutex.
 */
using System.ServiceProcess;
using ModernUI;
using System.Windows.Media;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Input;
using MahApps.Metro.Controls;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace Wix.Win8SetupBootstrapper.Windows
{
    /// <summary>
    ///     Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : MetroWindow
    {
        /// <summary>
        /// Offset the ScrollViewer is moved to; the timer advances it by velocity and the
        /// mouse-move handler sets it from the drag.
        /// </summary>
        private Point scrollTarget;
        /// <summary>
        /// Pointer position, relative to the window, at the moment a drag began.
        /// </summary>
        private Point scrollStartPoint;
        /// <summary>
        /// ScrollViewer offsets captured at drag start; drag distance is added to these, not to the
        /// current scroll position.
        /// </summary>
        private Point scrollStartOffset;
        /// <summary>
        /// Pointer position seen on the previous timer tick during a drag, used to turn movement
        /// into velocity.
        /// </summary>
        private Point previousPoint;
        /// <summary>
        /// Scroll step per tick; the timer only scrolls while its length is at least 1.
        /// </summary>
        private Vector velocity;
        /// <summary>
        /// Vertical offset at which auto-scroll turns back up; replaced in ViewLoaded and increased
        /// by the stack panel builders.
        /// </summary>
        private double MaximumHeight = 600;
        /// <summary>
        /// Per-tick multiplier on velocity, kept within 0 to 1; 1.0 means no slowdown.
        /// </summary>
        private double friction;
        private bool _mouseIsCaptured;

        private readonly DispatcherTimer animationTimer = new DispatcherTimer();
        /// <summary>
        /// Single shared block that CreateBBCodeBlock reconfigures and returns on every call.
        /// </summary>
        private BBCodeBlock bbc = new BBCodeBlock();

        public AboutWindow()
        {
            InitializeComponent();
            // Fires when the View is loaded
            Loaded += (sender, e) => ViewLoaded();
            LoadBBCStackPanel();
            // Friction 1.0 leaves velocity unchanged on each tick, so scrolling runs at a constant
            // speed: (0,1) every 20 ms is 50 units per second downward.
            friction = 1.0;
            velocity = new Vector(0.0, 1);
            animationTimer.Interval = new TimeSpan(0, 0, 0, 0, 20);
            animationTimer.Tick += HandleWorldTimerTick;
            animationTimer.Start();
            // Stops the timer when the window closes so ticks no longer drive the closed window's
            // ScrollViewer.
            Closed += (sender, e) => animationTimer.Stop();
        }

        private void ViewLoaded()
        {
            Title = LanguageManager.ResolveText("WindowAbout");
            // Needs measured sizes, so it runs on Loaded; for example, a ScrollViewer 400 high in
            // a window 600 high puts the turning point at 1000.
            MaximumHeight = ScrollViewer.ActualHeight + Height;
        }

        private void LoadBBCStackPanel()
        {
            var content = LanguageManager.ResolveText("CreditsText1");
            // An empty or unresolved text leaves the block's existing BBCode unchanged.
            if (!string.IsNullOrEmpty(content))
            {
                Credits1BBCodeBlock.BBCode = content;
            }

            var content2 = LanguageManager.ResolveText("CreditsText2");
            if (!string.IsNullOrEmpty(content2))
            {
                Credits2BBCodeBlock.BBCode = content2;
            }
        }

        /// <summary>
        /// Builds a vertical panel of a spacer rectangle, the given block and two trailing
        /// rectangles. It grows MaximumHeight by the spacer and one window height so auto-scroll
        /// can run past the text. The block becomes a child here, so it must not already have a
        /// parent.
        /// </summary>
        private StackPanel CreateStackPanelForBBCode(BBCodeBlock bbc)
        {
            const int number = 1;

            // Create a StackPanel containing shapes
            var myStackPanel = new StackPanel();
            myStackPanel.Orientation = Orientation.Vertical;

            // Add a column and a square
            for (var i = 0; i < number; i++)
            {
                var myRectangle = new Rectangle();
                myRectangle.Width = 100;
                // Subtracting the title bar height makes the leading spacer roughly one client
                // area tall.
                myRectangle.Height = Height - TitlebarHeight;
                myRectangle.Margin = new Thickness(5);
                myRectangle.Fill = Brushes.White;
                myStackPanel.Children.Add(myRectangle);
                MaximumHeight += myRectangle.Height;
            }

            myStackPanel.Children.Add(bbc);
            MaximumHeight += Height;

            // Add a column and a square
            for (var i = 0; i < number; i++)
            {
                var myRectangle = new Rectangle();
                myRectangle.Width = 100;
                myRectangle.Height = Height;
                myRectangle.Margin = new Thickness(5);
                myRectangle.Fill = Brushes.White;
                myStackPanel.Children.Add(myRectangle);
            }

            // Add a column and a square
            for (var i = 0; i < number; i++)
            {
                var myRectangle = new Rectangle();
                myRectangle.Width = 100;
                myRectangle.Height = Height;
                myRectangle.Margin = new Thickness(5);
                myRectangle.Fill = Brushes.White;
                myStackPanel.Children.Add(myRectangle);
            }

            return myStackPanel;
        }

        /// <summary>
        /// Same layout as CreateStackPanelForBBCode but with coloured rectangles, and it adds a
        /// fixed 500 to MaximumHeight for the text instead of the window height.
        /// </summary>
        private StackPanel CreateColoredStackPanelForBBCode(BBCodeBlock bbc)
        {
            const int number = 1;

            // Create a StackPanel containing shapes
            var myStackPanel = new StackPanel();
            myStackPanel.Orientation = Orientation.Vertical;

            // Add a column and a square
            for (var i = 0; i < number; i++)
            {
                var myRectangle = new Rectangle();
                myRectangle.Width = 100;
                myRectangle.Height = Height - TitlebarHeight;
                myRectangle.Margin = new Thickness(5);
                myRectangle.Fill = Brushes.Tomato;
                myStackPanel.Children.Add(myRectangle);
                MaximumHeight += myRectangle.Height;
            }

            myStackPanel.Children.Add(bbc);
            MaximumHeight += 500; // fully scroll

            // Add a column and a square
            for (var i = 0; i < number; i++)
            {
                var myRectangle = new Rectangle();
                myRectangle.Width = 100;
                myRectangle.Height = Height;
                myRectangle.Margin = new Thickness(5);
                myRectangle.Fill = Brushes.Pink;
                myStackPanel.Children.Add(myRectangle);
            }

            // Add a column and a square
            for (var i = 0; i < number; i++)
            {
                var myRectangle = new Rectangle();
                myRectangle.Width = 100;
                myRectangle.Height = Height;
                myRectangle.Margin = new Thickness(5);
                myRectangle.Fill = Brushes.Plum;
                myStackPanel.Children.Add(myRectangle);
            }

            return myStackPanel;
        }

        private BBCodeBlock CreateBBCodeBlock(string bbcText)
        {
            // Because this sets up the shared bbc field, every caller receives and reshapes the
            // same instance; the NaN height lets it size to its wrapped content.
            bbc.Width = Width;
            bbc.Margin = new Thickness(0);
            bbc.Padding = new Thickness(10);
            bbc.Background = Brushes.White;
            bbc.Foreground = Brushes.Black;
            bbc.TextWrapping = TextWrapping.Wrap;
            bbc.BBCode = bbcText;
            bbc.Height = Double.NaN;
            bbc.IsHitTestVisible = true;
            return bbc;
        }

        /// <summary>
        /// Concatenates inputText repeatText + 1 times because the loop runs from 0 through
        /// repeatText inclusive: RepeatText("ab", 2) gives "ababab", 0 gives one copy and a
        /// negative count gives an empty string.
        /// </summary>
        private string RepeatText(string inputText, int repeatText)
        {
            var repeator = string.Empty;
            for (var i = 0; i <= repeatText; i++)
            {
                repeator += inputText;
            }
            return repeator;
        }

        private string GetMutexName()
        {
            // Takes the root of the current directory and replaces its slashes, because a
            // backslash in a mutex name is read as a namespace separator; a root of C:\ becomes
            // C:_ plus the fixed suffix, so processes started from the same drive share one mutex.
            var mutexName = Path.GetPathRoot(Environment.CurrentDirectory).Replace(@"\", "_").Replace("/", "_") + "BelvirenWixBootstrapperMutex";
            return mutexName;
        }

        /// <summary>
        /// Loads EULA_ plus the selected language code and .rtf from the executing assembly's
        /// folder into a read-only RichTextBox. It returns null when the file is missing or reading
        /// it throws, since the empty catch leaves b unset.
        /// </summary>
        private RichTextBox LoadIntoRichTextBox()
        {
            // EULA_DE.rtf
            // EULA_EN.rtf
            var filename = string.Empty;
            var selLangCode = LanguageManager.GetSelLangCode();

            filename = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "EULA_" + selLangCode + ".rtf");

            RichTextBox b = null;
            if (File.Exists(filename))
            {
                var mutexString = GetMutexName();
                var licenseAccessMutex = new Mutex(false, mutexString);

                try
                {
                    // Blocks until no other holder of the same-named mutex is reading; the finally
                    // releases it on both the return path and the error path.
                    licenseAccessMutex.WaitOne();
                    // Create a FlowDocument to contain contents of the word document
                    var d = new FlowDocument();
                    // Create a TextRange around the entire document
                    var tr = new TextRange(d.ContentStart, d.ContentEnd);

                    using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                    {
                        // Fills the empty FlowDocument with the parsed RTF content.
                        tr.Load(fs, DataFormats.Rtf);
                        fs.Close();
                    }

                    // Display the contents of the flow document in a read-only rich text editor
                    b = new RichTextBox(d);
                    b.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    b.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    // NaN width and height let the box size to its content; CreateStackPanel later
                    // overrides both.
                    b.Height = Double.NaN;
                    b.Width = Double.NaN;
                    b.IsReadOnly = true;
                    return b;
                }

                catch
                {
                }
                finally
                {
                    licenseAccessMutex.ReleaseMutex();
                }

                return b;
            }

            return b;
        }

        /// <summary>
        /// Lays out, left to right, two rectangles, the license box and two more rectangles. The
        /// box is fixed at 500 by 5000 and kept out of hit testing and tab order, so it takes
        /// neither focus nor mouse input.
        /// </summary>
        private StackPanel CreateStackPanel(SolidColorBrush color)
        {
            // Create a StackPanel containing shapes
            var myStackPanel = new StackPanel();
            myStackPanel.Orientation = Orientation.Horizontal;

            // Add two columns and two squares
            for (var i = 0; i < 2; i++)
            {
                var myRectangle = new Rectangle();
                myRectangle.Width = 100;
                myRectangle.Height = 400;
                myRectangle.Margin = new Thickness(5);
                // An even index gives black and an odd index gives the passed colour, so each pair
                // reads black then colour.
                myRectangle.Fill = i % 2 == 0 ? Brushes.Black : color;
                myStackPanel.Children.Add(myRectangle);
            }
            var rtb = LoadIntoRichTextBox();
            rtb.Width = 500;
            rtb.Height = 5000;
            rtb.IsReadOnly = true;
            rtb.IsReadOnlyCaretVisible = false;
            rtb.IsTabStop = false;
            rtb.IsHitTestVisible = false;
            rtb.Margin = new Thickness(5);
            rtb.Background = Brushes.LightGreen;
            rtb.Foreground = Brushes.Black;
            myStackPanel.Children.Add(rtb);

            // Add two columns and two squares
            for (var i = 0; i < 2; i++)
            {
                var myRectangle = new Rectangle();
                myRectangle.Width = 100;
                myRectangle.Height = 400;
                myRectangle.Margin = new Thickness(5);
                myRectangle.Fill = i % 2 == 0 ? Brushes.Black : color;
                myStackPanel.Children.Add(myRectangle);
            }

            return myStackPanel;
        }

        /// <summary>
        /// Runs every 20 ms. During a drag it only records how far the pointer moved since the last
        /// tick; otherwise it moves the scroll target by velocity and reverses at the ends.
        /// </summary>
        private void HandleWorldTimerTick(object sender, EventArgs e)
        {
            if (_mouseIsCaptured)
            {
                var currentPoint = Mouse.GetPosition(this);
                // Previous minus current: a pointer moving from y 300 to 290 gives velocity
                // (0,10), scrolling down, the same way an upward drag scrolls down in
                // OnPreviewMouseMove.
                velocity = previousPoint - currentPoint;
                previousPoint = currentPoint;
            }
            else
            {
                // Below length 1 nothing moves. After a drag that ends with the pointer still for
                // a tick, auto-scroll stays stopped until the next drag gives it speed, because
                // only the drag branch can raise velocity again.
                if (velocity.Length >= 1.0)
                {
                    // Past MaximumHeight the step becomes 10 upward per tick, ten times the
                    // starting downward rate; once the target goes negative it returns to 1
                    // downward, so content sweeps down slowly and rewinds fast.
                    if (scrollTarget.Y >= MaximumHeight) // Max Scrolled down
                    {
                        velocity = new Vector(0.0, -10);
                    }
                    else if (scrollTarget.Y < 0) // Max Scrolled up
                    {
                        velocity = new Vector(0.0, 1);
                    }
                    // Scrolls to the target computed on the previous tick before advancing it.
                    // ScrollViewer clamps offsets to its scrollable range, so scrollTarget can run
                    // past what is shown until the bounds check turns it around.
                    ScrollViewer.ScrollToHorizontalOffset(scrollTarget.X);
                    ScrollViewer.ScrollToVerticalOffset(scrollTarget.Y);

                    scrollTarget.X += velocity.X;
                    scrollTarget.Y += velocity.Y;

                    // With friction below 1 the speed decays geometrically, for example 0.9 turns
                    // 10 into 9 then 8.1, until its length drops under 1 and scrolling stops.
                    velocity *= friction;
                }
            }
        }

        /// <summary>
        /// Exposes friction inverted and clamped: setting 0.3 stores 0.7, 1.5 stores 0 and -2
        /// stores 1, and reading returns 1 minus the stored value.
        /// </summary>
        public double Friction
        {
            get => 1.0 - friction;
            set => friction = Math.Min(Math.Max(1.0 - value, 0.0), 1.0);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Starts a drag only when the press lands over the ScrollViewer, recording the pointer
            // and the offsets that later moves are measured against.
            if (ScrollViewer.IsMouseOver)
            {
                scrollStartPoint = e.GetPosition(this);
                scrollStartOffset.X = ScrollViewer.HorizontalOffset;
                scrollStartOffset.Y = ScrollViewer.VerticalOffset;

                // Update the cursor if can scroll or not
                Cursor = ScrollViewer.ExtentWidth > ScrollViewer.ViewportWidth || ScrollViewer.ExtentHeight > ScrollViewer.ViewportHeight ?
                    Cursors.ScrollAll :
                    Cursors.Arrow;
                // Switches the timer from auto-scrolling to sampling pointer speed.
                _mouseIsCaptured = true;
            }
            base.OnPreviewMouseDown(e);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (_mouseIsCaptured)
            {
                var currentPoint = e.GetPosition(this);
                // Moving the pointer from y 200 to 150 gives a delta of 50 and scrolls 50 further
                // down, so the content follows the pointer.
                var deltaDragPoint = new Point(scrollStartPoint.X - currentPoint.X, scrollStartPoint.Y - currentPoint.Y);
                scrollTarget.X = scrollStartOffset.X + deltaDragPoint.X;
                scrollTarget.Y = scrollStartOffset.Y + deltaDragPoint.Y;
                ScrollViewer.ScrollToHorizontalOffset(scrollTarget.X);
                ScrollViewer.ScrollToVerticalOffset(scrollTarget.Y);
            }
            base.OnPreviewMouseMove(e);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (_mouseIsCaptured)
            {
                // Ends the drag; velocity keeps the last tick's sample, which becomes the
                // auto-scroll speed.
                Cursor = Cursors.Arrow;
                _mouseIsCaptured = false;
            }
            // The base call is made whether or not a drag was active, so normal mouse-up handling
            // still reaches the window's controls.
            base.OnPreviewMouseUp(e);
        }
    }
}
