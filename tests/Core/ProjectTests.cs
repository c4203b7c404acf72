using System;
using System.Drawing;
using System.IO;
using Xunit;
using ZuiOSLib;

namespace Tests.Core
{
	[Collection("Core")]
	public class ProjectTests
	{
		[Fact]
		public void NewProjectWithFramesIsSavedAndReopened()
		{
			PrideNixProject p = CoreSetup.NewProject();
			Guid track = p.ActiveVideoTrackID;
			ZuVideoClip clip = p.CreateNewClip(0);
			p.AddNewFrame(CoreSetup.Solid(Color.Red), clip.ClipID, track, true);
			p.AddNewFrame(CoreSetup.Solid(Color.Blue), clip.ClipID, track, true);
			p.SaveProject();
			string file = p.FullProjectPathandFilename;
			Assert.True(new FileInfo(file).Length > 0);

			PrideNixProject reopened = PrideNixProject.OpenProject(file, new InterfaceSettings(), Color.Black, null);
			Assert.NotSame(p, reopened);
			Assert.Same(reopened, PrideNixProject.theProject);
			Assert.Equal(2, reopened.GetFrameCount());
		}
	}
}
