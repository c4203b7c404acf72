// Stand-in for Managed DirectX's Microsoft.DirectX.DirectSound (a sound device, not to be had here).
// Only the members the program calls. A SecondaryBuffer keeps the bytes written to it, reports a
// play position that moves with time while it plays, stops when told and signals the
// notification positions set on it; no sound reaches a speaker.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Microsoft.DirectX.DirectSound
{
	public enum WaveFormatTag { Pcm = 1 }
	public enum LockFlag { None = 0 }
	public enum BufferPlayFlags { Default = 0, Looping = 1 }

	public struct WaveFormat
	{
		public WaveFormatTag FormatTag { get; set; }
		public short Channels { get; set; }
		public int SamplesPerSecond { get; set; }
		public int AverageBytesPerSecond { get; set; }
		public short BlockAlign { get; set; }
		public short BitsPerSample { get; set; }
	}

	public struct BufferPositionNotify
	{
		public int Offset;
		public IntPtr EventNotifyHandle;
	}

	public struct Caps
	{
		public bool Certified, ContinuousRate, EmulateDriver, Primary16Bit, Primary8Bit, PrimaryMono, PrimaryStereo,
			Secondary16Bit, Secondary8Bit, SecondaryMono, SecondaryStereo;
		public int FreeHardware3DAllBuffers, FreeHardware3DStaticBuffers, FreeHardware3DStreamingBuffers, FreeHardwareMemoryBytes,
			FreeHardwareMixingAllBuffers, FreeHardwareMixingStaticBuffers, FreeHardwareMixingStreamingBuffers,
			MaxContigousFreeHardwareMemoryBytes, MaxHardware3DAllBuffers, MaxHardware3DStaticBuffers, MaxHardware3DStreamingBuffers,
			MaxHardwareMixingAllBuffers, MaxHardwareMixingStaticBuffers, MaxHardwareMixingStreamingBuffers, PlayCpuOverheadSoftwareBuffers,
			TotalHardwareMemoryBytes, UnlockTransferRateHardwareBuffers;
		public int MinSecondarySampleRate, MaxSecondarySampleRate, PrimaryBuffers;
	}

	public struct BufferCaps
	{
		public int BufferBytes, PlayCpuOverhead, UnlockTransferRate;
		public bool CanGetCurrentPosition, Control3D, ControlEffects, ControlFrequency, ControlPan, ControlPositionNotify,
			ControlVolume, GlobalFocus, LocateInHardware, LocateInSoftware, LocationDefer, Mute3DAtMaximumDistance,
			PrimaryBuffer, StaticBuffer, StickyFocus;
	}

	/// <summary>The sound device: software mixing only, so it has no hardware buffers.</summary>
	public class Device
	{
		public Caps Caps
		{
			// This stub reports fixed capabilities, whereas a real device reports those of its
			// driver.
			get
			{
				Caps c = new Caps();
				c.ContinuousRate = c.EmulateDriver = c.Primary16Bit = c.Primary8Bit = c.PrimaryMono = c.PrimaryStereo = true;
				c.Secondary16Bit = c.Secondary8Bit = c.SecondaryMono = c.SecondaryStereo = true;
				c.MinSecondarySampleRate = 100;
				c.MaxSecondarySampleRate = 200000;
				return c;
			}
		}
	}

	public class BufferDescription
	{
		public BufferDescription(WaveFormat format) { Format = format; }
		public WaveFormat Format;
		public int BufferBytes;
		public bool ControlPositionNotify, CanGetCurrentPosition, ControlVolume, ControlFrequency,
			LocateInSoftware, LocateInHardware, GlobalFocus, StickyFocus;
	}

	public class SecondaryBuffer : IDisposable
	{
		readonly BufferDescription desc;
		readonly byte[] data;
		readonly Stopwatch clock = new Stopwatch();
		int startPosition;
		bool looping;
		int frequency;
		internal readonly object sync = new object();
		internal Notify notify;

		public SecondaryBuffer(BufferDescription description, Device device)
		{
			if (device == null) throw new ArgumentNullException("device");
			desc = description;
			data = new byte[description.BufferBytes];
			frequency = description.Format.SamplesPerSecond;
		}

		public WaveFormat Format { get { return desc.Format; } }
		public int Volume { get; set; }
		public int Frequency { get { return frequency; } set { frequency = value; } }
		public bool Disposed { get; private set; }
		internal bool Playing { get { return clock.IsRunning; } }

		public BufferCaps Caps
		{
			get
			{
				BufferCaps c = new BufferCaps();
				c.BufferBytes = data.Length;
				c.CanGetCurrentPosition = desc.CanGetCurrentPosition;
				c.ControlFrequency = desc.ControlFrequency;
				c.ControlPositionNotify = desc.ControlPositionNotify;
				c.ControlVolume = desc.ControlVolume;
				c.GlobalFocus = desc.GlobalFocus;
				c.StickyFocus = desc.StickyFocus;
				c.LocateInSoftware = true;
				return c;
			}
		}

		// Bytes played since Play, at the playback frequency.
		long Advanced()
		{
			double bytesPerSecond = (double)desc.Format.BlockAlign * frequency;
			return (long)(clock.Elapsed.TotalSeconds * bytesPerSecond) / Math.Max(1, (int)desc.Format.BlockAlign) * Math.Max(1, (int)desc.Format.BlockAlign);
		}

		public int PlayPosition
		{
			get
			{
				lock (sync)
				{
					if (!clock.IsRunning) return startPosition;
					long pos = startPosition + Advanced();
					if (looping) return (int)(pos % data.Length);
					if (pos >= data.Length) { StopAt(0); return 0; }
					return (int)pos;
				}
			}
		}

		// Total bytes played since Play, not wrapped; the notifier uses it to find crossed offsets.
		internal long Travelled { get { lock (sync) return clock.IsRunning ? startPosition + Advanced() : -1; } }
		internal int Length { get { return data.Length; } }
		internal bool Looping { get { return looping; } }

		public void GetCurrentPosition(out int playPosition, out int writePosition)
		{
			playPosition = PlayPosition;
			// In this stub the write position always equals the play position, unlike DirectSound,
			// where the write cursor runs ahead of the play cursor.
			writePosition = playPosition;
		}

		public void SetCurrentPosition(int position)
		{
			lock (sync)
			{
				startPosition = position % Math.Max(1, data.Length);
				if (clock.IsRunning) clock.Restart();
			}
		}

		public void Play(int priority, BufferPlayFlags flags)
		{
			lock (sync)
			{
				looping = flags == BufferPlayFlags.Looping;
				clock.Start();
			}
			if (notify != null) notify.Start();
		}

		public void Stop()
		{
			lock (sync)
			{
				if (clock.IsRunning) StopAt(PlayPositionUnlocked());
			}
		}

		int PlayPositionUnlocked()
		{
			long pos = startPosition + Advanced();
			return looping ? (int)(pos % data.Length) : (int)Math.Min(pos, data.Length - 1);
		}

		void StopAt(int position)
		{
			clock.Reset();
			startPosition = position;
		}

		public void Write(int bufferStartingLocation, Array buffer, LockFlag flag)
		{
			lock (sync)
			{
				int length = Buffer.ByteLength(buffer);
				for (int i = 0; i < length; i++)
					data[(bufferStartingLocation + i) % data.Length] = Buffer.GetByte(buffer, i);
			}
		}

		public Array Read(int bufferStartingLocation, Type returnedDataType, LockFlag flag, params int[] ranks)
		{
			lock (sync)
			{
				int count = ranks != null && ranks.Length > 0 ? ranks[0] : data.Length / System.Runtime.InteropServices.Marshal.SizeOf(returnedDataType);
				Array result = Array.CreateInstance(returnedDataType, count);
				int bytes = Math.Min(Buffer.ByteLength(result), data.Length);
				for (int i = 0; i < bytes; i++)
					Buffer.SetByte(result, i, data[(bufferStartingLocation + i) % data.Length]);
				return result;
			}
		}

		public void Dispose()
		{
			Stop();
			Disposed = true;
		}
	}

	/// <summary>Signals the events of the positions set on a buffer as its play position passes them.</summary>
	public class Notify : IDisposable
	{
		readonly SecondaryBuffer buffer;
		List<BufferPositionNotify> positions = new List<BufferPositionNotify>();
		Thread watcher;
		volatile bool disposed;

		public Notify(SecondaryBuffer buffer)
		{
			this.buffer = buffer;
			if (buffer.notify != null) buffer.notify.Dispose();
			buffer.notify = this;
		}

		public void SetNotificationPositions(BufferPositionNotify[] positionArray, int numberOfNotifyPositions)
		{
			if (buffer.Playing) throw new InvalidOperationException("Notification positions can only be set while the buffer is stopped.");
			lock (buffer.sync)
				positions = new List<BufferPositionNotify>(positionArray).GetRange(0, numberOfNotifyPositions);
			Start();
		}

		internal void Start()
		{
			if (watcher != null || disposed) return;
			watcher = new Thread(Watch) { IsBackground = true, Name = "DirectSound notify" };
			watcher.Start();
		}

		void Watch()
		{
			long last = -1;
			while (!disposed && !buffer.Disposed)
			{
				long now = buffer.Travelled;
				if (now >= 0 && last >= 0 && now > last)
				{
					List<BufferPositionNotify> current;
					lock (buffer.sync) current = positions;
					int length = buffer.Length;
					foreach (BufferPositionNotify p in current)
					{
						// signal every wrap of the offset crossed between the two readings
						long first = last - (last % length) + p.Offset;
						for (long at = first; at <= now; at += length)
							if (at > last) Signal(p.EventNotifyHandle);
					}
				}
				last = now;
				Thread.Sleep(2);
			}
		}

		static void Signal(IntPtr handle)
		{
			using (EventWaitHandle e = new EventWaitHandle(false, EventResetMode.AutoReset))
			{
				SafeWaitHandle original = e.SafeWaitHandle;
				e.SafeWaitHandle = new SafeWaitHandle(handle, false);
				try { e.Set(); }
				catch (ObjectDisposedException) { }
				finally { e.SafeWaitHandle = original; }
			}
		}

		public void Dispose()
		{
			disposed = true;
			if (buffer.notify == this) buffer.notify = null;
		}
	}
}
