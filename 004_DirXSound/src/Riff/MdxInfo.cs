/*
 * Turns DirectSound objects into multi-line text for diagnostic display: a wave format, a device's
 * capabilities (either the full set or only the counters labelled as changing) and a buffer's
 * capabilities. Each static method builds a StringBuilder that starts with a header line, appends
 * one "Label: value" line per property, and returns the result. The methods share no state and can
 * be called in any order. A null argument throws NullReferenceException at its first property
 * access. The class cannot be instantiated because its only constructor is private.
 */
using System.Text;

using Microsoft.DirectX.DirectSound;

namespace DirXSound.Riff
{
	/// <summary>
	/// Summary description for MdxInfo.
	/// </summary>
	public class MdxInfo
	{
		/// <summary>
		/// Private Constructor, never invoked because there are only member
		/// functions to initialize.
		/// </summary>
		private MdxInfo()
		{
		}


		///////////////////////////////////////////////////////////////////
		/// Static member function definitions
		///////////////////////////////////////////////////////////////////


		public static string WaveFormatAsString(WaveFormat wf)
		{
			// The header is passed to the constructor, so it is the first line of the result. The
			// two device methods instead start empty and append their header separately, which
			// gives the same kind of result.
			StringBuilder sb = new StringBuilder("MDX WaveFormat Properties:\n");

			// Labels are padded with spaces so every value starts in the same column. {0} uses the
			// value's default ToString, so the FormatTag enum prints its member name when one is
			// defined and its number otherwise.
			sb.AppendFormat("AverageBytesPerSecond:  {0}\n",	wf.AverageBytesPerSecond);
			sb.AppendFormat("BitsPerSample:          {0}\n",	wf.BitsPerSample);
			sb.AppendFormat("BlockAlign:             {0}\n",	wf.BlockAlign);
			sb.AppendFormat("Channels:               {0}\n",	wf.Channels);
			sb.AppendFormat("FormatTag:              {0}\n",	wf.FormatTag);
			sb.AppendFormat("SamplesPerSecond:       {0}\n",	wf.SamplesPerSecond);

			// Every line, including the last, ends with "\n", so results from several calls can be
			// joined without adding separators.
			return sb.ToString();
		}

		/// <summary>
		/// Prints only nine of the properties that DeviceCapsAsString prints: the free hardware
		/// buffer and memory counts and the software CPU overhead. The labels and padding match
		/// that method exactly, so a snapshot from either method can be compared line by line with
		/// a later one from this method.
		/// </summary>
		public static string VariableDeviceCapsAsString(Device d)
		{
			StringBuilder sb = new StringBuilder();

			// The text has no placeholders, so AppendFormat copies it verbatim. It acts like
			// Append here, but a literal brace added to this text would make it throw
			// FormatException.
			sb.AppendFormat("DirectX Device Capabilities that can change:\n");

			// Each line reads d.Caps again rather than keeping one copy, so values are taken one
			// after another and not as a single snapshot.
			sb.AppendFormat("FreeHardware3DAllBuffers:             {0}\n",	d.Caps.FreeHardware3DAllBuffers);
			sb.AppendFormat("FreeHardware3DStaticBuffers:          {0}\n",	d.Caps.FreeHardware3DStaticBuffers);
			sb.AppendFormat("FreeHardware3DStreamingBuffers:       {0}\n",	d.Caps.FreeHardware3DStreamingBuffers);
			sb.AppendFormat("FreeHardwareMemoryBytes:              {0}\n",	d.Caps.FreeHardwareMemoryBytes);
			sb.AppendFormat("FreeHardwareMixingAllBuffers:         {0}\n",	d.Caps.FreeHardwareMixingAllBuffers);
			sb.AppendFormat("FreeHardwareMixingStaticBuffers:      {0}\n",	d.Caps.FreeHardwareMixingStaticBuffers);
			sb.AppendFormat("FreeHardwareMixingStreamingBuffers:   {0}\n",	d.Caps.FreeHardwareMixingStreamingBuffers);
			sb.AppendFormat("MaxContigousFreeHardwareMemoryBytes:  {0}\n",	d.Caps.MaxContigousFreeHardwareMemoryBytes);
			sb.AppendFormat("PlayCpuOverheadSoftwareBuffers:       {0}\n",	d.Caps.PlayCpuOverheadSoftwareBuffers);
			
			return sb.ToString();
		}

		/// <summary>
		/// After the certification line, properties appear in alphabetical order, covering the
		/// fixed limits and supported formats as well as the changing counters shown by
		/// VariableDeviceCapsAsString.
		/// </summary>
		public static string DeviceCapsAsString(Device d)
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("DirectX Device Capabilities:\n");

