// Stand-in for the DirectX.Capture library's PropertyPage (a DirectShow filter's property dialog, not to be had here).
// Show opens a plain dialog listing the device's or the capture pin's settings; those the stand-in lets
// change (the frame rate) can be edited there.
using System.Windows.Forms;

namespace DirectX.Capture
{
	public class PropertyPage
	{
		private readonly object target;
		internal PropertyPage(string name, object target) { Name = name; this.target = target; }
		public string Name { get; }

		public void Show(Control owner)
		{
			using (var form = new Form { Text = Name, Width = 360, Height = 420, StartPosition = FormStartPosition.CenterParent })
			{
				form.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = target });
				form.ShowDialog(owner);
			}
		}
	}
}
