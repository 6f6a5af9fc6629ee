/*
 * Animates a GIF inside a WPF Image. It decodes all frames with GifBitmapDecoder and runs a
 * repeating Int32Animation on the FrameIndex dependency property. Each animated FrameIndex value
 * reaches ChangeFrameIndex through the property callback, which sets Source to that frame of the
 * shared _Decoder. A GIF is loaded in one of two ways: setting GifSource opens the named file from
 * Device.Package, so Device must be set first, or InitializeImage takes a stream directly. Both
 * paths detach any running animation, show frame 0 and start a new animation over all frames.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Common;

namespace SOLRELIO.Controls
{
    public class AnimatedImageControl : System.Windows.Controls.Image, IControl, IDisposable
    {
        #region Fields

        /// <summary>
        /// Defaults to an empty string, so the change callback only fires once a different path is
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty GifSourceProperty =
                DependencyProperty.Register("GifSource", typeof(string), typeof(AnimatedImageControl),
                new UIPropertyMetadata(string.Empty, GifSourceChanged));

        /// <summary>
        /// This is the target of the frame animation, and its change callback is what actually
        /// swaps the displayed picture.
        /// </summary>
        public static readonly DependencyProperty FrameIndexProperty =
                DependencyProperty.Register("FrameIndex", typeof(int), typeof(AnimatedImageControl),
                new UIPropertyMetadata(0, ChangingFrameIndex));

        /// <summary>
        /// Holds the frames of the current GIF. Each load replaces it, and ChangeFrameIndex reads
        /// it on every animated tick.
        /// </summary>
        private GifBitmapDecoder _Decoder;
        private Int32Animation _Animation;
        /// <summary>
        /// Backing flag for Enabled; it is only stored and changes no visual state in this class.
        /// </summary>
        public bool _Enabled;
        /// <summary>
        /// Backing flag for Visible, written on the calling thread before Visibility is updated on
        /// the UI thread.
        /// </summary>
        public bool _Visible;

        #endregion

        #region Constructor

        public AnimatedImageControl() { }

        #endregion

        #region Properties

        public IDPIContainer Container { get; set; }

        public ILogger Logger { get; set; }

        public ControlDefinition Definition { get; set; }

        public IWidgetController Controller { get; set; }

        public IClientDevice Device { get; set; }

        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                // Dispatcher.Invoke blocks until the UI thread has stored the value, so a read
                // right after the setter sees it.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke((Action)(() => { _Enabled = value; }));
                }
                else
                {
                    _Enabled = value;
                }
            }
        }

        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;
                // A hidden control is Collapsed rather than Hidden, so it gives up its layout
                // space.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke((Action)(() => { this.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }));
                }
                else
                {
                    this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public void Close()
        {
        }

        public string GifSource
        {
            get { return (string)GetValue(GifSourceProperty); }
            set { SetValue(GifSourceProperty, value); }
        }

        public int FrameIndex
        {
            get { return (int)GetValue(FrameIndexProperty); }
            set { SetValue(FrameIndexProperty, value); }
        }

        private static void ChangingFrameIndex(DependencyObject obj, DependencyPropertyChangedEventArgs ev)
        {
            var myAnimatedGif = obj as AnimatedImageControl;
            if (myAnimatedGif != null)
            {
                myAnimatedGif.ChangeFrameIndex((int)ev.NewValue);
            }
        }

        /// <summary>
        /// Does nothing until a GIF has been decoded; the animation only produces indexes from 0 to
        /// Frames.Count - 1.
        /// </summary>
        private void ChangeFrameIndex(int index)
        {
            if (_Decoder != null)
            {
                this.Source = _Decoder.Frames[index];
            }
        }
        private static void GifSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs ev)
        {
            var myAnimatedGif = obj as AnimatedImageControl;

            if (myAnimatedGif != null)
            {
                myAnimatedGif.GifSourceChanged(ev.NewValue.ToString());
            }
            
        }

        private void GifSourceChanged(string newSource)
        {
            // Detaching the running animation first stops it from driving FrameIndex while
            // _Decoder is being replaced.
            if (_Animation != null)
            {
                this.BeginAnimation(FrameIndexProperty, null);
            }

            // BitmapCacheOption.OnLoad makes the decoder read all frames up front, so they stay
            // usable after the using block closes the stream.
            using(var stream = Device.Package.GetFileStream(newSource))
            {
                _Decoder = new GifBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                if (_Decoder != null)
                {
                    this.Source = _Decoder.Frames[0];
                    int numberOfFrames = _Decoder.Frames.Count;
                    // The duration is Count/10 seconds, one frame per 100 ms. With 25 frames the
                    // seconds part is 25/10 = 2 and the milliseconds part is (2.5 - 2) * 1000 =
                    // 500, so frames 0 to 24 play in 2.5 s.
                    _Animation = new Int32Animation(0, numberOfFrames - 1,
                        new Duration(new TimeSpan(0, 0, 0, numberOfFrames / 10, (int)(((numberOfFrames / 10.0) - (numberOfFrames / 10)) * 1000))));

                    if (_Animation != null)
                    {
                        // Forever restarts at frame 0 after the last frame.
                        _Animation.RepeatBehavior = RepeatBehavior.Forever;
                        this.BeginAnimation(FrameIndexProperty, _Animation);
                    }
                }
            }
        }

        /// <summary>
        /// Performs the same load as GifSourceChanged, but with a stream from the caller, which is
        /// not disposed here, and with BitmapCacheOption.Default instead of OnLoad.
        /// </summary>
        public void InitializeImage(System.IO.Stream stream)
        {
            if (_Animation != null)
            {
                this.BeginAnimation(FrameIndexProperty, null);
            }

            _Decoder = new GifBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            if (_Decoder != null)
            {
                this.Source = _Decoder.Frames[0];
                int numberOfFrames = _Decoder.Frames.Count;
                _Animation = new Int32Animation(0, numberOfFrames - 1,
                    new Duration(new TimeSpan(0, 0, 0, numberOfFrames / 10, (int)(((numberOfFrames / 10.0) - (numberOfFrames / 10)) * 1000))));

                if (_Animation != null)
                {
                    _Animation.RepeatBehavior = RepeatBehavior.Forever;
                    this.BeginAnimation(FrameIndexProperty, _Animation);
                }
            }
        }
        #endregion

        #region Methods

        #region public Methods
        public void Initialize()
        {
        }

        public void OnCultureChanged(string culture)
        {
        }
        #endregion Public Methods
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Release resources of this object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Release resources held by this object
        /// </summary>
        /// <param name="disposable">
        /// If set to <c>true</c> then release managed resources as well as unmanaged resources
        /// otherwise just the unmanaged resources
        /// </param>
        public virtual void Dispose(bool disposable)
        {
            // Only the managed pass clears the references to device, controller, definition,
            // decoder and animation; nothing is released when called with false.
            if (disposable)
            {
                if (Device != null)
                {
                    Device = null;
                }

                if (Controller != null)
                {
                    Controller = null;
                }

                if (Definition != null)
                {
                    Definition = null;
                }

                _Decoder = null;
                _Animation = null;
            }
        }

        #endregion
    }
}