			// This label differs from the property name Certified, so searching the output for
			// "Certified" still finds this line, but searching for the property name alone as a
			// label does not.
			sb.AppendFormat("Driver WDM Certified:                 {0}\n",	d.Caps.Certified);
			sb.AppendFormat("ContinuousRate:                       {0}\n",	d.Caps.ContinuousRate);
			sb.AppendFormat("EmulateDriver:                        {0}\n",	d.Caps.EmulateDriver);
			sb.AppendFormat("FreeHardware3DAllBuffers:             {0}\n",	d.Caps.FreeHardware3DAllBuffers);
			sb.AppendFormat("FreeHardware3DStaticBuffers:          {0}\n",	d.Caps.FreeHardware3DStaticBuffers);
			sb.AppendFormat("FreeHardware3DStreamingBuffers:       {0}\n",	d.Caps.FreeHardware3DStreamingBuffers);
			sb.AppendFormat("FreeHardwareMemoryBytes:              {0}\n",	d.Caps.FreeHardwareMemoryBytes);
			sb.AppendFormat("FreeHardwareMixingAllBuffers:         {0}\n",	d.Caps.FreeHardwareMixingAllBuffers);
			sb.AppendFormat("FreeHardwareMixingStaticBuffers:      {0}\n",	d.Caps.FreeHardwareMixingStaticBuffers);
			sb.AppendFormat("FreeHardwareMixingStreamingBuffers:   {0}\n",	d.Caps.FreeHardwareMixingStreamingBuffers);
			sb.AppendFormat("MaxContigousFreeHardwareMemoryBytes:  {0}\n",	d.Caps.MaxContigousFreeHardwareMemoryBytes);
			sb.AppendFormat("MaxHardware3DAllBuffers:              {0}\n",	d.Caps.MaxHardware3DAllBuffers);
			sb.AppendFormat("MaxHardware3DStaticBuffers:           {0}\n",	d.Caps.MaxHardware3DStaticBuffers);
			sb.AppendFormat("MaxHardware3DStreamingBuffers:        {0}\n",	d.Caps.MaxHardware3DStreamingBuffers);
			sb.AppendFormat("MaxHardwareMixingAllBuffers:          {0}\n",	d.Caps.MaxHardwareMixingAllBuffers);
			sb.AppendFormat("MaxHardwareMixingStaticBuffers:       {0}\n",	d.Caps.MaxHardwareMixingStaticBuffers);
			sb.AppendFormat("MaxHardwareMixingStreamingBuffers:    {0}\n",	d.Caps.MaxHardwareMixingStreamingBuffers);
			sb.AppendFormat("MaxSecondarySampleRate:               {0}\n",	d.Caps.MaxSecondarySampleRate);
			sb.AppendFormat("MinSecondarySampleRate:               {0}\n",	d.Caps.MinSecondarySampleRate);
			sb.AppendFormat("PlayCpuOverheadSoftwareBuffers:       {0}\n",	d.Caps.PlayCpuOverheadSoftwareBuffers);
			sb.AppendFormat("Primary16Bit:                         {0}\n",	d.Caps.Primary16Bit);
			sb.AppendFormat("Primary8Bit:                          {0}\n",	d.Caps.Primary8Bit);
			sb.AppendFormat("PrimaryBuffers:                       {0}\n",	d.Caps.PrimaryBuffers);
			sb.AppendFormat("PrimaryMono:                          {0}\n",	d.Caps.PrimaryMono);
			sb.AppendFormat("PrimaryStereo:                        {0}\n",	d.Caps.PrimaryStereo);
			sb.AppendFormat("Secondary16Bit:                       {0}\n",	d.Caps.Secondary16Bit);
			sb.AppendFormat("Secondary8Bit:                        {0}\n",	d.Caps.Secondary8Bit);
			sb.AppendFormat("SecondaryMono:                        {0}\n",	d.Caps.SecondaryMono);
			sb.AppendFormat("SecondaryStereo:                      {0}\n",	d.Caps.SecondaryStereo);
			sb.AppendFormat("TotalHardwareMemoryBytes:             {0}\n",	d.Caps.TotalHardwareMemoryBytes);
			sb.AppendFormat("UnlockTransferRateHardwareBuffers:    {0}\n",	d.Caps.UnlockTransferRateHardwareBuffers);
			
			return sb.ToString();
		}

		/// <summary>
		/// Prints the capability flags and values of an existing buffer's BufferCaps, such as its
		/// size in bytes, the controls it allows, where it is located and its focus mode, in
		/// alphabetical order after its own header line.
		/// </summary>
		public static string BufferCapsAsString(BufferCaps bc)
		{
			StringBuilder sb = new StringBuilder("MDX BufferCaps Properties:\n");

			sb.AppendFormat("BufferBytes:             {0}\n",	bc.BufferBytes);
			sb.AppendFormat("CanGetCurrentPosition:   {0}\n",	bc.CanGetCurrentPosition);
			sb.AppendFormat("Control3D:               {0}\n",	bc.Control3D);
			sb.AppendFormat("ControlEffects:          {0}\n",	bc.ControlEffects);
			sb.AppendFormat("ControlFrequency:        {0}\n",	bc.ControlFrequency);
			sb.AppendFormat("ControlPan:              {0}\n",	bc.ControlPan);
			sb.AppendFormat("ControlPositionNotify:   {0}\n",	bc.ControlPositionNotify);
			sb.AppendFormat("ControlVolume:           {0}\n",	bc.ControlVolume);
			sb.AppendFormat("GlobalFocus:             {0}\n",	bc.GlobalFocus);
			sb.AppendFormat("LocateInHardware:        {0}\n",	bc.LocateInHardware);
			sb.AppendFormat("LocateInSoftware:        {0}\n",	bc.LocateInSoftware);
			sb.AppendFormat("LocationDefer:           {0}\n",	bc.LocationDefer);
			sb.AppendFormat("Mute3DAtMaximumDistance: {0}\n",	bc.Mute3DAtMaximumDistance);
			sb.AppendFormat("PlayCpuOverhead:         {0}\n",	bc.PlayCpuOverhead);
			sb.AppendFormat("PrimaryBuffer:           {0}\n",	bc.PrimaryBuffer);
			sb.AppendFormat("StaticBuffer:            {0}\n",	bc.StaticBuffer);
			sb.AppendFormat("StickyFocus:             {0}\n",	bc.StickyFocus);
			sb.AppendFormat("UnlockTransferRate:      {0}\n",	bc.UnlockTransferRate);
			// The returned string ends with the newline of the UnlockTransferRate line and has no
			// trailing blank line.
			return sb.ToString();
		}
	} // End class MdxInfo

} // End namespace DirXSound.Riff
