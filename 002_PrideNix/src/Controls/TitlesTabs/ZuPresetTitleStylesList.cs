/*
 * Shows the preset title text styles as a vertical, scrolling list of preview images and tracks
 * which one the user picks. RefreshList loads the presets and wraps each one in a private Border
 * entry that holds its style. The mouse handlers share the single StackPanel of entries and paint
 * the hover and selection colours. A click stores the chosen style and raises StyleSelected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZuUtils;
using ZuGraphics;
using System.Windows.Input;
using ZuiOSLib;

namespace PrideNix.Controls.TitlesTabs
{
	class ZuPresetTitleStylesList : ScrollViewer
	{
		StackPanel contents;

		private TitleTextBox selectedStyle;

		public Action<TitleTextBox> StyleSelected;

		public ZuPresetTitleStylesList()
		{
			contents = new StackPanel ();
			AddChild(contents);

            RefreshList();

			Padding = new Thickness() { Left = 5, Bottom = 5, Right = 0, Top = 5 };
		}

		public void RefreshList()
		{

			// A null result leaves the list unchanged; new entries are appended to whatever the
			// panel already holds.
			List<TitleTextBox> availstyles = TitleTextBox.LoadPresetStyles();

			if (availstyles != null)
			{
				foreach (TitleTextBox s in availstyles)
				{
					var tbentry = new ZuPresetStyleTableEntry();
					tbentry.Background = null;
					tbentry.MouseEnter += b_MouseEnter;
					tbentry.MouseLeave += b_MouseLeave;
					tbentry.MouseDown += b_MouseDown;

					tbentry.TheStyle = s;
					tbentry.Selected = false;

					var llbstyleprev = new Image();

					tbentry.Padding = new Thickness(2, 0, 0, 0);
					tbentry.Height = 50    ;
					tbentry.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
					// Each preview is shifted down by its style's own ListBoxDisplayOffset, and
					// Stretch.None draws it at natural size inside the 50-unit-high entry.
					llbstyleprev.Margin = new Thickness(0, s.ListBoxDisplayOffset, 0, 0);
					llbstyleprev.Stretch = Stretch.None;

					llbstyleprev.Source = new DrawingImage(s.TextBoxImg);

					tbentry.Child = llbstyleprev;
					contents.Children.Add(tbentry);
				}
			}
		}

		public TitleTextBox SelectedStyle
		{
			get { return selectedStyle;}
			set { selectedStyle = value; }
		}

		void b_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Clearing every entry first leaves at most one entry blue; the loop casts each child,
			// so the panel must hold only entries.
			foreach (ZuPresetStyleTableEntry o in contents.Children)
			{
                o.Selected = false;
            }
			
			
			((ZuPresetStyleTableEntry)sender).Selected = true;
			selectedStyle = ((ZuPresetStyleTableEntry)sender).TheStyle;

			// Listeners are called after selectedStyle is stored, so reading SelectedStyle inside
			// the callback returns the new style.
			if (StyleSelected != null) StyleSelected(selectedStyle);
		}

		void b_MouseLeave(object sender, MouseEventArgs e)
		{
			var entry = (ZuPresetStyleTableEntry)sender;
			// Leaving restores the entry's resting colour, undoing the light blue set on enter.
			entry.Background = entry.Selected ? Brushes.Blue : null;
		}

		void b_MouseEnter(object sender, MouseEventArgs e)
		{
			((ZuPresetStyleTableEntry)sender).Background = Brushes.LightBlue;
		}

		public void SelectStyle(string stylename)
		{
			foreach (ZuPresetStyleTableEntry entry in contents.Children)
			{
				TitleTextBox offset = entry.TheStyle;
				// Matching is case-insensitive on the style's Text; if several styles match, the
				// last one checked ends up in selectedStyle, and no match leaves it unchanged.
				if (String.Compare(offset.Text, stylename, true) != 0)
				{
					offset.Selected = false;
				}
				else
				{
					selectedStyle = offset;
					offset.Selected = true;
				}
			}
		}

		class ZuPresetStyleTableEntry : Border
		{
			TitleTextBox theStyle;
			bool selected;


			public TitleTextBox TheStyle
			{
				get { return theStyle; }
				set { theStyle = value; }
			}

			public bool Selected
			{
				get {return selected;}
				// Each assignment of Selected repaints the entry, so the selection and its blue
				// fill change together.
				set 
				{
					selected=value;
					if (selected)
					{
						Background = Brushes.Blue;
					}
					else
					{
						Background = null;
					}
				}
			}

		}
		
	}
}
