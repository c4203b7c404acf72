using System;
using Dolphins.Salaam;

namespace ZuiOSLib
{
    /// <summary>
    /// What every camera controller shares: the capture events the camera tab follows, the
    /// thread the GUI wants its callbacks on, and the remote camera (a phone found on the
    /// network). The remote camera's stream and photo transfer belong to the phone peer, which
    /// comes with the remote-device work; here it is the connection's address and state.
    /// </summary>
    public abstract class ZuCamControllerBase
    {
        /// <summary>A phone camera, known by the address and port its announcement came from.</summary>
        protected class RemoteCamera
        {
            public RemoteCamera(SalaamClient client)
            {
                ServerIP = client.Address.ToString();
                Port = client.Port;
            }
            public string ServerIP { get; private set; }
            public int Port { get; private set; }
            public bool Streaming { get; private set; }
            public void StartLiveStream() { Streaming = true; }
            public void PauseLiveStream() { Streaming = false; }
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

        /// <summary>The phone becomes the camera, in place of any remote camera before it.</summary>
        public void SetupRemoteCamera(SalaamClient client)
        {
            CloseRemoteCamera();
            remoteCamera = new RemoteCamera(client);
            remoteCamera.StartLiveStream();
        }

        public void CloseRemoteCamera()
        {
            if (remoteCamera == null)
                return;
            remoteCamera.PauseLiveStream();
            remoteCamera = null;
            SetRemoteCamCaptureSize(ZuGraphics.Size.Empty);
        }

        protected void SetRemoteCamCaptureSize(ZuGraphics.Size size)
        {
            if (size == remoteCamCaptureSize)
                return;
            remoteCamCaptureSize = size;
            InvokeOnMainThread(() => RemoteCamCaptureSizeChanged?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Asks the remote camera for a photo, held frameHold frames. Without the phone peer's
        /// transfer no photo comes, so the capture ends at once.
        /// </summary>
        protected void CaptureRemoteImage(int frameHold)
        {
            InvokeOnMainThread(() => CaptureFrameStarted?.Invoke(this, EventArgs.Empty));
            InvokeOnMainThread(() => CaptureFrameEnded?.Invoke(this, EventArgs.Empty));
        }
    }
}
