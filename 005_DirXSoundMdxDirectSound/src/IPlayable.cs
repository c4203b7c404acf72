using System;

namespace DirXSound.MdxDirectSound
{
	/// <summary>
	/// A source of sound that can be played, paused and stopped.
	/// </summary>
	public interface IPlayable
	{
		void Play();
		void PlayAt(int bytes);
		int Pause();
		void Stop();
		bool Playing { get; }
	}

	public enum BufferPlayState { Idle, Playing, Paused }
}
