/*
 * Captures decoded video frames from a LibVLCSharp MediaPlayer into a pinned RV32 buffer and keeps
 * a copy of the newest frame as a Bitmap. Regist must run before playback: it sizes and pins the
 * buffer, then installs the format and lock/unlock callbacks. Each unlock copies the buffer into
 * _lastFrame under _frameLock, and LastFrame hands readers a further clone under the same lock.
 */
using LibVLCSharp.Shared;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

public class VlcFrameGrabber : IDisposable
{
    private LibVLC _libVlc;
    private MediaPlayer _mediaPlayer;

    private uint _width;
    private uint _height;
    private uint _pitch;
    private nint _buffer;
    private GCHandle _handle;

    private readonly object _frameLock = new object();
    private Bitmap _lastFrame;
    public Bitmap LastFrame
    {
        get
        {
            lock (_frameLock)
            {
                return _lastFrame?.Clone(
                    new Rectangle(0, 0, _lastFrame.Width, _lastFrame.Height),
                    _lastFrame.PixelFormat);//返回一份克隆  线程安全
            }
        }
    }
    public void Regist(uint width, uint height, MediaPlayer mediaPlayer)
    {
        _mediaPlayer = mediaPlayer;
        _width = width;
        _height = height;

        uint bitsPerPixel = 4; // RV32
        // Row stride is 4 bytes per pixel rounded up to a multiple of 32; width 100 gives 400
        // bytes, padded to 416, while 1920 gives 7680, already aligned.
        _pitch = Align(_width * bitsPerPixel);

        _handle = GCHandle.Alloc(new byte[_pitch * _height], GCHandleType.Pinned);
        _buffer = _handle.AddrOfPinnedObject();

        _mediaPlayer.SetVideoFormatCallbacks(FormatCallback, CleanupCallback);
        _mediaPlayer.SetVideoCallbacks(LockCallback, UnlockCallback, null);
    }

    // -------- Callbacks --------

    private uint FormatCallback(ref IntPtr opaque, IntPtr chroma, ref uint width, ref uint height, ref uint pitches, ref uint lines)
    {
        byte[] rgb = Encoding.ASCII.GetBytes("RV32");
        for (int i = 0; i < rgb.Length; i++)
        {
            Marshal.WriteByte(chroma, i, rgb[i]);
        }

        width = _width;
        height = _height;
        pitches = _pitch;
        lines = _height;

        // libvlc reads this return value as the number of picture buffers; zero would reject the
        // format.
        return 1;
    }

    private void CleanupCallback(ref IntPtr opaque) { }

    private IntPtr LockCallback(IntPtr opaque, IntPtr planes)
    {
        Marshal.WriteIntPtr(planes, _buffer);
        return IntPtr.Zero;
    }

    private void UnlockCallback(IntPtr opaque, IntPtr picture, IntPtr planes)
    {
        var bmp = new Bitmap(
            (int)_width,
            (int)_height,
            (int)_pitch,
            PixelFormat.Format32bppArgb,
            _buffer);

        // TryEnter drops the frame rather than stall the decoder while a reader holds the lock;
        // the Bitmap over _buffer is cloned so _lastFrame survives the next frame overwriting the
        // buffer.
        if (Monitor.TryEnter(_frameLock))
        {
            try
            {
                _lastFrame?.Dispose();
                _lastFrame = bmp.Clone(
                    new Rectangle(0, 0, bmp.Width, bmp.Height),
                    bmp.PixelFormat);
            }
            finally
            {
                Monitor.Exit(_frameLock);
            }
        }

        bmp.Dispose();
    }

    // -------- Utilities --------

    private static uint Align(uint size)
    {
        return size % 32 == 0 ? size : (size / 32 + 1) * 32;
    }

    public void Dispose()
    {
        lock (_frameLock)
        {
            _lastFrame?.Dispose();
            _lastFrame = null;
        }

        if (_handle.IsAllocated) _handle.Free();
    }
}
