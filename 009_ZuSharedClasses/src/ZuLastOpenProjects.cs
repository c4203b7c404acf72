using System;

namespace ZuiOSLib
{
	/// <summary>Tells the recent-projects list of each project the program opens or makes.</summary>
	public static class ZuLastOpenProjects
	{
		public class ProjectDetailsEventArgs : EventArgs
		{
			/// <summary>The project file.</summary>
			public string Message { get; set; }
		}

		public static event EventHandler<ProjectDetailsEventArgs> ProjectDetailsAdded;

		public static void AddProjectDetails(string projectFile)
		{
			if (ProjectDetailsAdded != null)
				ProjectDetailsAdded(null, new ProjectDetailsEventArgs { Message = projectFile });
		}
	}
}
