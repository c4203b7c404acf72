using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Dolphins.Salaam;
using ZuRemoteCamera;

namespace ZuiOSLib
{
    /// <summary>
    /// What every camera controller shares: the capture events the camera tab follows, the
    /// thread the GUI wants its callbacks on, and the remote camera (a phone found on the
    /// network): its frames stream into the live image, and a capture asks it for a photo.
    /// </summary>
    public abstract class ZuCamControllerBase
    {
        /// <summary>A phone camera, known by the address and port its announcement came from.</summary>
        protected class RemoteCamera
        {
            readonly RemoteConnection connection;
            volatile bool streaming;

            public RemoteCamera(SalaamClient client)
            {
                ServerIP = client.Address.ToString();
                Port = client.Port;
                connection = new RemoteConnection(client.Address, client.Port);
            }
            public string ServerIP { get; private set; }
            public int Port { get; private set; }

            /// <summary>While streaming, each frame the phone sends becomes the live image.</summary>
            public void StartLiveStream()
            {
                if (streaming)
                    return;
                streaming = true;
                new Thread(() =>
                {
                    while (streaming)
                        try
                        {
                            Bitmap frame = connection.RequestImage("FRAME");
                            if (frame != null && streaming)
                                ZuLiveImage.Instance.SetImage(new ZuGraphics.ZuImage(frame), false);
                        }
                        catch (Exception)
                        {
                            Thread.Sleep(500); // the phone is away for a moment
                        }
                }) { IsBackground = true, Name = "Remote camera" }.Start();
            }

            public void PauseLiveStream() { streaming = false; }

            public ZuGraphics.Size RequestCaptureSize()
            {
                string[] size = connection.Request("SIZE", RemoteConnection.ReadLine).Split(' ');
                return new ZuGraphics.Size(int.Parse(size[0], CultureInfo.InvariantCulture), int.Parse(size[1], CultureInfo.InvariantCulture));
            }

            public Bitmap RequestPhoto() { return connection.RequestImage("PHOTO"); }

            public void Close()
            {
                streaming = false;
                connection.CloseConnections();
            }
        }

        protected RemoteCamera remoteCamera;
        /// <summary>The remote camera's photo size; Empty until it reports one.</summary>
        protected ZuGraphics.Size remoteCamCaptureSize = ZuGraphics.Size.Empty;

        /// <summary>A capture has begun: the GUI holds off further captures until CaptureFrameEnded.</summary>
        public event EventHandler CaptureFrameStarted;
        public event EventHandler CaptureFrameEnded;
        public event EventHandler RemoteCamCaptureSizeChanged;

        public abstract void InvokeOnMainThread(Action action);
        public abstract void StartLiveView();
        /// <summary>The current camera's frame size; Empty with no camera.</summary>
        public abstract ZuGraphics.Size FrameSize { get; }

        /// <summary>The phone becomes the camera, in place of any remote camera before it; its photo size follows.</summary>
        public void SetupRemoteCamera(SalaamClient client)
        {
            CloseRemoteCamera();
            RemoteCamera camera = remoteCamera = new RemoteCamera(client);
            remoteCamera.StartLiveStream();
            Task.Run(() =>
            {
                try { SetRemoteCamCaptureSize(camera.RequestCaptureSize()); }
                catch (Exception ex) { ErrorLog.LogError(ex, "Remote camera size"); }
            });
        }

        public void CloseRemoteCamera()
        {
            if (remoteCamera == null)
                return;
            remoteCamera.Close();
            remoteCamera = null;
            SetRemoteCamCaptureSize(ZuGraphics.Size.Empty);
        }

        protected void SetRemoteCamCaptureSize(ZuGraphics.Size size)
        {
            if (size == remoteCamCaptureSize)
                return;
            remoteCamCaptureSize = size;
            InvokeOnMainThread(() =>
            {
                if (RemoteCamCaptureSizeChanged != null)
                    RemoteCamCaptureSizeChanged(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Asks the remote camera for a photo, which becomes the live image and is captured as a
        /// frame held frameHold frames, on the GUI's thread. The capture ends when it is in, or
        /// when the phone sent none.
        /// </summary>
        protected void CaptureRemoteImage(int frameHold)
        {
            InvokeOnMainThread(() =>
            {
                if (CaptureFrameStarted != null)
                    CaptureFrameStarted(this, EventArgs.Empty);
            });
            RemoteCamera camera = remoteCamera;
            Task.Run(() =>
            {
                try
                {
                    Bitmap photo = camera.RequestPhoto();
                    if (photo != null)
                        InvokeOnMainThread(() =>
                        {
                            ZuLiveImage.Instance.SetImage(new ZuGraphics.ZuImage(photo), false);
                            PrideNixProject.theProject.CaptureNewImageFromLiveImage(frameHold);
                        });
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError(ex, "Remote camera capture");
                }
                finally
                {
                    InvokeOnMainThread(() =>
                    {
                        if (CaptureFrameEnded != null)
                            CaptureFrameEnded(this, EventArgs.Empty);
                    });
                }
            });
        }
    }
}
