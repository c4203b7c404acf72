/*
 * Test window that checks custom drag cursors and drag-and-drop between elements. The constructor
 * adds a ZuSoundPanel to the grid g and attaches its MouseDown, QueryContinueDrag and GiveFeedback
 * handlers. Labels use the same pattern through handlers named in the markup. A left-button press
 * starts a copy drag carrying a string. While dragging, the cursor is drawn by ZuCursor from the
 * dragged element. When the left button is released, the source's text is replaced with "...". A
 * drop sets the target label's content to the dropped string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using ZuGraphics;
using ZuiOSLib;
using DirectX.Capture;
using PrideNix.Controls;
using System.Windows.Controls.Primitives;

namespace PrideNix
{
    /// <summary>
    /// Interaction logic for test.xaml
    /// </summary>
    public partial class test : Window
    {


        System.Windows.Media.Animation.DoubleAnimation myDoubleAnimation;
        Storyboard myStoryboard;

        public test()
        {
            InitializeComponent();
            
            // The panel wraps a new, empty ZuSound; its DisplayName supplies the drag cursor text.
            ZuSoundPanel zu1 = new ZuSoundPanel(new ZuSound());

            zu1.MouseDown += new MouseButtonEventHandler(soundPanel_MouseDown);
            zu1.QueryContinueDrag += new QueryContinueDragEventHandler(soundPanel_QueryContinueDrag);
            zu1.GiveFeedback += new GiveFeedbackEventHandler(soundPanel_GiveFeedback);
            g.Children.Add(zu1);
        }

        /// <summary>
        /// Turning off the default cursors and marking the event handled lets the ZuCursor image,
        /// built from the panel and its sound's name, replace the system drag cursor.
        /// </summary>
        private void soundPanel_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            ZuSoundPanel sPanel = e.Source as ZuSoundPanel;

            e.UseDefaultCursors = false;
            Mouse.SetCursor(ZuCursor.CreateCursor(sPanel, sPanel.Sound.DisplayName));
            e.Handled = true;
        }

        private void soundPanel_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            ZuSoundPanel sPanel = e.Source as ZuSoundPanel;
            // QueryContinueDrag fires repeatedly during the drag. Once the left button is no
            // longer down, the drag is ending, so the panel's name label is set to "...". e.Action
            // is not changed, so the default continue or drop decision applies.
            if (e.KeyStates.HasFlag(DragDropKeyStates.LeftMouseButton) == false)
            {
                sPanel.lblSoundName.Content = "...";
            }
        }

        private void soundPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ZuSoundPanel sPanel = e.Source as ZuSoundPanel;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DoDragDrop runs the drag and returns only when it ends. The data is a plain
                // string and the only allowed effect is Copy.
                DragDrop.DoDragDrop(sPanel, "moo", DragDropEffects.Copy);
            }
        }

        void ScrollViewer_MouseEnter(object sender, MouseEventArgs e)
        {
        }

            private void d()
            {
                myDoubleAnimation = new DoubleAnimation();

                myDoubleAnimation.From = 1.0;
                myDoubleAnimation.To = 0.0;

                // Set the duration to 1 seconds.
                myDoubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

                myDoubleAnimation.AutoReverse = false;
                myDoubleAnimation.RepeatBehavior = new RepeatBehavior(1);
            }
        private void scrollViw_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Media.Animation.DoubleAnimation myDoubleAnimation;

            myDoubleAnimation = new DoubleAnimation();

            myDoubleAnimation.From = 0;
            myDoubleAnimation.To = 100;

            // Set the duration to 1 seconds.
            myDoubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

            myDoubleAnimation.AutoReverse = false;
            myDoubleAnimation.RepeatBehavior = new RepeatBehavior(1);
        }

        private void Label1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Label label1 = e.Source as Label;
            if (e.LeftButton == MouseButtonState.Pressed)
            {

                // The label's current content is the drag data, so a drop target receives that
                // text.
                DragDrop.DoDragDrop(label1, label1.Content, DragDropEffects.Copy);
            }
        }

        private void Label1_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            Label label1 = e.Source as Label;
            if (e.KeyStates.HasFlag(DragDropKeyStates.LeftMouseButton) == false)
            {

                label1.Content = "...";
            }
        }

        private void Label2_Drop(object sender, DragEventArgs e)
        {
            // Reads the dropped data in string format. If the drag carries no string, GetData
            // returns null and the label's content becomes null.
            string data = (string)e.Data.GetData(DataFormats.StringFormat);
            (e.Source as Label).Content = data;
        }

        private void Label_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            Label label1 = e.Source as Label;

            e.UseDefaultCursors = false;
            // The cursor is built from the dragged label with the fixed text "mm", not the label's
            // content.
            Mouse.SetCursor(ZuCursor.CreateCursor(label1, "mm"));
            e.Handled = true;  

        }
    }
}
