/*
 * Shows the available speech bubbles as a wrapping grid of 122 by 100 preview tiles, led by a None
 * tile, and records the one the user clicks. RefreshList builds the tiles through
 * AddSpeechBubbleItem. The mouse handlers share the WrapPanel of tiles and keep the hover colour
 * off the selected tile. Each click goes straight to the shared title editor helper, and
 * SelectSpeechBubble picks a tile by its position in the panel.
 */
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
	class ZuSpeechBubbleList : ScrollViewer
	{
		WrapPanel contents;

		private ZuSpeechBubble selectedSpeechBubble;

		public ZuSpeechBubbleList()
		{
			contents = new WrapPanel();
			AddChild(contents);
			VerticalScrollBarVisibility = ScrollBarVisibility.Visible;

            RefreshList();

			Padding = new Thickness() { Left = 5, Bottom = 5, Right = 5, Top = 5 };
		}

		public void RefreshList()
		{
			try
			{
				// Loading runs before the None tile is added, so if it throws, the catch returns
				// with no tiles at all; a throw later on keeps the tiles already added.
				List<ZuSpeechBubble> availstyles = TitleTextBox.LoadSpeechBubbles();

				//None option
				AddSpeechBubbleItem(null);

				if (availstyles != null)
				{
					foreach (ZuSpeechBubble s in availstyles)
					{
						AddSpeechBubbleItem(s);
					}
				}
			}
			catch 
			{
				return;
			}
		}

		/// <summary>
		/// A null bubble makes the None tile, which shows a fixed image instead of a drawn sample;
		/// its entry holds null, so clicking it selects no bubble.
		/// </summary>
		private void AddSpeechBubbleItem(ZuSpeechBubble bubble)
		{
			var tbentry = new ZuSpeechBubbleTableEntry();
			tbentry.Background = null;
			tbentry.MouseEnter += b_MouseEnter;
			tbentry.MouseLeave += b_MouseLeave;
			tbentry.MouseDown += b_MouseDown;

			tbentry.TheSpeechBubble = bubble;
			tbentry.Selected = false;

			var llbstyleprev = new Image();

			tbentry.Height = 100;
			tbentry.Width = 122;
			tbentry.CornerRadius = new CornerRadius(10);
            
			llbstyleprev.Margin = new Thickness(5);
			llbstyleprev.Stretch = Stretch.Uniform;

			// The sample is drawn at the tile's own 122 by 100 size, and Stretch.Uniform with a
			// 5-unit margin fits it inside the tile without distortion.
			if (bubble!=null)	llbstyleprev.Source = new DrawingImage(bubble.GetSampleImage(new SizeF(tbentry.Width, tbentry.Height),0.5f));
			else				llbstyleprev.Source = LocalizeTools.NoneBlack.Img;

			tbentry.Child = llbstyleprev;
			contents.Children.Add(tbentry);

		}

		public ZuSpeechBubble SelectedSpeechBubble
		{
			get { return selectedSpeechBubble;}
			set { selectedSpeechBubble = value; }
		}

		void b_MouseDown(object sender, MouseButtonEventArgs e)
		{
			foreach (ZuSpeechBubbleTableEntry o in contents.Children)
			{
                o.Selected = false;
            }
			
			
			((ZuSpeechBubbleTableEntry)sender).Selected = true;
			selectedSpeechBubble = ((ZuSpeechBubbleTableEntry)sender).TheSpeechBubble;

			// No event is raised here; every click, None included, goes straight to SharedHelper,
			// which must already be set.
			ZuTitleEditorHelper.SharedHelper.SpeechBubbleSelected(selectedSpeechBubble);
		}

		void b_MouseLeave(object sender, MouseEventArgs e)
		{
			// Hover colours skip the selected tile so its blue stays visible.
			if (!((ZuSpeechBubbleTableEntry)sender).Selected)
			{
				((ZuSpeechBubbleTableEntry)sender).Background = null;
			}
		}

		void b_MouseEnter(object sender, MouseEventArgs e)
		{
			if (!((ZuSpeechBubbleTableEntry)sender).Selected)
			{
				((ZuSpeechBubbleTableEntry)sender).Background = Brushes.LightBlue;
			}
		}

		public void SelectSpeechBubble(int index)
		{
			// Index 0 is the None tile because it is added first; an index past the end selects
			// nothing.
			int count=0;
			foreach (ZuSpeechBubbleTableEntry b in contents.Children)
			{
				if (count == index)
				{
					b.Selected = true;
					selectedSpeechBubble = b.TheSpeechBubble;
				}
				count++;
			}
		}


		class ZuSpeechBubbleTableEntry : Border
		{
			ZuSpeechBubble theSpeechBubble;
			bool selected;


			public ZuSpeechBubble TheSpeechBubble
			{
				get { return theSpeechBubble; }
				set { theSpeechBubble = value; }
			}

			public bool Selected
			{
				get {return selected;}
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
